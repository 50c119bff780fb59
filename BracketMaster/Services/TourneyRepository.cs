/*
 * Provides the data access over two SQLite databases. One is a read-only tournament history store
 * (games, births, teams, conferences, locations, results) and the other is a read/write store of
 * saved bracket pick files. Both connections live in static fields, so the path properties must be
 * set before the first instance is built, and every instance shares the connections the latest
 * constructor opened. Read methods fetch rows, fill in related objects with more lookups per row
 * (GetGameDetails, GetGames) and tally records through the Determine* helpers. Round numbers count
 * down: round 1 is the single final game and each higher round has twice as many games. Almost
 * every method catches its own exceptions, writes StatusMessage and returns an empty, partial or
 * false result, and writes run inside transactions so a thrown check undoes the whole save.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using SQLite;
using BracketMaster.Models;
using BracketMaster.ViewModels;

namespace BracketMaster.Services
{
    public class TourneyRepository
    {
        /// <summary>
        /// Must be assigned before the first constructor call; the constructor opens TourneyConn on
        /// it read-only, and SaveTourneyResults opens a separate writable connection to the same
        /// path.
        /// </summary>
        public static string TourneyDbPath { get; set; }
        /// <summary>
        /// Path of the pick-file database, which the constructor opens read/write.
        /// </summary>
        public static string PicksDbPath { get; set; }
        /// <summary>
        /// Holds the message of the most recent exception caught by this instance; nothing resets
        /// it on success, so it may still describe an earlier failure.
        /// </summary>
        public string StatusMessage { get; set; }
        /// <summary>
        /// Static, so every instance shares it; each new TourneyRepository replaces it with a fresh
        /// connection.
        /// </summary>
        private static SQLiteAsyncConnection TourneyConn;
        private static SQLiteAsyncConnection PicksConn;

        /// <summary>
        /// The third argument, true, is sqlite-net's storeDateTimeAsTicks flag. A failure is not
        /// rethrown: StatusMessage records it and any connection not yet replaced keeps its
        /// previous value, so later queries fail inside their own catch blocks.
        /// </summary>
        public TourneyRepository()
        {
            try
            {
                TourneyConn = new SQLiteAsyncConnection(TourneyDbPath, SQLiteOpenFlags.ReadOnly, true);
                PicksConn = new SQLiteAsyncConnection(PicksDbPath, SQLiteOpenFlags.ReadWrite, true);
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("TourneyRepository(): Failed to create database connection. {0}", ex.Message);
            }
        }

        /// <summary>
        /// Closes both shared connections, which affects every instance at once; unlike the other
        /// methods it has no exception handling.
        /// </summary>
        public static void CloseRepository()
        {
            PicksConn.CloseAsync();
            TourneyConn.CloseAsync();
        }


        /// <summary>
        /// Builds one TourneyYear per round-1 game, newest year first. The side with the higher
        /// score is the champion and the other side is the runner-up; a tie makes Seed2 the
        /// champion. Each side's birth id is resolved to its Team by a births-to-teams join, one
        /// query per side, so N years cost 2N + 1 queries.
        /// </summary>
        public async Task<List<TourneyYear>> GetTourneyYears()
        {
            try
            {
                var Years = new List<TourneyYear>();
                List<Game> games = await TourneyConn.Table<Game>().Where(g => g.Round.Equals(1)).OrderByDescending(g => g.Year).ToListAsync();
               
                foreach (var g in games)
                {
                    var tourneyYear = new TourneyYear() { Year = g.Year };
                    int champBirthId = 0;
                    int runnerUpBirthId = 0;
                    if (g.Seed1Score > g.Seed2Score)
                    {
                        champBirthId = g.Seed1Id;
                        runnerUpBirthId = g.Seed2Id;
                    }
                    else
                    {
                        champBirthId = g.Seed2Id;
                        runnerUpBirthId = g.Seed1Id;
                    }
                    // The Team is attached only when exactly one row comes back; otherwise Team
                    // and TeamBirth stay unset for that year. Only the birth Id is kept, not the
                    // full birth row.
                    List<Team> winners = await TourneyConn.QueryAsync<Team>(
                        "select B.team_id, T.id, T.name, T.name_short, T.icon_file, T.nickname, T.name_alt, T.location from teams T left join births B on (B.team_id = T.id) where B.id = ?",
                        champBirthId);
                    if (winners.Count == 1)
                    {
                        tourneyYear.Team = winners[0];
                        tourneyYear.TeamBirth = new TeamBirth() { Id = champBirthId };
                    }
                    List<Team> runnerups = await TourneyConn.QueryAsync<Team>(
                        "select B.team_id, T.id, T.name, T.name_short, T.icon_file, T.nickname, T.name_alt, T.location from teams T left join births B on (B.team_id = T.id) where B.id = ?",
                        runnerUpBirthId);
                    if (runnerups.Count == 1)
                    {
                        tourneyYear.TeamRunnerUp = runnerups[0];
                        tourneyYear.TeamBirthRunnerUp = new TeamBirth() { Id = runnerUpBirthId };
                    }
                    Years.Add(tourneyYear);
                }
                return Years;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("GetTourneyYears(): Failed to retrieve data. {0}", ex.Message);
            }
            // Reached only after an exception, so a failure looks like a store with no round-1
            // games except through StatusMessage.
            return new List<TourneyYear>();
        }

        public async Task<List<Team>> GetTeams()
        {
            try
            {
                return await TourneyConn.Table<Team>().OrderBy(t => t.Name).ToListAsync();
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("GetTeams(): Failed to retrieve data. {0}", ex.Message);
            }
            return new List<Team>();
        }

        /// <summary>
        /// Loads every birth of the team, newest first, and attaches games, conference, opponents
        /// and locations to each. It also adds the team's Championships, TourneyWins and
        /// TourneyLosses onto the passed Team. Those counters are incremented, not assigned, so
        /// their final values include whatever the Team held on entry. Births whose BirthType is 1
        /// are marked as non-tournament seasons and get no games or appearance number.
        /// </summary>
        public async Task<List<TeamBirth>> GetTeamBirths(Team team)
        {
            try
            {
                int tourneyAppearance = 0;
                team.TeamBirths = await TourneyConn.Table<TeamBirth>()
                                    .Where(b => b.TeamId.Equals(team.Id)).OrderByDescending(g => g.Year).ToListAsync();
                int totalRealBirths = team.TeamBirths.Count;
                // Counts the births that get no appearance number: BirthType 1 rows and any 2020
                // row, with each row counted once even if it matches both.
                var birthYearsExcludedInTourney = await TourneyConn.ExecuteScalarAsync<int>("select count(*) from births B where B.team_id = ? " +
                    " and ((B.birth_type = 1) "+ 
                    " or  (B.year = 2020))", team.Id);

                // tourneyAppearance starts at the count of numbered seasons and counts down as
                // births are visited newest first. Example: births 2022, 2021, 2020, 2019 and a
                // BirthType-1 2018 give 5 - 2 = 3. 2022 gets 3 and 2021 gets 2. 2020 gets 1 and
                // the counter is restored to 1, so 2019 also gets 1, and 2018 gets 0.
                tourneyAppearance = totalRealBirths = totalRealBirths - birthYearsExcludedInTourney;
                foreach (TeamBirth birth in team.TeamBirths)
                {
                    if (birth.BirthType != 1)
                    {
                        // GetGames also sets TourneyResult, TourneyWins and TourneyLosses on the
                        // birth, which the next lines read.
                        birth.Games = await GetGames(birth);
                        if (birth.TourneyResult == "Won Championship")
                            team.Championships++;
                        team.TourneyWins += birth.TourneyWins;
                        team.TourneyLosses += birth.TourneyLosses;
                        birth.TourneySeason = true;
                        birth.TourneyAppearance = tourneyAppearance--;
                        // Gives the 2020 number back so the next older season repeats it, matching
                        // 2020's exclusion from the starting count.
                        if (birth.Year == 2020)
                            tourneyAppearance++;
                    }
                    else
                    {
                        birth.TourneySeason = false;
                        birth.TourneyAppearance = 0;
                    }
                    birth.Team = team;
                    // FirstAsync throws when no row matches, which sends the whole method to its
                    // catch and discards every birth already loaded.
                    birth.Conference = await TourneyConn.Table<Conference>().Where(c => c.Id.Equals(birth.ConferenceId)).FirstAsync();
                    // For each game, the slot this birth holds is wired to the birth and its team.
                    // The opposite slot is read from the database only when its id is positive;
                    // otherwise that side is left as it was.
                    foreach (var game in birth.Games)
                    {
                        game.Geolocation = await TourneyConn.Table<Geolocation>().Where(g => g.Id.Equals(game.LocationId)).FirstAsync();
                        if (game.Seed1Id == birth.Id)
                        {
                            game.Seed1 = birth;
                            game.Team1 = birth.Team;
                            if (game.Seed2Id > 0)
                            {
                                game.Seed2 = await TourneyConn.Table<TeamBirth>().Where(s => s.Id.Equals(game.Seed2Id)).FirstAsync();
                                game.Team2 = await TourneyConn.Table<Team>().Where(t => t.Id.Equals(game.Seed2.TeamId)).FirstAsync();
                                game.Seed2.Team = game.Team2;
                            }
                        }
                        else //Seed2 -> validation checks this... but just in case it's wrong.
                        {
                            game.Seed2 = birth;
                            game.Team2 = birth.Team;
                            if (game.Seed1Id > 0)
                            {
                                game.Seed1 = await TourneyConn.Table<TeamBirth>().Where(s => s.Id.Equals(game.Seed1Id)).FirstAsync();
                                game.Team1 = await TourneyConn.Table<Team>().Where(t => t.Id.Equals(game.Seed1.TeamId)).FirstAsync();
                                game.Seed1.Team = game.Team1;
                            }
                        }
                    }
                }
                return team.TeamBirths;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("GetTeamBirths(Team team): Failed to retrieve data. {0}", ex.Message);
            }
            return new List<TeamBirth>();
        }

        /// <summary>
        /// Maps the flag onto the stored DefunctFlag: active true asks for rows holding 0, false
        /// for rows holding 1, and any other stored value never matches.
        /// </summary>
        public async Task<List<Conference>> GetConferences(bool active)
        {
            try
            {
                int activeVal = (active ? 0 : 1 );
                return await TourneyConn.Table<Conference>().Where(x => x.DefunctFlag.Equals(activeVal)).OrderBy(c => c.Id).ToListAsync();
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("GetConferences(): Failed to retrieve data. {0}", ex.Message);
            }
            return new List<Conference>();
        }

        /// <summary>
        /// Returns the conference's current teams. As side effects on the passed Conference, it
        /// fills TeamsPrevious and adds tournament Wins, Losses, Championships and per-year
        /// records, all incremented from their entry values.
        /// </summary>
        public async Task<List<Team>> GetConferenceTeams(Conference conference)
        {
            try
            {
                conference.Teams = await TourneyConn.Table<Team>().Where(x => x.ConferenceId.Equals(conference.Id)).OrderBy(t => t.Name).ToListAsync();
                // Selects teams that had at least one birth in this conference but whose current
                // conference_id is another value or null; the placeholder appears twice, so
                // conference.Id is passed twice.
                conference.TeamsPrevious = await TourneyConn.QueryAsync<Team>( "select distinct * from teams where id in " +
                    "( select T.id from teams T inner join births B on T.id = B.team_id where B.conference_id = ? and " +
                    "  ((T.conference_id != ?) " +
                    "   or" +
                    "   (T.conference_id is null)))" ,
                    conference.Id, conference.Id);

                // Compute Win/Loss record
                List<ConferenceGame> games = await TourneyConn.QueryAsync<ConferenceGame>(
                    "select G.year, G.round, G.round_game, G.seed1_id, G.seed2_id, G.seed1_score, G.seed2_score, B.id " +
                    " from games G left join births B on ((G.seed1_id = B.id) or (G.seed2_id = B.id)) where B.conference_id = ? order by G.year desc, G.round asc", conference.Id);
                // The join returns a game once for each side whose birth belongs to this
                // conference. A game between two members therefore comes back twice, with
                // different BirthId values, and counts once as a win and once as a loss. Games
                // where neither score is above zero are unplayed and are skipped.
                foreach (var game in games)
                {
                    if (game.Seed1Score > 0 || game.Seed2Score > 0)
                    {
                        // A win in round 1, the final, also counts as a championship.
                        bool teamWon = DetermineConfTeamWinLoss(game.BirthId, game);
                        if (teamWon)
                        {
                            conference.Wins++;
                            if (game.Round == 1)
                                conference.Championships++;
                        }
                        else
                            conference.Losses++;
                        DetermineConfYearlyRecord(conference, game, teamWon);
                    }
                }

                return conference.Teams;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("GetConferenceTeams(Conference conference): Failed to retrieve data. {0}", ex.Message);
            }
            return new List<Team>();
        }

        /// <summary>
        /// Finds or creates the YearlyRecord for the game's year and adds the result. Games arrive
        /// ordered by year descending and round ascending, so the first game seen for a year has
        /// the smallest round number. apexRound and apexGameIdx therefore record the furthest round
        /// a member reached that year; for example, a year whose games span rounds 6 down to 3 gets
        /// apexRound 3.
        /// </summary>
        private void DetermineConfYearlyRecord(Conference conference, ConferenceGame game, bool teamWon)
        {
            Conference.YearlyRecord yrec = null;
            if (conference.YearlyRecords.Exists(x=>x.Year == game.Year))
            {
                yrec = conference.YearlyRecords.Find(x => x.Year == game.Year);
            }
            else
            {
                yrec = new Conference.YearlyRecord(game.Year);
                yrec.apexRound = game.Round;
                yrec.apexGameIdx = game.RoundGameIdx;
                conference.YearlyRecords.Add(yrec);
            }
            if (teamWon)
                yrec.Wins++;
            else
                yrec.Losses++;
        }

        /// <summary>
        /// Loads the birth's games ordered by round ascending, so Games[0] is its furthest round,
        /// and that game alone decides TourneyResult. A birth with no games makes Games[0] throw,
        /// and the catch returns an empty list. Each scored game adds to the birth's wins or losses
        /// and gets a two-character FormatFlags: first digit 1 if this birth won or 2 if it lost,
        /// second digit the slot it holds; unscored games get 00.
        /// </summary>
        public async Task<List<Game>> GetGames(TeamBirth teamBirth)
        {
            try
            {
                teamBirth.Games = await TourneyConn.Table<Game>()
                                        .Where(x => (x.Seed1Id.Equals(teamBirth.Id) || x.Seed2Id.Equals(teamBirth.Id))).OrderBy(g => g.Round).ToListAsync();
                teamBirth.TourneyResult = DetermineTourneyResult(teamBirth, teamBirth.Games[0]);
                foreach (var game in teamBirth.Games)
                {
                    // Only Seed1Score decides whether a game was played, and a tie counts as a
                    // loss for the birth through DetermineTeamWinLoss.
                    if (game.Seed1Score > 0)
                    {
                        // has the concept of the 1st seed team or 2nd seed team is odd in Play-In games...
                        if (DetermineTeamWinLoss(teamBirth.Id, game))
                        {
                            teamBirth.TourneyWins++;
                            if(teamBirth.Id == game.Seed1Id)
                            {
                                game.Seed1Won = true;
                                game.FormatFlags = "11";
                                // Sums the seed numbers of the opponents beaten; for example, a 12
                                // seed beating a 5 and then a 4 reaches 9.
                                teamBirth.TotalSeedsBeaten += game.Seed2Num;
                            }
                            else
                            {
                                game.Seed1Won = false;
                                game.FormatFlags = "12";
                                teamBirth.TotalSeedsBeaten += game.Seed1Num;
                            }
                        }
                        else
                        {
                            if (teamBirth.Id == game.Seed1Id)
                            {
                                game.Seed1Won = false;
                                game.FormatFlags = "21";
                            }
                            else
                            {
                                game.Seed1Won = true;
                                game.FormatFlags = "22";
                            }
                            teamBirth.TourneyLosses++;
                        }
                    }
                    else
                    {
                        game.FormatFlags = "00";
                    }
                }
                return teamBirth.Games;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("GetGames(TeamBirth teamBirth): Failed to retrieve data. {0}", ex.Message);
            }
            return new List<Game>();
        }

        /// <summary>
        /// The default round of 100 means every game of the year; any other value restricts the
        /// query to that round. Each game is then filled in by GetGameDetails, which also sets
        /// Seed1Won and FormatFlags.
        /// </summary>
        public async Task<List<Game>> GetGames(int year, int round = 100)
        {
            try
            {
                AsyncTableQuery<Game> games;
                if (round == 100)
                {
                    games = TourneyConn.Table<Game>().Where(x => x.Year.Equals(year)).OrderBy(g => g.Id);
                }
                else
                {
                    games = TourneyConn.Table<Game>().Where(x => x.Year.Equals(year) && x.Round.Equals(round)).OrderBy(g => g.Id);
                }
                var gameEntries = await games.ToListAsync();
                foreach (var game in gameEntries)
                {
                    // GetGameDetails catches its own failures, so a game whose lookups fail is
                    // still returned, partly filled.
                    await GetGameDetails(game);
                }
                return gameEntries;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("GetGames(int year, int round): Failed to retrieve data. {0}", ex.Message);
            }
            return new List<Game>();
        }

        /// <summary>
        /// Tallies every game in which the seed number appears into seed.TeamStats, into
        /// seed.RoundStats indexed by round minus one, and into seed.Opponents indexed by the
        /// opponent's seed number minus one, then turns each tally into a percentage. Those lists
        /// must already exist and be long enough: a round-7 game needs seven RoundStats entries and
        /// a 16-seed opponent needs sixteen Opponents entries. TeamStats.SeedNum must be set before
        /// the call, and counts add to the entry values.
        /// </summary>
        public async Task GetSeedStats(Seed seed)
        {
            try
            {
                seed.Games = await TourneyConn.Table<Game>().Where(x => x.Seed1Num.Equals(seed.TeamStats.SeedNum) || x.Seed2Num.Equals(seed.TeamStats.SeedNum)).ToListAsync();
                foreach (var game in seed.Games)
                {
                    // Picks the other side's seed number; when both sides share a seed, either
                    // branch gives the same index.
                    int index = 0;
                    if (seed.TeamStats.SeedNum == game.Seed1Num)
                        index = game.Seed2Num - 1;
                    else
                        index = game.Seed1Num - 1;

                    if (game.Seed1Score > 0)
                    {
                        // A same-seed meeting counts as both a win and a loss for the seed, for
                        // that round and for the matching opponent entry, and as a championship in
                        // round 1. This keeps the totals symmetric.
                        if (game.Seed1Num == game.Seed2Num)
                        {
                            seed.TeamStats.Wins++;
                            seed.TeamStats.Losses++;
                            if (game.Round == 1)
                                seed.TeamStats.Championships++;
                            seed.RoundStats[game.Round-1].Wins++;
                            seed.RoundStats[game.Round-1].Losses++;
                            seed.Opponents[index].TeamStats.Wins++;
                            seed.Opponents[index].TeamStats.Losses++;
                        }
                        else if (DetermineSeedWinLoss(seed.TeamStats.SeedNum,game))
                        {
                            // A round-1 win also counts in Championships and a round-3 win in
                            // FinalFours.
                            seed.TeamStats.Wins++;
                            if (game.Round == 1)
                                seed.TeamStats.Championships++;
                            if (game.Round == 3)
                                seed.TeamStats.FinalFours++;
                            seed.RoundStats[game.Round-1].Wins++;
                            seed.Opponents[index].TeamStats.Wins++;
                        }
                        else
                        {
                            seed.TeamStats.Losses++;
                            seed.RoundStats[game.Round-1].Losses++;
                            seed.Opponents[index].TeamStats.Losses++;
                        }
                    }
                }
                // Percent is Wins / (Wins + Losses) and PercentStr is that value as a
                // culture-formatted percentage with one decimal; for example, 3 wins and 1 loss
                // give 0.75 and roughly "75.0 %". With no games the value is set to 0 and the text
                // to "-", which avoids a 0/0 NaN.
                if (seed.TeamStats.Wins + seed.TeamStats.Losses == 0)
                {
                    seed.TeamStats.Percent = 0;
                    seed.TeamStats.PercentStr = "-";
                }
                else
                {
                    seed.TeamStats.Percent = (double)seed.TeamStats.Wins / ((double)seed.TeamStats.Wins + (double)seed.TeamStats.Losses);
                    seed.TeamStats.PercentStr = seed.TeamStats.Percent.ToString("P1");
                }
                // Applies the same rule to each opponent entry, counted from this seed's side:
                // Wins are games this seed won against that opponent seed.
                foreach (var opp in seed.Opponents)
                {
                    if (opp.TeamStats.Wins + opp.TeamStats.Losses == 0)
                    {
                        opp.TeamStats.Percent = 0;
                        opp.TeamStats.PercentStr = "-";
                    }
                    else
                    {
                        opp.TeamStats.Percent = (double)opp.TeamStats.Wins / ((double)opp.TeamStats.Wins + (double)opp.TeamStats.Losses);
                        opp.TeamStats.PercentStr = opp.TeamStats.Percent.ToString("P1");
                    }
                }
                foreach (var round in seed.RoundStats)
                {
                    if (round.Wins + round.Losses == 0)
                    {
                        round.Percent = 0;
                        round.PercentStr = "-";
                    }
                    else
                    {
                        round.Percent = (double)round.Wins / ((double)round.Wins + (double)round.Losses);
                        round.PercentStr = round.Percent.ToString("P1");
                    }
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("GetSeedStats(Seed seed): Failed to retrieve data. {0}", ex.Message);
            }
        }

        /// <summary>
        /// Computes a head-to-head record from seed1's side over games where the two seed numbers
        /// met in either slot. Scored same-seed games, possible only when seed1 equals seed2, count
        /// as one win and one loss. After a failure the partly filled stats are still returned.
        /// </summary>
        public async Task<TeamStats> GetSeedVersusSeedStats(int seed1, int seed2)
        {
            TeamStats madeUpTeamStats = new TeamStats(seed1);

            try
            {
                List<Game> games = await TourneyConn.Table<Game>()
                        .Where(x => (x.Seed1Num.Equals(seed1) && x.Seed2Num.Equals(seed2)) || 
                                    (x.Seed2Num.Equals(seed1) && x.Seed1Num.Equals(seed2))).ToListAsync();
                foreach (var game in games)
                {
                    if (game.Seed1Score > 0)
                    {
                        if (game.Seed1Num == game.Seed2Num)
                        {
                            madeUpTeamStats.Wins++;
                            madeUpTeamStats.Losses++;
                        }
                        else if (DetermineSeedWinLoss(seed1, game))
                        {
                            madeUpTeamStats.Wins++;
                        }
                        else
                        {
                            madeUpTeamStats.Losses++;
                        }
                    }
                }
                if (madeUpTeamStats.Wins + madeUpTeamStats.Losses == 0)
                {
                    madeUpTeamStats.Percent = 0;
                    madeUpTeamStats.PercentStr = "-";
                }
                else
                {
                    madeUpTeamStats.Percent = (double)madeUpTeamStats.Wins / ((double)madeUpTeamStats.Wins + (double)madeUpTeamStats.Losses);
                    madeUpTeamStats.PercentStr = madeUpTeamStats.Percent.ToString("P1");
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("GetSeedStats(Seed seed): Failed to retrieve data. {0}", ex.Message);
            }
            return madeUpTeamStats;
        }

        /// <summary>
        /// With gameSite true only rows whose GameSite is true come back; with false every location
        /// comes back, not only the non-site ones.
        /// </summary>
        public async Task<List<Geolocation>> GetGeolocations(bool gameSite = false)
        {
            try
            {
                if (gameSite)
                    return await TourneyConn.Table<Geolocation>().Where(x => x.GameSite.Equals(gameSite)).ToListAsync();
                else
                    return await TourneyConn.Table<Geolocation>().ToListAsync();
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("GetGeolocations(): Failed to retrieve data. {0}", ex.Message);
            }
            return new List<Geolocation>();
        }

        public async Task<List<RatingScores>> GetRatingScores()
        {
            try
            {
                return await TourneyConn.Table<RatingScores>().ToListAsync();
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("GetRatingScores(): Failed to retrieve data. {0}", ex.Message);
            }
            return new List<RatingScores>();
        }

        /// <summary>
        /// Returns saved pick files, most recently updated first; UpdateTime holds the DateTime
        /// ticks written by SavePickFile.
        /// </summary>
        public async Task<List<PickFile>> GetPickFiles()
        {
            try
            {
                return await PicksConn.Table<PickFile>().OrderByDescending(x => x.UpdateTime).ToListAsync();
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("GetPickFiles(): Failed to retrieve data. {0}", ex.Message);
            }
            return new List<PickFile>();
        }

        /// <summary>
        /// Returns null when no file has that id, but a new empty PickFile when the query fails, so
        /// the two cases reach callers differently.
        /// </summary>
        public async Task<PickFile> GetPickFile(int pickFileId)
        {
            try
            {
                return await PicksConn.Table<PickFile>().Where(x => x.Id.Equals(pickFileId)).FirstOrDefaultAsync();
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("GetPickFile(): Failed to retrieve data. {0}", ex.Message);
            }
            return new PickFile();
        }

        /// <summary>
        /// Rebuilds a saved bracket as one list per round, at index round minus one, each ordered
        /// by RoundGameIdx. For every pick it loads each seed's birth, conference, team and team
        /// location from the tournament store. It then overwrites the Game and team fields with the
        /// values saved in the pick row, so the saved snapshot takes precedence over current data.
        /// Pick.Game, its teams and the alt teams must already exist on each Pick. Any failure
        /// empties the whole result rather than keeping the rounds already built.
        /// </summary>
        public async Task<List<List<Pick>>> GetPicks(PickFile pickFile)
        {
            List<List<Pick>> picks = new List<List<Pick>>();
            try
            {
                for (int round = 1; round < pickFile.TotalRounds + 1; round++)
                {
                    List<Pick> roundPicks = new List<Pick>();
                    // Runs one query per round to read this file's picks for that round, in game
                    // order.
                    List<Pick> rawPicks = await PicksConn.Table<Pick>().Where(x => (x.PickFileId.Equals(pickFile.Id) && (x.Round.Equals(round)))).OrderBy(x => x.RoundGameIdx).ToListAsync();
                    foreach (Pick pick in rawPicks)
                    {
                        if (pick.Seed1Id > 0)
                        {
                            pick.Game.Seed1 = await TourneyConn.Table<TeamBirth>().Where(s => s.Id.Equals(pick.Seed1Id)).FirstAsync();
                            pick.Game.Seed1.Conference = await TourneyConn.Table<Conference>().Where(c => c.Id.Equals(pick.Game.Seed1.ConferenceId)).FirstAsync();
                            pick.Game.Seed1.Team = await TourneyConn.Table<Team>().Where(t => t.Id.Equals(pick.Game.Seed1.TeamId)).FirstAsync();
                            pick.Game.Seed1.Team.Geolocation = await TourneyConn.Table<Geolocation>().Where(g => g.Id.Equals(pick.Game.Seed1.Team.LocationId)).FirstAsync();
                            pick.Game.Team1 = pick.Game.Seed1.Team;
                        }

                        if (pick.Seed2Id > 0)
                        {
                            pick.Game.Seed2 = await TourneyConn.Table<TeamBirth>().Where(s => s.Id.Equals(pick.Seed2Id)).FirstAsync();
                            pick.Game.Seed2.Conference = await TourneyConn.Table<Conference>().Where(c => c.Id.Equals(pick.Game.Seed2.ConferenceId)).FirstAsync();
                            pick.Game.Seed2.Team = await TourneyConn.Table<Team>().Where(t => t.Id.Equals(pick.Game.Seed2.TeamId)).FirstAsync();
                            pick.Game.Seed2.Team.Geolocation = await TourneyConn.Table<Geolocation>().Where(g => g.Id.Equals(pick.Game.Seed2.Team.LocationId)).FirstAsync();
                            pick.Game.Team2 = pick.Game.Seed2.Team;
                        }

                        // Seed1 in round 7 game will be marked as -1. Clear this out on recall.
                        if (pick.Round == 7 && pick.Seed1Id == -1)
                            pick.Game.Id = 0;
                        else
                            pick.Game.Id = 1;

                        // The game location is looked up only for a positive id, while LocationId
                        // is copied either way.
                        if (pick.LocationId > 0)
                            pick.Game.Geolocation = await TourneyConn.Table<Geolocation>().Where(g => g.Id.Equals(pick.LocationId)).FirstAsync();

                        pick.Game.Year = pick.Year;
                        pick.Game.Round = pick.Round;
                        pick.Game.RoundGameIdx = pick.RoundGameIdx;
                        pick.Game.Region = pick.Region;
                        pick.Game.LocationId = pick.LocationId;

                        pick.Game.Seed1Id = pick.Seed1Id;
                        pick.Game.Seed2Id = pick.Seed2Id;
                        pick.Game.Seed1Num = pick.Seed1Num;
                        pick.Game.Seed2Num = pick.Seed2Num;
                        pick.Game.Seed1Score = pick.Seed1Score;
                        pick.Game.Seed2Score = pick.Seed2Score;
                        // A tie records Seed1Won as false. A nonzero alt team id marks that slot
                        // as filled by a round-7 winner.
                        pick.Game.Seed1Won = pick.Seed1Score > pick.Seed2Score;
                        pick.Game.Seed1IsRound7Winner = pick.Seed1_Alt_TeamId != 0;
                        pick.Game.Seed2IsRound7Winner = pick.Seed2_Alt_TeamId != 0;
                        pick.Game.Seed1NameShortOrig = pick.Seed1NameShortOrig;
                        pick.Game.Seed2NameShortOrig = pick.Seed2NameShortOrig;

                        // These lines overwrite the Team objects loaded above with the saved ids,
                        // names and icons, so the bracket shows what the user saw when saving.
                        pick.Game.Team1.Id = pick.Seed1TeamId;
                        pick.Game.Team1.Name = pick.Seed1Name;
                        pick.Game.Team1.NameShort = pick.Seed1NameShort;
                        pick.Game.Team1.IconFile = pick.Seed1IconFile;

                        pick.Game.Team2.Id = pick.Seed2TeamId;
                        pick.Game.Team2.Name = pick.Seed2Name;
                        pick.Game.Team2.NameShort = pick.Seed2NameShort;
                        pick.Game.Team2.IconFile = pick.Seed2IconFile;

                        pick.Seed1_Alt_Team.Id = pick.Seed1_Alt_TeamId;
                        pick.Seed1_Alt_Team.Name = pick.Seed1_Alt_Name;
                        pick.Seed1_Alt_Team.NameShort = pick.Seed1_Alt_NameShort;
                        pick.Seed1_Alt_Team.IconFile = pick.Seed1_Alt_IconFile;
                        
                        pick.Seed2_Alt_Team.Id = pick.Seed2_Alt_TeamId;
                        pick.Seed2_Alt_Team.Name = pick.Seed2_Alt_Name;
                        pick.Seed2_Alt_Team.NameShort = pick.Seed2_Alt_NameShort;
                        pick.Seed2_Alt_Team.IconFile = pick.Seed2_Alt_IconFile;

                        roundPicks.Add(pick);
                    }
                    picks.Add(roundPicks);
                }
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("GetPicks(PickFile pickFile): Failed to retrieve data. {0}", ex.Message);
                picks.Clear();
            }
            return picks;
        }

        /// <summary>
        /// Writes the whole bracket in one transaction on the picks store. A file whose Id is not
        /// found is inserted with all its picks; an existing one is updated along with its existing
        /// pick rows. A failed check throws inside the transaction, which rolls back every change,
        /// and the method then returns false with StatusMessage set. The picks argument is indexed
        /// by round minus one, as GetPicks returns it.
        /// </summary>
        public async Task<bool> SavePickFile(PickFile pickFile, List<List<Pick>> picks)
        {
            bool retCode = false;
            try
            {
                // The lambda runs synchronously on the connection, and every read and write inside
                // goes through transaction so it joins the same commit or rollback.
                await PicksConn.RunInTransactionAsync((transaction) =>
                {
                    PickFile existPickFile = transaction.Table<PickFile>().Where(x => x.Id.Equals(pickFile.Id)).FirstOrDefault();
                    if (existPickFile == null)
                    {
                        // Stamps the current local time in ticks, which GetPickFiles sorts on.
                        pickFile.UpdateTime = DateTime.Now.Ticks;
                        // The picks below take pickFile.Id as it stands after this insert.
                        transaction.Insert(pickFile);
                        for (int round = 1; round < pickFile.TotalRounds + 1; round++)
                        {
                            int roundGameIndex = 0;
                            // Every round except the last must hold exactly 2^(round-1) picks: 1
                            // in round 1, 2 in round 2, 32 in round 6. The last round,
                            // TotalRounds, is not counted.
                            if ((round != pickFile.TotalRounds) && (picks[round - 1].Count != Math.Pow(2, round - 1)))
                            {
                                throw new Exception("SavePickFile(PickFile pickFile, List<List<Pick>> picks): Unexpected number of picks.");
                            }

                            // Picks must arrive with Game.Round equal to the loop round and
                            // RoundGameIdx counting 0, 1, 2 and so on; the first pick out of place
                            // aborts the whole save.
                            foreach (Pick pick in picks[round - 1])
                            {
                                // Save each pick in database...
                                if ((pick.Game.Round == round) && (pick.Game.RoundGameIdx == roundGameIndex))
                                {
                                    pick.PickFileId = pickFile.Id;
                                    pick.Year = pickFile.Year;
                                    pick.Round = pick.Game.Round;
                                    pick.RoundGameIdx = pick.Game.RoundGameIdx;
                                    pick.Region = pick.Game.Region;
                                    pick.LocationId = pick.Game.LocationId;

                                    pick.Seed1Id = pick.Game.Seed1Id;
                                    pick.Seed2Id = pick.Game.Seed2Id;
                                    pick.Seed1Num = pick.Game.Seed1Num;
                                    pick.Seed2Num = pick.Game.Seed2Num;
                                    pick.Seed1Score = pick.Game.Seed1Score;
                                    pick.Seed2Score = pick.Game.Seed2Score;

                                    pick.Seed1TeamId = pick.Game.Team1.Id;
                                    pick.Seed1Name = pick.Game.Team1.Name;
                                    // The saved short name comes from Seed1NameShortOrig rather
                                    // than Team1.NameShort, which can be overridden for display.
                                    pick.Seed1NameShort = pick.Game.Seed1NameShortOrig;
                                    pick.Seed1NameShortOrig = pick.Game.Seed1NameShortOrig;
                                    pick.Seed1IconFile = pick.Game.Team1.IconFile;

                                    pick.Seed2TeamId = pick.Game.Team2.Id;
                                    pick.Seed2Name = pick.Game.Team2.Name;
                                    pick.Seed2NameShort = pick.Game.Seed2NameShortOrig;
                                    pick.Seed2NameShortOrig = pick.Game.Seed2NameShortOrig;
                                    pick.Seed2IconFile = pick.Game.Team2.IconFile;

                                    transaction.Insert(pick);
                                    roundGameIndex++;
                                }
                                else
                                {
                                    throw new Exception("SavePickFile(PickFile pickFile, List<List<Pick>> picks): Internal data integrity error.");
                                }
                            }
                        }
                    }
                    else
                    {
                        // Existing file: refreshes the timestamp and then updates the pick rows
                        // already stored for it; no pick rows are inserted or removed on this
                        // path.
                        pickFile.UpdateTime = DateTime.Now.Ticks;
                        transaction.Update(pickFile);
                        for (int round = 1; round < pickFile.TotalRounds + 1; round++)
                        {
                            int roundGameIndex = 0;
                            // Reads the stored rows for the round in RoundGameIdx order; each must
                            // pair with the proposed pick at the same index.
                            var existPicksForRound = transaction.Table<Pick>().
                                Where(x => (x.PickFileId.Equals(pickFile.Id) && (x.Round.Equals(round)))).OrderBy(x => x.RoundGameIdx);
                            // For rounds below 7 the stored count must be 2^(round-1), and round 7
                            // is not counted. A proposed list shorter than the stored rows makes
                            // the indexing below throw, which also rolls back.
                            if ((round < 7) && (existPicksForRound.Count() != Math.Pow(2, round - 1)))
                            {
                                throw new Exception("SavePickFile(PickFile pickFile, List<List<Pick>> picks): Unexpected number of picks read.");
                            }
                            foreach (var pickSlot in existPicksForRound)
                            {
                                // A slot matches only if the ids agree and the stored index, the
                                // loop index and the proposed game's round and index all line up.
                                // Any mismatch throws and undoes the save.
                                Pick proposedPick = picks[round - 1][roundGameIndex];
                                if ((pickSlot.Id == proposedPick.Id) && 
                                    (pickSlot.RoundGameIdx == roundGameIndex ) && 
                                    (pickSlot.Round == proposedPick.Game.Round) &&
                                    (pickSlot.RoundGameIdx == proposedPick.Game.RoundGameIdx))
                                {
                                    proposedPick.Round = proposedPick.Game.Round;
                                    proposedPick.RoundGameIdx = proposedPick.Game.RoundGameIdx;
                                    proposedPick.Region = proposedPick.Game.Region;
                                    proposedPick.LocationId = proposedPick.Game.LocationId;

                                    proposedPick.Seed1Id = proposedPick.Game.Seed1Id;
                                    proposedPick.Seed2Id = proposedPick.Game.Seed2Id;
                                    proposedPick.Seed1Num = proposedPick.Game.Seed1Num;
                                    proposedPick.Seed2Num = proposedPick.Game.Seed2Num;
                                    proposedPick.Seed1Score = proposedPick.Game.Seed1Score;
                                    proposedPick.Seed2Score = proposedPick.Game.Seed2Score;

                                    proposedPick.Seed1TeamId = proposedPick.Game.Team1.Id;
                                    proposedPick.Seed1Name = proposedPick.Game.Team1.Name;
                                    proposedPick.Seed1NameShort = proposedPick.Game.Seed1NameShortOrig;
                                    proposedPick.Seed1NameShortOrig = proposedPick.Game.Seed1NameShortOrig;
                                    proposedPick.Seed1IconFile = proposedPick.Game.Team1.IconFile;

                                    proposedPick.Seed2TeamId = proposedPick.Game.Team2.Id;
                                    proposedPick.Seed2Name = proposedPick.Game.Team2.Name;
                                    proposedPick.Seed2NameShort = proposedPick.Game.Seed2NameShortOrig;
                                    proposedPick.Seed2NameShortOrig = proposedPick.Game.Seed2NameShortOrig;
                                    proposedPick.Seed2IconFile = proposedPick.Game.Team2.IconFile;

                                    transaction.Update(proposedPick);
                                    roundGameIndex++;
                                }
                                else
                                {
                                    throw new Exception("SavePickFile(PickFile pickFile, List<List<Pick>> picks): Data integrity error.");
                                }
                            }
                        }
                    }
                });
                retCode = true;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("SavePickFile(PickFile pickFile, List<List<Pick>> picks): Failed to save data. {0}", ex.Message);
            }
            return retCode;
        }

        /// <summary>
        /// Removes the file's picks and then the file row in one transaction. It returns true only
        /// when the file row itself was deleted, and false with no StatusMessage when no file has
        /// that id. retCode is set inside the lambda, which has finished by the time the await
        /// returns.
        /// </summary>
        public async Task<bool> DeletePickFile(PickFile pickFile)
        {
            bool retCode = false;
            try
            {
                await PicksConn.RunInTransactionAsync((transaction) =>
                {
                    PickFile result = transaction.Table<PickFile>().Where(x => x.Id.Equals(pickFile.Id)).FirstOrDefault();
                    if (result != null)
                    {
                        List<Pick> picks = transaction.Table<Pick>().Where(x => x.PickFileId.Equals(pickFile.Id)).ToList();
                        foreach (var pick in picks)
                        {
                            transaction.Delete(pick);
                        }
                        if (transaction.Delete(result) == 1)
                            retCode = true;
                    }
                });
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("DeletePickFile(PickFile pickFile): Failed to remove data. {0}", ex.Message);
            }
            return retCode;
        }


        /// <summary>
        /// Runs one parameterised query over games joined to both sides' births, teams, conferences
        /// and location. If the result count is within maxRecords, each game is filled in and
        /// oriented by DifferentialPriority before PointDiff is computed. ResultCount is set either
        /// way, so a caller can detect an oversized result that came back without Games.
        /// </summary>
        public async Task<GameSearchResults> SearchGames(GameSearch gameSearch)
        {
            var searchResults = new GameSearchResults();
            try
            {
                // A field equal to anyQuery is replaced with wildcardQuery so that its LIKE filter
                // below accepts any value.
                string confName = string.Empty;
                if (gameSearch.ConfName.Equals(gameSearch.anyQuery))
                    confName = gameSearch.wildcardQuery;
                else
                    confName = gameSearch.ConfName;

                string opponentConfName = string.Empty;
                if (gameSearch.OppConfName.Equals(gameSearch.anyQuery))
                    opponentConfName = gameSearch.wildcardQuery;
                else
                    opponentConfName = gameSearch.OppConfName;

                string teamName = string.Empty;
                if (gameSearch.TeamName.Equals(gameSearch.anyQuery))
                    teamName = gameSearch.wildcardQuery;
                else
                    teamName = gameSearch.TeamName;

                string opponentName = string.Empty;
                if (gameSearch.OpponentName.Equals(gameSearch.anyQuery))
                    opponentName = gameSearch.wildcardQuery;
                else
                    opponentName = gameSearch.OpponentName;

                string locName = string.Empty;
                if (gameSearch.Location.Equals(gameSearch.anyQuery))
                    locName = gameSearch.wildcardQuery;
                else
                    locName = gameSearch.Location;

                // Two mirrored branches let the searched team sit in either slot, each side
                // filtered by name, conference and seed range, with a null seed counting as 0. The
                // margin is taken from the team's side and must fall in Low1..High1 or in
                // Low2..High2; for example, ranges 1..5 and -5..-1 keep games decided by up to
                // five points either way. Rows for 2020 are always excluded. RoundLate is the
                // lower bound and RoundEarly the upper because rounds count down toward the final.
                var queryResult = await TourneyConn.QueryAsync<Game>("select distinct G.id, G.year, G.round, G.region, G.seed1_id, G.seed2_id," + 
                    "G.seed1_num, G.seed2_num, G.seed1_score, G.seed2_score," + 
                    "G.location_id, G.round_game " + 
                    "from games G " + 
                    "inner join births B1 on " + 
                    "(G.seed1_id = B1.id) " +
                    "inner join births B2 on " +
                    "(G.seed2_id = B2.id) " +
                    "inner join teams T1 on " +
                    "(B1.team_id = T1.id) " +
                    "inner join teams T2 on " +
                    "(B2.team_id = T2.id) " +
                    "inner join conferences C1 on " +
                    "(B1.conference_id = C1.id) " +
                    "inner join conferences C2 on " +
                    "(B2.conference_id = C2.id) " +
                    "inner join geolocation L on " +
                    "(G.location_id = L.id) " + 
                    "where (G.year >= ?) " +
                    "  and (G.year <= ?) " +
                    "  and (G.year != 2020) " +
                    "  and (G.round >= ?) " +
                    "  and (G.round <= ?) " +
                    "  and ((((T1.name like ?) and (C1.name like ?) and (ifnull(B1.seed_num, 0) >= ?) and (ifnull(B1.seed_num, 0) <= ?) and ((((G.seed1_score - G.seed2_score) >= ?) and ((G.seed1_score - G.seed2_score) <= ?)) or (((G.seed1_score - G.seed2_score) >= ?) and ((G.seed1_score - G.seed2_score) <= ?))))" +
                    "   and " +
                    " ((T2.name like ?) and (C2.name like ?) and (ifnull(B2.seed_num, 0) >= ?) and (ifnull(B2.seed_num, 0) <= ?))) " + 
                    "  or (((T1.name like ?) and (C1.name like ?) and (ifnull(B1.seed_num, 0) >= ?) and (ifnull(B1.seed_num, 0) <= ?))" +
                    " and " +
                    " ((T2.name like ?) and (C2.name like ?) and (ifnull(B2.seed_num, 0) >= ?) and (ifnull(B2.seed_num, 0) <= ?) and ((((G.seed2_score - G.seed1_score) >= ?) and ((G.seed2_score - G.seed1_score) <= ?)) or (((G.seed2_score - G.seed1_score) >= ?) and ((G.seed2_score - G.seed1_score) <= ?)))))) "+
                    "  and (L.name like ?) " +
                    "order by G.year desc, G.round asc", gameSearch.YearEarly, gameSearch.YearLate, gameSearch.RoundLate, gameSearch.RoundEarly,
                    teamName, confName, gameSearch.TeamSeedBetter, gameSearch.TeamSeedWorst, gameSearch.PointDiffLow1, gameSearch.PointDiffHigh1, gameSearch.PointDiffLow2, gameSearch.PointDiffHigh2,
                    opponentName, opponentConfName, gameSearch.OppSeedBetter, gameSearch.OppSeedWorst,
                    opponentName, opponentConfName, gameSearch.OppSeedBetter, gameSearch.OppSeedWorst, 
                    teamName, confName, gameSearch.TeamSeedBetter, gameSearch.TeamSeedWorst, gameSearch.PointDiffLow1, gameSearch.PointDiffHigh1, gameSearch.PointDiffLow2, gameSearch.PointDiffHigh2,
                    locName);
                // Above maxRecords the games are only counted, neither filled in nor returned.
                if(queryResult.Count <= searchResults.maxRecords)
                {
                    foreach (var game in queryResult)
                    {
                        // GetGameDetails loads the seeds, teams and conferences that the name and
                        // conference comparisons below read.
                        await GetGameDetails(game);
                        // Now that we know the game and teams, we need to adjust the actual scores based on the priority setting.
                        switch (gameSearch.DifferentialPriority)
                        {
                            // Each case calls FlipTeams when the side it favours is not already
                            // Seed1, so PointDiff = Seed1Score - Seed2Score reads from that side.
                            // For example, under PriorityByWinner a 60-70 game is flipped and gets
                            // PointDiff 10; under PriorityByNone the stored order is kept.
                            case GameSearch.PointDifferentialPriority.PriorityByNone:
                                //default is to show team 1 score vs. Team 2 score
                                game.PointDiff = game.Seed1Score - game.Seed2Score;
                                break;
                            case GameSearch.PointDifferentialPriority.PriorityByTeam:
                                // Name and conference checks use exact, case-sensitive Equals
                                // against the search text, unlike the LIKE matching in the query.
                                if (!game.Seed1.Team.Name.Equals(teamName))
                                {
                                    game.FlipTeams();
                                }
                                game.PointDiff = game.Seed1Score - game.Seed2Score;
                                break;
                            case GameSearch.PointDifferentialPriority.PriorityByOppTeam:
                                if (game.Seed1.Team.Name.Equals(opponentName))
                                {
                                    game.FlipTeams();
                                }
                                game.PointDiff = game.Seed1Score - game.Seed2Score;
                                break;
                            case GameSearch.PointDifferentialPriority.PriorityByConference:
                                if (!game.Seed1.Conference.Name.Equals(confName))
                                {
                                    game.FlipTeams();
                                }
                                game.PointDiff = game.Seed1Score - game.Seed2Score;
                                break;
                            case GameSearch.PointDifferentialPriority.PriorityByOppConference:
                                if (game.Seed1.Conference.Name.Equals(opponentConfName))
                                {
                                    game.FlipTeams();
                                }
                                game.PointDiff = game.Seed1Score - game.Seed2Score;
                                break;
                            // Keeps the orientation when Seed1 fits the team seed range and Seed2
                            // the opponent range, unless the reversed orientation also fits and
                            // Seed1 has the larger number. For example, with both ranges 1-16 a
                            // 9-versus-8 game is flipped so the 8 seed is Seed1. When the current
                            // orientation does not fit, the game is flipped.
                            case GameSearch.PointDifferentialPriority.PriorityBySeed:
                                if (((game.Seed1Num >= gameSearch.TeamSeedBetter) && (game.Seed1Num <= gameSearch.TeamSeedWorst)) &&
                                    ((game.Seed2Num >= gameSearch.OppSeedBetter) && (game.Seed2Num <= gameSearch.OppSeedWorst)))
                                {
                                    if ((game.Seed1Num > game.Seed2Num) &&
                                        ((game.Seed2Num >= gameSearch.TeamSeedBetter) && (game.Seed2Num <= gameSearch.TeamSeedWorst)) &&
                                        ((game.Seed1Num >= gameSearch.OppSeedBetter) && (game.Seed1Num <= gameSearch.OppSeedWorst)))
                                    {
                                        game.FlipTeams();
                                    }
                                }
                                else
                                {
                                    game.FlipTeams();
                                }
                                game.PointDiff = game.Seed1Score - game.Seed2Score;
                                break;
                            case GameSearch.PointDifferentialPriority.PriorityByOppSeed:
                                // Flips whenever the current orientation fails any of the four
                                // seed bounds, without checking that the flipped one fits.
                                if (!((game.Seed1Num >= gameSearch.TeamSeedBetter) &&
                                    (game.Seed1Num <= gameSearch.TeamSeedWorst) &&
                                    (game.Seed2Num >= gameSearch.OppSeedBetter) &&
                                    (game.Seed2Num <= gameSearch.OppSeedWorst)))
                                    {
                                        game.FlipTeams();
                                    }
                                game.PointDiff = game.Seed1Score - game.Seed2Score;
                                break;
                            case GameSearch.PointDifferentialPriority.PriorityByWinner:
                                if (game.Seed1Score < game.Seed2Score)
                                {
                                    game.FlipTeams();
                                }
                                game.PointDiff = game.Seed1Score - game.Seed2Score;
                                break;
                            case GameSearch.PointDifferentialPriority.PriorityByLoser:
                                if (game.Seed1Score > game.Seed2Score)
                                {
                                    game.FlipTeams();
                                }
                                game.PointDiff = game.Seed1Score - game.Seed2Score;
                                break;
                            default:
                                break;
                        }
                    }
                    searchResults.Games = queryResult;
                }
                searchResults.ResultCount = queryResult.Count;
                searchResults.GameSearch = gameSearch;
                return searchResults;
        }
            catch (Exception ex)
            {
                StatusMessage = string.Format("SearchGames(GameSearch): Failed to retrieve data. {0}", ex.Message);
            }
            return searchResults;
        }

        /// <summary>
        /// Replaces the whole TourneyResult table: it deletes all rows and re-inserts every result
        /// in one transaction, so a failed insert leaves the previous table in place. Ids are
        /// renumbered from 1, with teams in ascending key order and each team's results in
        /// descending key order. For example, team 3 with results keyed 4 and 9 followed by team 7
        /// gives 3/9 = 1 and 3/4 = 2, and team 7's rows start at 3.
        /// </summary>
        public async Task<bool> SaveTourneyResults(Dictionary<int,EntityHistory<Team>> TeamHistories)
        {
            bool retCode = false;
            try
            {
                // TourneyConn is opened read-only, so the table is rewritten through a read/write
                // connection of its own to the same database.
                var tourneyWriteConn = new SQLiteAsyncConnection(TourneyDbPath, SQLiteOpenFlags.ReadWrite, true);
                await tourneyWriteConn.RunInTransactionAsync((transaction) =>
                {
                    transaction.DeleteAll<TourneyResult>();
                    int id = 1;
                    foreach (KeyValuePair<int, EntityHistory<Team>> pair in TeamHistories.OrderBy(pair => pair.Key))
                    {
                        foreach (KeyValuePair<int, TourneyResult> pair1 in pair.Value.TeamTourneyResults.OrderByDescending(result => result.Key))
                        {
                            pair1.Value.Id = id++;
                            // Passes the TourneyResult type explicitly so the insert uses that
                            // table's mapping.
                            transaction.Insert(pair1.Value,typeof(TourneyResult));
                        }
                    }
                });
                await tourneyWriteConn.CloseAsync();
                retCode = true;
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("SaveTourneyResults(Dictionary<int, EntityHistory<Team>>): Failed to save data. {0}", ex.Message);
            }
            return retCode;
        }

        /// <summary>
        /// Returns results whose Year lies in yearDistant..yearRecent inclusive, in the Id order
        /// written by SaveTourneyResults; a reversed range returns nothing.
        /// </summary>
        public async Task<List<TourneyResult>> GetTourneyResults(int yearRecent, int yearDistant)
        {
            try
            {
                return await TourneyConn.Table<TourneyResult>().
                    Where(x=>x.Year <= yearRecent && x.Year >= yearDistant).OrderBy(x => x.Id).ToListAsync();
            }
            catch (Exception ex)
            {
                StatusMessage = string.Format("GetTourneyResults(int yearRecent, int yearDistant): Failed to retrieve data. {0}", ex.Message);
            }
            return new List<TourneyResult>();
        }


        /// <summary>
        /// Fills in a game in place. For each side with a positive birth id it loads the birth, its
        /// conference, its team and that team's location, then loads the game location and sets
        /// Seed1Won and FormatFlags. As in GetGames, 11 means Seed1 won, 12 means Seed2 won and 00
        /// marks an unscored game. Failures are caught and leave the game partly filled.
        /// </summary>
        private async Task GetGameDetails(Game game)
        {
            try
            {
                if(game.Seed1Id > 0)
                {
                    game.Seed1 = await TourneyConn.Table<TeamBirth>().Where(s => s.Id.Equals(game.Seed1Id)).FirstAsync();
                    game.Seed1.Conference = await TourneyConn.Table<Conference>().Where(c => c.Id.Equals(game.Seed1.ConferenceId)).FirstAsync();
                    game.Seed1.Team = await TourneyConn.Table<Team>().Where(t => t.Id.Equals(game.Seed1.TeamId)).FirstAsync();
                    game.Seed1.Team.Geolocation = await TourneyConn.Table<Geolocation>().Where(g => g.Id.Equals(game.Seed1.Team.LocationId)).FirstAsync();
                    game.Team1 = game.Seed1.Team;
                }

                if(game.Seed2Id > 0)
                {
                    game.Seed2 = await TourneyConn.Table<TeamBirth>().Where(s => s.Id.Equals(game.Seed2Id)).FirstAsync();
                    game.Seed2.Conference = await TourneyConn.Table<Conference>().Where(c => c.Id.Equals(game.Seed2.ConferenceId)).FirstAsync();
                    game.Seed2.Team = await TourneyConn.Table<Team>().Where(t => t.Id.Equals(game.Seed2.TeamId)).FirstAsync();
                    game.Seed2.Team.Geolocation = await TourneyConn.Table<Geolocation>().Where(g => g.Id.Equals(game.Seed2.Team.LocationId)).FirstAsync();
                    game.Team2 = game.Seed2.Team;
                }

                game.Geolocation = await TourneyConn.Table<Geolocation>().Where(c => c.Id.Equals(game.LocationId)).FirstAsync();

                // A tie counts as a Seed1 win. With a Seed1Score of zero or less the result is
                // only projected, so the flags are 00 while Seed1Won stays true.
                if(game.Seed1Score >= game.Seed2Score)
                {
                    game.Seed1Won = true;
                    if (game.Seed1Score <= 0) //Project Winner - but not decisive.
                        game.FormatFlags = "00";
                    else
                        game.FormatFlags = "11";
                }
                else
                {
                    game.Seed1Won = false;
                    game.FormatFlags = "12";
                }

                // Copy the original short name over...since we can override during project mode
                game.Seed1NameShortOrig = game.Seed1.Team.NameShort;
                game.Seed2NameShortOrig = game.Seed2.Team.NameShort;
            }
            catch (Exception ex)
            {
                this.StatusMessage = string.Format("SearchGames(): Failed. {0}", ex.Message);
            }
        }

        /// <summary>
        /// True only when the birth holds a slot and that slot's score is strictly higher; a tie,
        /// or a birth in neither slot, gives false.
        /// </summary>
        private bool DetermineTeamWinLoss(int birthId, Game game)
        {
            bool teamWon = false;
            if ((birthId == game.Seed1Id) && (game.Seed1Score > game.Seed2Score))
            {
                teamWon = true;
            }
            else if ((birthId == game.Seed2Id) && (game.Seed2Score > game.Seed1Score))
            {
                teamWon = true;
            }

            return teamWon;
        }

        /// <summary>
        /// Applies the same rule as DetermineTeamWinLoss to the ConferenceGame rows read by
        /// GetConferenceTeams.
        /// </summary>
        private bool DetermineConfTeamWinLoss(int birthId, ConferenceGame game)
        {
            bool teamWon = false;
            if ((birthId == game.Seed1Id) && (game.Seed1Score > game.Seed2Score))
            {
                teamWon = true;
            }
            else if ((birthId == game.Seed2Id) && (game.Seed2Score > game.Seed1Score))
            {
                teamWon = true;
            }

            return teamWon;
        }




        /// <summary>
        /// Same rule keyed by seed number. When both slots share the number it returns true for any
        /// game that is not tied, which is why callers count same-seed games separately first.
        /// </summary>
        private bool DetermineSeedWinLoss(int seedNum, Game game)
        {
            bool teamWon = false;
            if ((seedNum == game.Seed1Num) && (game.Seed1Score > game.Seed2Score))
            {
                teamWon = true;
            }
            else if ((seedNum == game.Seed2Num) && (game.Seed2Score > game.Seed1Score))
            {
                teamWon = true;
            }

            return teamWon;
        }

        /// <summary>
        /// Describes a season from its furthest game, the one with the smallest round number. A
        /// scored game there is a loss unless it was round 1 and won; an unscored one means the
        /// birth advanced into it, so the text names the round it last won. RoundNames comes from
        /// BracketInfo for the game's year and is indexed by round. For example, a lost round-4
        /// game reads "Lost in " + RoundNames[3] and an unscored one "Won in " + RoundNames[4].
        /// </summary>
        private string DetermineTourneyResult(TeamBirth seed, Game game)
        {
            string result = "Unknown";
            string[] RoundNames = BracketInfo.GetRoundNames(game.Year);
            // Rounds more than one past the name table return "Unknown", and any round above 7
            // also falls through the switch to "Unknown".
            if(game.Round > (RoundNames.Length + 1) )
            {
                return result;
            }

            switch (game.Round)
            {
                case 1:
                    if (game.Seed1Score <= 0) // it's a projection...
                    {
                        result = "Won in Final Four®";
                    }
                    else if ((seed.Id == game.Seed1Id) && (game.Seed1Score > game.Seed2Score))
                    {
                        result = "Won Championship";
                    }
                    else if ((seed.Id == game.Seed2Id) && (game.Seed2Score  > game.Seed1Score))
                    {
                        result = "Won Championship";
                    }
                    else
                    {
                        result = "Lost in Finals";
                    }
                    break;
                case 2:
                    if (game.Seed1Score > 0)
                        result = "Lost in Final Four®";
                    else
                        result = "Won in Elite Eight®";
                    break;
                case 3:
                    if (game.Seed1Score > 0)
                        result = "Lost in Elite Eight®";
                    else
                        result = "Won in " + RoundNames[3];
                    break;
                case 4:
                    if (game.Seed1Score > 0)
                        result = "Lost in " + RoundNames[game.Round - 1];
                    else
                        result = "Won in " + RoundNames[game.Round];
                    break;
                case 5:
                    if (game.Seed1Score > 0)
                        result = "Lost in " + RoundNames[game.Round - 1];
                    else
                        result = "Won in " + RoundNames[game.Round];
                    break;
                // An unscored round-6 game means the birth entered the bracket there. A round-7
                // winner in slot 2 is reported as having won that earlier round. Otherwise the
                // seed is reported as awarded once BracketInfo.CurrentYearOfficial is set, and as
                // projected before then and for 2020.
                case 6:
                    if (game.Seed1Score > 0)
                        result = "Lost in " + RoundNames[game.Round - 1];
                    else if ((seed.Id == game.Seed2Id) && (game.Seed2IsRound7Winner == true))
                        result = "Won in " + RoundNames[game.Round];
                    else if (game.Year == 2020) //final adjustment will have been made...
                        result = "Projected #" + seed.SeedNum + " Seed";
                    else if (BracketInfo.CurrentYearOfficial)
                        result = "Awarded #" + seed.SeedNum + " Seed";
                    else
                        result = "Projected #" + seed.SeedNum + " Seed";
                    break;
                // Round 7 is the earliest round: a score there means a loss, and otherwise the
                // seed is reported as awarded or projected by the same rules as round 6.
                case 7:
                    if (game.Seed1Score > 0)
                        result = "Lost in " + RoundNames[game.Round - 1];
                    else if(game.Year == 2020)
                        result = "Projected #" + seed.SeedNum + " Seed";
                    else if (BracketInfo.CurrentYearOfficial)
                        result = "Awarded #" + seed.SeedNum + " Seed";
                    else
                        result = "Projected #" + seed.SeedNum + " Seed";
                    break;
                default:
                    break;
            }

            return result;
        }
    }
}
