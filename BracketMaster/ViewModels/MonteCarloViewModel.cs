/*
 * Runs a Monte Carlo simulation of a single-elimination tournament bracket for a chosen year. It
 * counts how often each team wins the title or reaches the final four, and turns those counts into
 * betting-style odds. InitNewTourney must run first: it loads every round's games from the
 * repository into Games and builds Picks, the working bracket that Simulate changes on every run.
 * Each simulated tournament plays Picks from the opening round down to the final, with SimGame
 * choosing a random winner and SetNextRoundGame moving it into the next round's slot. Counters
 * live in SimulationResults, which ResetSimResults rebuilds before each run, and the sorted
 * results are published through MonteCarloResults.
 */
using System;
using Fractions;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using BracketMaster.Models;
using BracketMaster.Services;

namespace BracketMaster.ViewModels
{
    public class MonteCarloViewModel : BaseViewModel
    {
        public Command LoadTourneyCommand { get; set; }

        public ObservableCollection<int> Years { get; set; }

        /// <summary>
        /// Index into Years; -1 means no year is selected until Initialize sets it.
        /// </summary>
        int selectedYearIdx = -1;
        public int SelectedYearIdx
        {
            get => selectedYearIdx;
            set => SetProperty(ref selectedYearIdx, value);
        }

        /// <summary>
        /// Fraction of the run completed, raised by Simulate in steps of 0.05 so it climbs from 0
        /// to about 1 over 20 updates.
        /// </summary>
        float simProgress;
        public float SimProgress
        {
            get => simProgress;
            set => SetProperty(ref simProgress, value);
        }

        public ObservableCollection<int> SimTotalOptions { get; set; }

        /// <summary>
        /// Index into SimTotalOptions, not a count; the constructor sets 2, which selects 1000
        /// simulations.
        /// </summary>
        int selectedSimTotal = -1;
        public int SelectedSimTotal
        {
            get => selectedSimTotal;
            set => SetProperty(ref selectedSimTotal, value);
        }

        public ObservableCollection<MonteCarloResult> MonteCarloResults { get; set; }

        TourneyYear tourneyYear = new TourneyYear();
        public TourneyYear TourneyYear
        {
            get => tourneyYear;
            set => SetProperty(ref tourneyYear, value);
        }

        /// <summary>
        /// Games[r - 1] holds round r, which has 2^(r-1) slots, so the final is Games[0] and the
        /// opening round is Games[MaxRoundNum - 1]. Empty slots keep Seed ids of -1.
        /// </summary>
        List<List<Game>> Games = new List<List<Game>>();

        /// <summary>
        /// Working bracket with the same round layout as Games; its games are overwritten on every
        /// simulated tournament as winners advance.
        /// </summary>
        List<List<Pick>> Picks = new List<List<Pick>>();

        /// <summary>
        /// One counter entry per team in the field, looked up by Team.Id during simulation.
        /// </summary>
        List<MonteCarloResult> SimulationResults = new List<MonteCarloResult>();

        /// <summary>
        /// MaxRoundNum, MaxScoringRound and OpeningRoundPartial start with defaults only;
        /// Initialize replaces all three for the selected year.
        /// </summary>
        int MaxRoundNum = 7;
        int MaxScoringRound = 6;

        /// <summary>
        /// When true the deepest round is a partial play-in round, and each of its winners feeds
        /// the game with the same index in the next round.
        /// </summary>
        bool OpeningRoundPartial = true;

        System.Random Random = new System.Random();

        public MonteCarloViewModel()
        {
            Years = new ObservableCollection<int>();
            // Lists years newest first, stopping at 2002.
            for (int i = BracketInfo.CurrentYear; i > 2001; i--)
            {
                Years.Add(i);
            }

            MonteCarloResults = new ObservableCollection<MonteCarloResult>();

            SimTotalOptions = new ObservableCollection<int>();
            SimTotalOptions.Add(100);
            SimTotalOptions.Add(500);
            SimTotalOptions.Add(1000);
            SimTotalOptions.Add(2000);
            SimTotalOptions.Add(5000);
            SimTotalOptions.Add(10000);
            SelectedSimTotal = 2;

            // Initialize runs before any load, so the round counts that size Games and Picks match
            // the year.
            Initialize(BracketInfo.CurrentYear);

            LoadTourneyCommand = new Command(async () => await ExecuteLoadTourneyCommand());
        }

        public void Initialize(int year)
        {
            TourneyYear.Year = year;

            // Set Title
            Title = $"Monte Carlo Sim";

            // Set year picker index
            SelectedYearIdx = Years.IndexOf(year);

            // Games and Picks are sized from these values only when loaded, so after a year change
            // they match only once InitNewTourney runs again.
            MaxRoundNum = BracketInfo.DetermineMaxRoundNum(TourneyYear.Year, out OpeningRoundPartial, out MaxScoringRound);
        }

public async Task<bool> Simulate()
{
    // A new generator for each run.
    Random = new System.Random();

    IsBusy = true;
    MonteCarloResults.Clear();

    // Rebuilds every team's entry from Games, so counters start at zero before the first simulated
    // tournament.
    ResetSimResults();

    SimProgress = 0.00F;
    // Progress is reported 20 times per run. With 1000 simulations the interval is 50, and updates
    // happen after simCount 49, 99 and so on, each adding 0.05. The pause per update is 50 / 1.4 ≈
    // 35.7, truncated to 35 ms.
    int simProgressInterval = SimTotalOptions[SelectedSimTotal] / 20;
    int simProgressCurrent = simProgressInterval - 1;
    double delayTicks = simProgressInterval / 1.4;

    for (int simCount = 0; simCount < SimTotalOptions[SelectedSimTotal]; simCount++)
    {
        // Plays from the opening round toward the final, so each game's teams have been filled in
        // by the previous round before it is simulated.
        for (int rIdx = MaxRoundNum - 1; rIdx >= 0; rIdx--)
        {
            // Simulate depends on InitNewTourney having built one Picks list per round; with Picks
            // empty this index would throw.
            foreach (Pick pick in Picks[rIdx])
            {
                Game pickGame = pick.Game;

                // Skips empty play-in slots, which LoadGames marks with -1.
                if (pickGame.Round == 7 && pickGame.Seed1Id == -1) continue;

                SimGame(pickGame);

                // Update number of times team reached final four
                if (rIdx == 1)
                {
                    // Picks[1] holds the two semifinal games, so both of their teams count as
                    // final four teams. First throws if a team Id is missing from
                    // SimulationResults.
                    var temp = SimulationResults.Where(x => x.Team.Id == pickGame.Seed1Id).First();
                    temp.FinalFours++;

                    temp = SimulationResults.Where(x => x.Team.Id == pickGame.Seed2Id).First();
                    temp.FinalFours++;
                }

                // Update number of tourney wins for the winning team
                if (rIdx == 0)
                {
                    // Picks[0] is the single final game, and its winner gets the title count.
                    if (pickGame.Seed1Won)
                    {
                        var temp = SimulationResults.Where(x => x.Team.Id == pickGame.Seed1Id).First();
                        temp.TourneyWins++;
                    }
                    else
                    {
                        var temp = SimulationResults.Where(x => x.Team.Id == pickGame.Seed2Id).First();
                        temp.TourneyWins++;
                    }
                }

                // Setup the next round game
                if (rIdx > 0)
                {
                    // Carries the winner into the next round's slot before that round's loop runs.
                    SetNextRoundGame(pickGame);
                }
            }
        }

        if (simCount >= simProgressCurrent)
        {
            SimProgress += 0.05F;
            simProgressCurrent += simProgressInterval;
            // Awaiting the delay yields control, so bound views can show SimProgress between
            // batches.
            await Task.Delay((int)delayTicks);
        }
    }

    // Calculate fair odds
    CalculateOdds();

    // Re-order and create new list to out bind
    IEnumerable<MonteCarloResult> tempResults;
    // Ranks by titles, then final four appearances, then lower seed number, then lower
    // ScrutinousRank.
    tempResults = SimulationResults.OrderByDescending(x => x.TourneyWins)
        .ThenByDescending(x => x.FinalFours)
        .ThenBy(x => x.Team.SeedNum)
        .ThenBy(x => x.Team.ScrutinousRank);

    foreach (var result in tempResults)
    {
        MonteCarloResults.Add(result);
    }

    //Delay further actions
    await Task.Delay(1);

    IsBusy = false;

    return true;
}

        /// <summary>
        /// Decides one game in place by setting Seed1Won. The team with the lower ScrutinousRank
        /// value wins when the random draw is at most winPct from CalculateWinPct. Example: values
        /// 3 and 10 with winPct 0.7: a draw of 0.65 gives Seed1 the win, and a draw of 0.8 gives it
        /// to Seed2.
        /// </summary>
        private void SimGame(Game pickGame)
        {
            // Determine Probability of Seed1 winning
            double seed1Value = pickGame.Seed1.ScrutinousRank;
            double seed2Value = pickGame.Seed2.ScrutinousRank;
            // On equal ScrutinousRank, the team with the higher SagarinRank gets +0.1, so the
            // other team counts as the lower value. Equal SagarinRank bumps seed1.
            if (seed1Value == seed2Value)
            {
                if (pickGame.Seed1.SagarinRank < pickGame.Seed2.SagarinRank)
                {
                    seed2Value += 0.1;
                }
                else
                {
                    seed1Value += 0.1;
                }
            }

            double winPct = CalculateWinPct.Calculate(pickGame);
            double randomDouble = Random.NextDouble();

            // Determine winner based on probability from random number
            if (seed1Value <= seed2Value)
            {
                // NextDouble returns a value in [0, 1), so a draw at or below winPct goes to the
                // lower-valued seed1.
                if (randomDouble > winPct)
                {
                    pickGame.Seed1Won = false;
                }
                else
                {
                    pickGame.Seed1Won = true;
                }
            }
            else
            {
                // Here seed2 is the lower-valued side, so the outcome is mirrored.
                if (randomDouble > winPct)
                {
                    pickGame.Seed1Won = true;
                }
                else
                {
                    pickGame.Seed1Won = false;
                }
            }
        }

        // Use Games to update Picks with Winning Team
        public void SetNextRoundGame(Game game)
        {
            // Round r's game at index i feeds round r - 1. Normally it feeds game i / 2: into the
            // Seed1 slot when i is even and the Seed2 slot when i is odd, so game 5 feeds Seed2 of
            // game 2. A winner from a partial opening round instead goes to Seed2 of the same
            // index.
            int nextGameIdx;
            int roundIdx = game.Round;
            int gameIdx = game.RoundGameIdx;
            // Picks[Round - 1][RoundGameIdx] follows the Games layout; the result fields are
            // copied onto that pick's game before the winner is advanced.
            Pick currPick = Picks[roundIdx - 1][gameIdx];
            int topBottomIdx;

            currPick.Game.Seed1Score = game.Seed1Score;
            currPick.Game.Seed2Score = game.Seed2Score;
            currPick.Game.Seed1Won = game.Seed1Won;
            currPick.Game.Year = game.Year;
            currPick.Game.Round = roundIdx;
            currPick.Game.RoundGameIdx = gameIdx;

            // Partial opening-round slots line up one-to-one with the next round's games, whose
            // Seed2 receives the play-in winner.
            if (OpeningRoundPartial && roundIdx == MaxRoundNum)
            {
                nextGameIdx = gameIdx;
                topBottomIdx = 1;
            }
            else
            {
                nextGameIdx = Math.DivRem(gameIdx, 2, out topBottomIdx);
            }

            // roundIdx now names the next round, so Picks[roundIdx - 1] is that round's list.
            roundIdx = roundIdx - 1;
            Pick nextPick = Picks[roundIdx - 1][nextGameIdx];
            gameIdx = nextGameIdx;

            nextPick.Game.Year = currPick.Game.Year;
            nextPick.Game.Round = roundIdx;
            nextPick.Game.RoundGameIdx = nextGameIdx;
            // Rounds 2 and 1 combine regions, so their games are labelled Final Four.
            if (roundIdx > 2)
            {
                nextPick.Game.Region = currPick.Game.Region;
            }
            else
            {
                nextPick.Game.Region = "Final Four";
            }

            // Only the winner's Id, seed number, seed and team are written; the other slot of
            // nextPick is filled by its sibling game.
            if (currPick.Game.Seed1Won)
            {
                if (topBottomIdx == 0)
                {
                    nextPick.Game.Seed1Id = currPick.Game.Seed1Id;
                    nextPick.Game.Seed1Num = currPick.Game.Seed1Num;
                    nextPick.Game.Seed1 = currPick.Game.Seed1;
                    nextPick.Game.Team1 = currPick.Game.Team1;
                }
                else
                {
                    nextPick.Game.Seed2Id = currPick.Game.Seed1Id;
                    nextPick.Game.Seed2Num = currPick.Game.Seed1Num;
                    nextPick.Game.Seed2 = currPick.Game.Seed1;
                    nextPick.Game.Team2 = currPick.Game.Team1;
                }
            }
            else
            {
                if (topBottomIdx == 0)
                {
                    nextPick.Game.Seed1Id = currPick.Game.Seed2Id;
                    nextPick.Game.Seed1Num = currPick.Game.Seed2Num;
                    nextPick.Game.Seed1 = currPick.Game.Seed2;
                    nextPick.Game.Team1 = currPick.Game.Team2;
                }
                else
                {
                    nextPick.Game.Seed2Id = currPick.Game.Seed2Id;
                    nextPick.Game.Seed2Num = currPick.Game.Seed2Num;
                    nextPick.Game.Seed2 = currPick.Game.Seed2;
                    nextPick.Game.Team2 = currPick.Game.Team2;
                }
            }
        }

        /// <summary>
        /// Turns title counts into plus odds rounded to a multiple of 5. Example: 125 wins out of
        /// 1000 gives p = 0.125, and 100 / p - 100 = 700, which divided by 5 is 140, so the odds
        /// are +700. Zero wins get a fixed +1000000 instead of dividing by zero, and a team that
        /// wins every run gets +100.
        /// </summary>
        private void CalculateOdds()
        {
            foreach (var result in SimulationResults)
            {
                // The same simulation count Simulate used, read from the selected option.
                int total = SimTotalOptions[SelectedSimTotal];
                if (result.TourneyWins == total)
                {
                    result.Odds = "+100";
                }
                else if (result.TourneyWins == 0)
                {
                    result.Odds = "+1000000";
                }
                else
                {
                    double percentage = (double)result.TourneyWins / (double)total;
                    // Math.Round sends an exact .5 midpoint to the even integer before the result
                    // is multiplied back by 5.
                    int odds = ((int)System.Math.Round((((100 / percentage) - 100) / 5), 0)) * 5;
                    result.Odds = $"+{odds}";
                }
            }
        }

        /// <summary>
        /// Awaits the repository's GetTeamBirths for the team; any failure is written to debug
        /// output and not rethrown.
        /// </summary>
        public async Task LoadTeamBirth(Team team)
        {
            try
            {
                await BaseViewModel.Repository.GetTeamBirths(team);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
        }

        /// <summary>
        /// Command body. InitNewTourney also sets and clears IsBusy and catches its own exceptions.
        /// </summary>
        private async Task ExecuteLoadTourneyCommand()
        {
            IsBusy = true;

            try
            {
                // Reset search results
                await InitNewTourney();
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Rebuilds Picks and the result lists for the current year. The full-field round, and a
        /// partial opening round if there is one, get copies with scores and results reset. Earlier
        /// rounds get plain copies that Simulate overwrites as teams advance.
        /// </summary>
        public async Task InitNewTourney()
        {
            IsBusy = true;

            try
            {
                //Reset Branch
                Picks.Clear();

                MonteCarloResults.Clear();
                SimulationResults.Clear();

                SimProgress = 0.00F;

                // One empty list per round, indexed round - 1 like Games.
                for (int i = 0; i < MaxRoundNum; i++)
                {
                    List<Pick> roundPicks = new List<Pick>();
                    Picks.Add(roundPicks);
                }

                // Load Games
                await LoadGames();

                // Get Round Menu
                int roundNum = MaxScoringRound;

                // Populate Games for first round selected
                foreach (Game game in Games[roundNum - 1])
                {
                    // The copy's scores, Seed1Won and FormatFlags are reset, giving the simulation
                    // an unplayed game.
                    Game defaultGame = game.ShallowCopy();
                    defaultGame.Seed1Score = 0;
                    defaultGame.Seed2Score = 0;
                    defaultGame.Seed1Won = true;
                    defaultGame.FormatFlags = string.Empty;

                    Pick newPick = new Pick { Game = defaultGame };
                    Picks[roundNum - 1].Add(newPick);

                    // Ids of -1 mark an empty slot, so no team is added for them.
                    if (defaultGame.Seed1Id > 0)
                    {
                        SimulationResults.Add(new MonteCarloResult() { Team = defaultGame.Seed1, Region = defaultGame.Region});
                    }
                    if (defaultGame.Seed2Id > 0)
                    {
                        SimulationResults.Add(new MonteCarloResult() { Team = defaultGame.Seed2, Region = defaultGame.Region });
                    }
                }

                //Add additional teams from partial game
                if (OpeningRoundPartial && MaxRoundNum > MaxScoringRound)
                {
                    // Each play-in team is added only if its Id is not already in
                    // SimulationResults, which keeps one counter per team.
                    foreach (Game roundGame in Games[MaxRoundNum - 1])
                    {
                        Game partialRoundGame = roundGame.ShallowCopy();
                        partialRoundGame.Seed1Score = 0;
                        partialRoundGame.Seed2Score = 0;
                        partialRoundGame.Seed1Won = true;
                        partialRoundGame.FormatFlags = string.Empty;

                        Pick newPick = new Pick { Game = partialRoundGame };
                        Picks[MaxRoundNum - 1].Add(newPick);

                        if (partialRoundGame.Seed1Id > 0 &&
                            SimulationResults.Where(x => x.Team.Id == partialRoundGame.Seed1Id).Count() == 0)
                        {
                            SimulationResults.Add(new MonteCarloResult() { Team = partialRoundGame.Seed1, Region = partialRoundGame.Region});
                        }
                        if (partialRoundGame.Seed2Id > 0 &&
                            SimulationResults.Where(x => x.Team.Id == partialRoundGame.Seed2Id).Count() == 0)
                        {
                            SimulationResults.Add(new MonteCarloResult() { Team = partialRoundGame.Seed2, Region = partialRoundGame.Region });
                        }
                    }
                }

                // Populate Game Picks from Prior Rounds
                for (int prevRoundIdx = 0; prevRoundIdx < roundNum - 1; prevRoundIdx++)
                {
                    // Round prevRoundIdx + 1 has 2^prevRoundIdx games: 1 for the final, 2 for the
                    // semifinals, and so on up to the round before MaxScoringRound.
                    for (int prevGameIdx = 0; prevGameIdx < (int)Math.Pow(2, prevRoundIdx); prevGameIdx++)
                    {
                        Game prevGame = Games[prevRoundIdx][prevGameIdx];
                        Pick newPick = new Pick { Game = prevGame.ShallowCopy() };
                        Picks[prevRoundIdx].Add(newPick);
                    }
                }

                // Before any run the list is ordered by seed number, then ScrutinousRank.
                foreach (var result in SimulationResults.OrderBy(x => x.Team.SeedNum).ThenBy(x => x.Team.ScrutinousRank))
                {
                    MonteCarloResults.Add(result);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }

            IsBusy = false;
        }


        /// <summary>
        /// Builds Games with a placeholder for every slot, then overlays what the repository
        /// returns for each round by RoundGameIdx, so rounds with few or no stored games still have
        /// full-size lists. Exceptions are only logged, which can leave later rounds' lists empty.
        /// </summary>
        private async Task LoadGames()
        {
            try
            {
                Games.Clear();
                for (int i = 0; i < MaxRoundNum; i++)
                {
                    List<Game> roundGames = new List<Game>();
                    Games.Add(roundGames);
                }

                int firstRound = MaxRoundNum;
                // The opening round has 2^(MaxRoundNum - 1) slots, or half that when partial,
                // which matches the next round's count so indexes line up. With MaxRoundNum 7 that
                // is 64 or 32.
                int roundSize = (int)(Math.Pow(2, MaxRoundNum - 1));
                if (OpeningRoundPartial)
                {
                    roundSize = (int)(Math.Pow(2, MaxRoundNum - 2));
                }

                // Populate empty games in the first round
                for (int gameIdx = 0; gameIdx < roundSize; gameIdx++)
                {
                    Game defaultGame = new Game { Round = MaxRoundNum, RoundGameIdx = gameIdx, Seed1Id = -1, Seed2Id = -1 };

                    Games[firstRound - 1].Add(defaultGame);
                }

                List<Game> tempGames = await Repository.GetGames(TourneyYear.Year, firstRound);

                // Initiaze DB Games that are available into array
                foreach (Game game in tempGames)
                {
                    // A stored Id of 0 becomes -1, so every later check treats it as an empty
                    // slot.
                    if (game.Seed1Id == 0)
                    {
                        game.Seed1Id = -1;
                    }
                    if (game.Seed2Id == 0)
                    {
                        game.Seed2Id = -1;
                    }
                    // Replacing by index throws if RoundGameIdx is outside the slot count built
                    // above.
                    Games[firstRound - 1][game.RoundGameIdx] = game;
                }

                // Set games in subsequent rounds
                for (int round = 1; round < MaxRoundNum; round++)
                {
                    // Populate empty games in subsequent rounds
                    roundSize = (int)(Math.Pow(2, round - 1));
                    // Round 1 gets 1 slot, round 2 gets 2, and round 6 gets 32.
                    for (int gameIdx = 0; gameIdx < roundSize; gameIdx++)
                    {
                        Game defaultGame = new Game { Round = round, RoundGameIdx = gameIdx, Seed1Id = -1, Seed2Id = -1 };

                        Games[round - 1].Add(defaultGame);
                    }

                    tempGames = await Repository.GetGames(TourneyYear.Year, round);

                    foreach (Game game in tempGames)
                    {
                        if (game.Seed1Id == 0)
                        {
                            game.Seed1Id = -1;
                        }
                        if (game.Seed2Id == 0)
                        {
                            game.Seed2Id = -1;
                        }
                        Games[round - 1][game.RoundGameIdx] = game;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
        }

        /// <summary>
        /// Builds the same team set as InitNewTourney, read from Games rather than Picks, so each
        /// run starts with new zeroed counters.
        /// </summary>
        private void ResetSimResults()
        {
            SimulationResults.Clear();

            foreach (Game game in Games[MaxScoringRound - 1])
            {
                if (game.Seed1Id > 0)
                {
                    SimulationResults.Add(new MonteCarloResult() { Team = game.Seed1, Region = game.Region });
                }
                if (game.Seed2Id > 0)
                {
                    SimulationResults.Add(new MonteCarloResult() { Team = game.Seed2, Region = game.Region });
                }
            }
            // As in InitNewTourney, play-in teams are added only when their Id is not already
            // present.
            if (OpeningRoundPartial && MaxRoundNum > MaxScoringRound)
            {
                foreach (Game game in Games[MaxRoundNum - 1])
                {
                    if (game.Seed1Id > 0 &&
                        SimulationResults.Where(x => x.Team.Id == game.Seed1Id).Count() == 0)
                    {
                        SimulationResults.Add(new MonteCarloResult() { Team = game.Seed1, Region = game.Region });
                    }
                    if (game.Seed2Id > 0 &&
                        SimulationResults.Where(x => x.Team.Id == game.Seed2Id).Count() == 0)
                    {
                        SimulationResults.Add(new MonteCarloResult() { Team = game.Seed2, Region = game.Region });
                    }
                }
            }
        }
    }
}
