/*
 * Backs a game search form: the constructor fills the picker lists for years, seeds, seed modes,
 * rounds, results and point-difference modes, and LoadSearchCommand fills the team, conference and
 * location lists from the repository. Each picker is bound to a Selected...Idx property that holds
 * the chosen position, and text typed in the team or opponent box narrows that list in place from
 * the cached TeamsAll. DoSearch turns the selected positions into a GameSearch with year and round
 * bounds, names, seed bounds, two point-difference ranges and a priority, then hands it to
 * Repository.SearchGames. DoReset puts every picker back to the constructor's defaults. The load
 * command must have run before DoSearch, because DoSearch indexes the conference and location
 * lists directly.
 */
using BracketMaster.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BracketMaster.ViewModels
{
    public class GameSearchViewModel : BaseViewModel
    {
        /// <summary>
        /// Labels for the seed-range picker; DoSearch compares the selected entry against these
        /// same constants, so editing one changes both the text shown and the branch taken.
        /// </summary>
        private const string SeedRangeExact = "exact";
        private const string SeedRangeOrWorse = "or worse";
        private const string SeedRangeOrBetter = "or better";
        /// <summary>
        /// Game-result labels; together with QueryAnyValue they make up GameResults, and DoSearch
        /// chooses its point-difference branch by comparing the selected entry to them.
        /// </summary>
        private const string GameResultWin = "Win";
        private const string GameResultLoss = "Loss";
        /// <summary>
        /// Point-difference mode labels, shown in PointDiffRange and compared in DoSearch to decide
        /// how the two differential ranges are built.
        /// </summary>
        private const string PointDiffExact = "exact";
        private const string PointDiffOrMore = "or more";
        private const string PointDiffOrFewer = "or fewer";
        /// <summary>
        /// First entry of every optional picker; DoSearch maps it to gameSearch.anyQuery, meaning
        /// no restriction on that field.
        /// </summary>
        private const string QueryAnyValue = "Any";
        /// <summary>
        /// Lone entry FilterTeams puts in a team list when the search text matches no team;
        /// DoSearch treats it the same as QueryAnyValue.
        /// </summary>
        private const string NoTeamFound = "No Team Found";

        /// <summary>
        /// Picker sources bound by the view; each list has a matching Selected...Idx property
        /// holding the chosen position within it.
        /// </summary>
        public ObservableCollection<string> YearsEarly { get; set; }
        public ObservableCollection<string> YearsLate { get; set; }
        public ObservableCollection<string> Teams { get; set; }
        public ObservableCollection<string> Opponents { get; set; }
        public ObservableCollection<string> TeamConfs { get; set; }
        public ObservableCollection<string> OppConfs { get; set; }
        public ObservableCollection<string> TeamSeeds { get; set; }
        public ObservableCollection<string> TeamSeedsRange { get; set; }
        public ObservableCollection<string> OppSeeds { get; set; }
        public ObservableCollection<string> OppSeedsRange { get; set; }
        public ObservableCollection<string> RoundsEarly { get; set; }
        public ObservableCollection<string> RoundsLate { get; set; }
        public ObservableCollection<string> GameResults { get; set; }
        public ObservableCollection<string> PointDiffRange { get; set; }
        public ObservableCollection<string> Locations { get; set; }

        /// <summary>
        /// Full team list from the repository; FilterTeams rebuilds Teams and Opponents from it, so
        /// filtering shows no names until the load command has filled it.
        /// </summary>
        private List<Team> TeamsAll = new List<Team>();
        /// <summary>
        /// Team and opponent conferences as loaded; only their names are copied into TeamConfs and
        /// OppConfs.
        /// </summary>
        private List<Conference> ConfsAll = new List<Conference>();

        /// <summary>
        /// Every selected index starts at -1, meaning no entry chosen, until the constructor or the
        /// load command sets it; each setter stores its value through SetProperty.
        /// </summary>
        private int selectedYearEarlyIdx = -1;
        public int SelectedYearEarlyIdx
        {
            get
            {
                return selectedYearEarlyIdx;
            }
            set
            {
                SetProperty(ref selectedYearEarlyIdx, value);
            }
        }

        private int selectedYearLateIdx = -1;
        public int SelectedYearLateIdx
        {
            get
            {
                return selectedYearLateIdx;
            }
            set
            {
                SetProperty(ref selectedYearLateIdx, value);
            }
        }

        private int selectedTeamIdx = -1;
        public int SelectedTeamIdx
        {
            get
            {
                return selectedTeamIdx;
            }
            set
            {
                SetProperty(ref selectedTeamIdx, value);
            }
        }

        private int selectedOpponentIdx = -1;
        public int SelectedOpponentIdx
        {
            get
            {
                return selectedOpponentIdx;
            }
            set
            {
                SetProperty(ref selectedOpponentIdx, value);
            }
        }

        private int selectedTeamConfIdx = -1;
        public int SelectedTeamConfIdx
        {
            get
            {
                return selectedTeamConfIdx;
            }
            set
            {
                SetProperty(ref selectedTeamConfIdx, value);
            }
        }

        private int selectedOppConfIdx = -1;
        public int SelectedOppConfIdx
        {
            get
            {
                return selectedOppConfIdx;
            }
            set
            {
                SetProperty(ref selectedOppConfIdx, value);
            }
        }

        private int selectedTeamSeedIdx = -1;
        public int SelectedTeamSeedIdx
        {
            get
            {
                return selectedTeamSeedIdx;
            }
            set
            {
                SetProperty(ref selectedTeamSeedIdx, value);
            }
        }

        private int selectedTeamSeedRangeIdx = -1;
        public int SelectedTeamSeedRangeIdx
        {
            get
            {
                return selectedTeamSeedRangeIdx;
            }
            set
            {
                SetProperty(ref selectedTeamSeedRangeIdx, value);
            }
        }

        private int selectedOppSeedIdx = -1;
        public int SelectedOppSeedIdx
        {
            get
            {
                return selectedOppSeedIdx;
            }
            set
            {
                SetProperty(ref selectedOppSeedIdx, value);
            }
        }

        private int selectedOppSeedRangeIdx = -1;
        public int SelectedOppSeedRangeIdx
        {
            get
            {
                return selectedOppSeedRangeIdx;
            }
            set
            {
                SetProperty(ref selectedOppSeedRangeIdx, value);
            }
        }

        private int selectedRoundEarlyIdx = -1;
        public int SelectedRoundEarlyIdx
        {
            get
            {
                return selectedRoundEarlyIdx;
            }
            set
            {
                SetProperty(ref selectedRoundEarlyIdx, value);
            }
        }

        private int selectedRoundLateIdx = -1;
        public int SelectedRoundLateIdx
        {
            get
            {
                return selectedRoundLateIdx;
            }
            set
            {
                SetProperty(ref selectedRoundLateIdx, value);
            }
        }

        private int selectedGameResultIdx = -1;
        public int SelectedGameResultIdx
        {
            get
            {
                return selectedGameResultIdx;
            }
            set
            {
                SetProperty(ref selectedGameResultIdx, value);
            }
        }

        private int selectedPointDiffRangeIdx = -1;
        public int SelectedPointDiffRangeIdx
        {
            get
            {
                return selectedPointDiffRangeIdx;
            }
            set
            {
                SetProperty(ref selectedPointDiffRangeIdx, value);
            }
        }

        private int selectedLocationIdx = -1;
        public int SelectedLocationIdx
        {
            get
            {
                return selectedLocationIdx;
            }
            set
            {
                SetProperty(ref selectedLocationIdx, value);
            }
        }

        private string searchTextTeams = String.Empty;
        public string SearchTextTeams
        {
            get
            {
                return searchTextTeams;
            }
            // Filters Teams before storing the text, so the list already matches by the time the
            // change is stored; afterwards the first entry is selected, which after a nonblank
            // filter is the first match or the NoTeamFound entry rather than Any.
            set
            {
                FilterTeams(value, Teams);
                SetProperty(ref searchTextTeams, value);

                if (Teams.Count > 0)
                {
                    SelectedTeamIdx = 0;
                }
            }
        }

        private string searchTextOpps = String.Empty;
        public string SearchTextOpps
        {
            get
            {
                return searchTextOpps;
            }
            // Same sequence as SearchTextTeams, applied to Opponents and SelectedOpponentIdx.
            set
            {
                FilterTeams(value, Opponents);
                SetProperty(ref searchTextOpps, value);

                if (Opponents.Count > 0)
                {
                    SelectedOpponentIdx = 0;
                }
            }
        }

        private string pointDiff = String.Empty;
        public string PointDiff
        {
            get
            {
                return pointDiff;
            }
            // Any text is accepted here; DoSearch parses it only when a search runs.
            set
            {
                SetProperty(ref pointDiff, value);

                // Clearing the text also resets the mode to its first entry, exact, so a blank
                // difference never keeps an earlier or-more or or-fewer choice.
                if (String.IsNullOrWhiteSpace(value))
                {
                    SelectedPointDiffRangeIdx = 0;
                }
            }
        }

        /// <summary>
        /// Runs ExecuteLoadSearchCommand; until it completes, Teams, Opponents, TeamConfs, OppConfs
        /// and Locations stay empty.
        /// </summary>
        public Command LoadSearchCommand { get; set; }

        public GameSearchViewModel()
        {
            Title = "Game Search";

            // The newest listed year is the current year, or the year before it when CurrentYear
            // is not yet official; for example an unofficial year Y makes Y - 1 the first entry.
            int year = BracketInfo.CurrentYear;
            if (!BracketInfo.CurrentYearOfficial)
            {
                year = year - 1;
            }

            // Years run newest first down to 1939 with 2020 left out, so an index is a position in
            // this descending list, not an offset from any year.
            YearsEarly = new ObservableCollection<string>();
            for (int yr = year; yr >= 1939; yr--)
            {
                if (yr != 2020)
                {
                    YearsEarly.Add(yr.ToString());
                }
            }
            SelectedYearEarlyIdx = YearsEarly.Count - 1; // oldest year is last so use count - 1 as index of final entry

            // Same descending list as YearsEarly; its default index 0 picks the newest year, so
            // with the early default on the oldest entry the default span covers every listed
            // year.
            YearsLate = new ObservableCollection<string>();
            for (int yr = year; yr >= 1939; yr--)
            {
                if (yr != 2020)
                {
                    YearsLate.Add(yr.ToString());
                }
            }
            SelectedYearLateIdx = 0;

            // Index 0 is Any and index n, for n from 1 to 16, holds seed n, giving 17 entries.
            TeamSeeds = new ObservableCollection<string>() { QueryAnyValue };
            for (int seed = 1; seed < 17; seed++)
            {
                TeamSeeds.Add(seed.ToString());
            }
            SelectedTeamSeedIdx = 0;

            OppSeeds = new ObservableCollection<string>() { QueryAnyValue };
            for (int seed = 1; seed < 17; seed++)
            {
                OppSeeds.Add(seed.ToString());
            }
            SelectedOppSeedIdx = 0;

            // Index 0, exact, is the default; combined with Any as the seed, DoSearch then places
            // no seed bound.
            TeamSeedsRange = new ObservableCollection<string>() { SeedRangeExact, SeedRangeOrWorse, SeedRangeOrBetter };
            SelectedTeamSeedRangeIdx = 0;

            OppSeedsRange = new ObservableCollection<string>() { SeedRangeExact, SeedRangeOrWorse, SeedRangeOrBetter };
            SelectedOppSeedRangeIdx = 0;

            // Round names come from the 2021 bracket for every search; DoSearch turns a round
            // index i into round number i + 1.
            string[] rounds = BracketInfo.GetRoundNames(2021);
            RoundsEarly = new ObservableCollection<string>();
            foreach (string roundName in rounds)
            {
                RoundsEarly.Add(roundName);
            }
            SelectedRoundEarlyIdx = RoundsEarly.Count - 1; // rounds start at 1 and go up to highest so use count since already 0-based

            // Same names as RoundsEarly; with N names, the defaults of the two lists give DoSearch
            // RoundEarly N and RoundLate 1.
            RoundsLate = new ObservableCollection<string>();
            foreach (string roundName in rounds)
            {
                RoundsLate.Add(roundName);
            }
            SelectedRoundLateIdx = 0;

            // Any, Win and Loss select which differential branch DoSearch takes.
            GameResults = new ObservableCollection<string>() { QueryAnyValue, GameResultWin, GameResultLoss };
            SelectedGameResultIdx = 0;

            PointDiffRange = new ObservableCollection<string>() { PointDiffExact, PointDiffOrMore, PointDiffOrFewer };
            SelectedPointDiffRangeIdx = 0;

            // Filled by ExecuteLoadSearchCommand and empty until it has run.
            Teams = new ObservableCollection<string>();
            Opponents = new ObservableCollection<string>();
            TeamConfs = new ObservableCollection<string>();
            OppConfs = new ObservableCollection<string>();
            Locations = new ObservableCollection<string>();

            // Command runs the async load from the UI; errors are handled inside
            // ExecuteLoadSearchCommand itself.
            LoadSearchCommand = new Command(async () => await ExecuteLoadSearchCommand());
        }

        async Task ExecuteLoadSearchCommand()
        {
            // A second run while one is in progress returns at once, so two loads never append to
            // the same lists at the same time.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Clearing first lets the command run again without duplicating entries.
                TeamsAll.Clear();
                Teams.Clear();
                Opponents.Clear();
                TeamConfs.Clear();
                OppConfs.Clear();
                Locations.Clear();

                // retrieve teams saved in repository and add teams to lists
                TeamsAll = await Repository.GetTeams();
                // Any goes first so that index 0 always means no restriction, matching the index 0
                // selected below.
                Teams.Add(QueryAnyValue);
                Opponents.Add(QueryAnyValue);
                foreach (Team item in TeamsAll)
                {
                    Teams.Add(item.Name);
                    Opponents.Add(item.Name);
                }
                // Selecting index 0 picks Any in both lists right after they are filled.
                SelectedTeamIdx = 0;
                SelectedOpponentIdx = 0;

                // retrieve conferences saved in repository and add conferences to lists
                ConfsAll = await Repository.GetConferences(true);
                // Results of the true call come first, then those of the false call, so conference
                // names follow Any in that order.
                ConfsAll.AddRange(await Repository.GetConferences(false));
                TeamConfs.Add(QueryAnyValue);
                OppConfs.Add(QueryAnyValue);
                foreach (Conference conf in ConfsAll)
                {
                    TeamConfs.Add(conf.Name);
                    OppConfs.Add(conf.Name);
                }
                SelectedTeamConfIdx = 0;
                SelectedOppConfIdx = 0;

                // retrieve geolocations saved in repository and add to list
                List<Geolocation> locations = await Repository.GetGeolocations(true);
                // Only names are kept; DoSearch sends the chosen name, not a Geolocation.
                Locations.Add(QueryAnyValue);
                foreach (Geolocation location in locations)
                {
                    Locations.Add(location.Name);
                }
                SelectedLocationIdx = 0;

            }
            catch (Exception)
            {
                // do nothing
            }
            finally
            {
                // An exception from any repository call skips the remaining steps and is dropped,
                // leaving the lists with whatever was added before it; IsBusy is still cleared
                // here so the command can run again.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Fills the passed GameSearch from the current selections and returns the repository's
        /// results. It reads indices directly, so the year, round, seed, result and mode indices
        /// must be valid, and the load command must have filled TeamConfs, OppConfs and Locations,
        /// or the indexing throws.
        /// </summary>
        public async Task<GameSearchResults> DoSearch(GameSearch gameSearch)
        {
            // set some values from our index values
            gameSearch.YearEarly = int.Parse(YearsEarly[selectedYearEarlyIdx]);
            gameSearch.YearLate = int.Parse(YearsLate[selectedYearLateIdx]);
            // Round number is the list position plus one, so index 0 is round 1.
            gameSearch.RoundEarly = selectedRoundEarlyIdx + 1;
            gameSearch.RoundLate = selectedRoundLateIdx + 1;

            // An empty filter shows "Any" and a filter with no match shows only the no-team entry;
            // both, like no selection yet, mean no team restriction.
            if (SelectedTeamIdx < 0 || Teams[SelectedTeamIdx].Equals(QueryAnyValue) || Teams[SelectedTeamIdx].Equals(NoTeamFound))
            {
                gameSearch.TeamName = gameSearch.anyQuery;
            }
            else
            {
                gameSearch.TeamName = Teams[SelectedTeamIdx];
            }

            // Same mapping as for the team: no selection, Any or NoTeamFound all become anyQuery.
            if (SelectedOpponentIdx < 0 || Opponents[SelectedOpponentIdx].Equals(QueryAnyValue) || Opponents[SelectedOpponentIdx].Equals(NoTeamFound))
            {
                gameSearch.OpponentName = gameSearch.anyQuery;
            }
            else
            {
                gameSearch.OpponentName = Opponents[SelectedOpponentIdx];
            }

            // The conference and location pickers have no filter, so only Any needs mapping to
            // anyQuery.
            if (TeamConfs[SelectedTeamConfIdx].Equals(QueryAnyValue))
            {
                gameSearch.ConfName = gameSearch.anyQuery;
            }
            else
            {
                gameSearch.ConfName = TeamConfs[SelectedTeamConfIdx];
            }

            if (OppConfs[SelectedOppConfIdx].Equals(QueryAnyValue))
            {
                gameSearch.OppConfName = gameSearch.anyQuery;
            }
            else
            {
                gameSearch.OppConfName = OppConfs[SelectedOppConfIdx];
            }

            if (Locations[SelectedLocationIdx].Equals(QueryAnyValue))
            {
                gameSearch.Location = gameSearch.anyQuery;
            }
            else
            {
                gameSearch.Location = Locations[SelectedLocationIdx];
            }

            // Seeds become a range from TeamSeedBetter up to TeamSeedWorst, and the pair 16 and 0
            // marks no seed filter, which the priority step below tests. For seed 5, exact gives 5
            // to 5, or worse gives 5 to 16, and or better gives 1 to 5.
            if (TeamSeedsRange[selectedTeamSeedRangeIdx].Equals(SeedRangeExact))
            {
                // seeding is exact so worse and better would be same
                if (TeamSeeds[selectedTeamSeedIdx].Equals(QueryAnyValue))
                {
                    // any seed, so nothing to search on
                    gameSearch.TeamSeedWorst = 16;
                    gameSearch.TeamSeedBetter = 0;
                } else {
                    gameSearch.TeamSeedWorst = int.Parse(TeamSeeds[selectedTeamSeedIdx]);
                    gameSearch.TeamSeedBetter = gameSearch.TeamSeedWorst;
                }
            } else if (TeamSeedsRange[selectedTeamSeedRangeIdx].Equals(SeedRangeOrWorse)) {
                // seeding of selected value, or worse
                if (TeamSeeds[selectedTeamSeedIdx].ToString().Equals(QueryAnyValue))
                {
                    // any seed, so nothing to search on
                    gameSearch.TeamSeedWorst = 16;
                    gameSearch.TeamSeedBetter = 0;
                } else {
                    gameSearch.TeamSeedWorst = 16;
                    gameSearch.TeamSeedBetter = int.Parse(TeamSeeds[selectedTeamSeedIdx]);
                }
            }
            else if (TeamSeedsRange[selectedTeamSeedRangeIdx].Equals(SeedRangeOrBetter))
            {
                // seeding of selected value, or better
                if (TeamSeeds[selectedTeamSeedIdx].ToString().Equals(QueryAnyValue))
                {
                    // any seed, so nothing to search on
                    gameSearch.TeamSeedWorst = 16;
                    gameSearch.TeamSeedBetter = 0;
                }
                else
                {
                    gameSearch.TeamSeedWorst = int.Parse(TeamSeeds[selectedTeamSeedIdx]);
                    gameSearch.TeamSeedBetter = 1;
                }
            }

            // Opponent seeds follow the same rules as the team's; for example opponent or better
            // with seed 3 gives OppSeedBetter 1 and OppSeedWorst 3.
            if (OppSeedsRange[selectedOppSeedRangeIdx].Equals(SeedRangeExact))
            {
                // seeding is exact so worse and better would be same
                if (OppSeeds[selectedOppSeedIdx].Equals(QueryAnyValue))
                {
                    // any seed, so nothing to search on
                    gameSearch.OppSeedWorst = 16;
                    gameSearch.OppSeedBetter = 0;
                }
                else
                {
                    gameSearch.OppSeedWorst = int.Parse(OppSeeds[selectedOppSeedIdx]);
                    gameSearch.OppSeedBetter = gameSearch.OppSeedWorst;
                }
            }
            else if (OppSeedsRange[selectedOppSeedRangeIdx].Equals(SeedRangeOrWorse))
            {
                // seeding of selected value, or worse
                if (OppSeeds[selectedOppSeedIdx].ToString().Equals(QueryAnyValue))
                {
                    // any seed, so nothing to search on
                    gameSearch.OppSeedWorst = 16;
                    gameSearch.OppSeedBetter = 0;
                }
                else
                {
                    gameSearch.OppSeedWorst = 16;
                    gameSearch.OppSeedBetter = int.Parse(OppSeeds[selectedOppSeedIdx]);
                }
            }
            else if (OppSeedsRange[selectedOppSeedRangeIdx].Equals(SeedRangeOrBetter))
            {
                // seeding of selected value, or better
                if (OppSeeds[selectedOppSeedIdx].ToString().Equals(QueryAnyValue))
                {
                    // any seed, so nothing to search on
                    gameSearch.OppSeedWorst = 16;
                    gameSearch.OppSeedBetter = 0;
                }
                else
                {
                    gameSearch.OppSeedWorst = int.Parse(OppSeeds[selectedOppSeedIdx]);
                    gameSearch.OppSeedBetter = 1;
                }
            }

            // winner perspective in terms of point differential
            int pointDiffValue;
            // A parse failure, including an empty box, falls back to 0, and a negative entry
            // counts by its size; for example -7 gives 7.
            try
            {
                pointDiffValue = Math.Abs(int.Parse(pointDiff));
            } catch (Exception)
            {
                pointDiffValue = 0;
            }

            // Defaults are an empty description and both ranges spanning pointDiffLow to
            // pointDiffHigh; they stay whenever no branch below narrows them.
            gameSearch.GameResult = String.Empty;
            gameSearch.PointDiffLow1 = gameSearch.pointDiffLow;
            gameSearch.PointDiffHigh1 = gameSearch.pointDiffHigh;
            gameSearch.PointDiffLow2 = gameSearch.pointDiffLow;
            gameSearch.PointDiffHigh2 = gameSearch.pointDiffHigh;
            // For Any, range 1 holds the differential seen from one side and range 2 its negative.
            // With 7, exact gives 7..7 and -7..-7, or fewer gives -7..7 in both, and or more gives
            // 7..pointDiffHigh and pointDiffLow..-7. A value of 0 keeps the defaults and leaves
            // DifferentialPriority as the caller set it.
            if (GameResults[selectedGameResultIdx].Equals(QueryAnyValue))
            {
                if (pointDiffValue != 0)
                {
                    // anything but zero, so we have a value to search on
                    if (PointDiffRange[selectedPointDiffRangeIdx].Equals(PointDiffExact))
                    {
                        // diff is exact, so pos and neg are same
                        gameSearch.GameResult = String.Format("decided by exactly {0} points", pointDiffValue);
                        gameSearch.PointDiffLow1 = pointDiffValue;
                        gameSearch.PointDiffHigh1 = pointDiffValue;
                        gameSearch.PointDiffLow2 = pointDiffValue * -1;
                        gameSearch.PointDiffHigh2 = pointDiffValue * -1;
                    }
                    else if (PointDiffRange[selectedPointDiffRangeIdx].Equals(PointDiffOrFewer))
                    {
                        // diff of selected value, or fewer
                        gameSearch.GameResult = String.Format("decided by fewer than {0} points", pointDiffValue);
                        gameSearch.PointDiffLow1 = pointDiffValue * -1;
                        gameSearch.PointDiffHigh1 = pointDiffValue;
                        gameSearch.PointDiffLow2 = pointDiffValue * -1;
                        gameSearch.PointDiffHigh2 = pointDiffValue;
                    }
                    else if (PointDiffRange[selectedPointDiffRangeIdx].Equals(PointDiffOrMore))
                    {
                        // diff of selected value, or more
                        gameSearch.GameResult = String.Format("decided by more than {0} points", pointDiffValue);
                        gameSearch.PointDiffLow1 = pointDiffValue;
                        gameSearch.PointDiffHigh1 = gameSearch.pointDiffHigh;
                        gameSearch.PointDiffLow2 = gameSearch.pointDiffLow;
                        gameSearch.PointDiffHigh2 = pointDiffValue * -1;
                    }
                }
            }
            else if (GameResults[selectedGameResultIdx].Equals(GameResultWin))
            {
                // search wins
                gameSearch.DifferentialPriority = GameSearch.PointDifferentialPriority.PriorityByWinner;
                // Win ranges stay positive and identical in both slots: 0 gives 1..pointDiffHigh,
                // and with 7, exact gives 7..7, or fewer 1..7, and or more 7..pointDiffHigh.
                if (pointDiffValue == 0) 
                {
                    // track wins only
                    gameSearch.GameResult = "wins only";
                    gameSearch.PointDiffLow1 = 1;
                    gameSearch.PointDiffHigh1 = gameSearch.pointDiffHigh;
                    gameSearch.PointDiffLow2 = 1;
                    gameSearch.PointDiffHigh2 = gameSearch.pointDiffHigh;
                }
                else if (PointDiffRange[selectedPointDiffRangeIdx].Equals(PointDiffExact))
                {
                    // diff is exact, so pos and neg would be same
                    gameSearch.GameResult = String.Format("wins by exactly {0} points", pointDiffValue);
                    gameSearch.PointDiffLow1 = pointDiffValue;
                    gameSearch.PointDiffHigh1 = pointDiffValue;
                    gameSearch.PointDiffLow2 = pointDiffValue;
                    gameSearch.PointDiffHigh2 = pointDiffValue;
                }
                else if (PointDiffRange[selectedPointDiffRangeIdx].Equals(PointDiffOrFewer))
                {
                    // diff of selected value, or fewer
                    gameSearch.GameResult = String.Format("wins by fewer than {0} points", pointDiffValue);
                    gameSearch.PointDiffLow1 = 1;
                    gameSearch.PointDiffHigh1 = pointDiffValue;
                    gameSearch.PointDiffLow2 = 1;
                    gameSearch.PointDiffHigh2 = pointDiffValue;
                }
                else if (PointDiffRange[selectedPointDiffRangeIdx].Equals(PointDiffOrMore))
                {
                    // diff of selected value, or more
                    gameSearch.GameResult = String.Format("wins by more than {0} points", pointDiffValue);
                    gameSearch.PointDiffLow1 = pointDiffValue;
                    gameSearch.PointDiffHigh1 = gameSearch.pointDiffHigh;
                    gameSearch.PointDiffLow2 = pointDiffValue;
                    gameSearch.PointDiffHigh2 = gameSearch.pointDiffHigh;
                }
            }
            else if (GameResults[selectedGameResultIdx].Equals(GameResultLoss))
            {
                // search losses
                gameSearch.DifferentialPriority = GameSearch.PointDifferentialPriority.PriorityByLoser;
                // Loss ranges mirror the win ranges below zero: 0 gives pointDiffLow..-1, and with
                // 7, exact gives -7..-7, or fewer -7..-1, and or more pointDiffLow..-7.
                if (pointDiffValue == 0)
                {
                    // track losses only
                    gameSearch.GameResult = "losses only";
                    gameSearch.PointDiffLow1 = gameSearch.pointDiffLow;
                    gameSearch.PointDiffHigh1 = -1;
                    gameSearch.PointDiffLow2 = gameSearch.pointDiffLow;
                    gameSearch.PointDiffHigh2 = -1;
                }
                else if (PointDiffRange[selectedPointDiffRangeIdx].Equals(PointDiffExact))
                {
                    // diff is exact, so pos and neg are same
                    gameSearch.GameResult = String.Format("losses by exactly {0} points", pointDiffValue);
                    gameSearch.PointDiffLow1 = pointDiffValue * -1;
                    gameSearch.PointDiffHigh1 = pointDiffValue * -1;
                    gameSearch.PointDiffLow2 = pointDiffValue * -1;
                    gameSearch.PointDiffHigh2 = pointDiffValue * -1;
                }
                else if (PointDiffRange[selectedPointDiffRangeIdx].Equals(PointDiffOrFewer))
                {
                    // diff of selected value, or fewer
                    gameSearch.GameResult = String.Format("losses by less than {0} points", pointDiffValue);
                    gameSearch.PointDiffLow1 = pointDiffValue * -1;
                    gameSearch.PointDiffHigh1 = -1;
                    gameSearch.PointDiffLow2 = pointDiffValue * -1;
                    gameSearch.PointDiffHigh2 = -1;
                }
                else if (PointDiffRange[selectedPointDiffRangeIdx].Equals(PointDiffOrMore))
                {
                    // diff of selected value, or more
                    gameSearch.GameResult = String.Format("losses by more than {0} points", pointDiffValue);
                    gameSearch.PointDiffLow1 = gameSearch.pointDiffLow;
                    gameSearch.PointDiffHigh1 = pointDiffValue * -1;
                    gameSearch.PointDiffLow2 = gameSearch.pointDiffLow;
                    gameSearch.PointDiffHigh2 = pointDiffValue * -1;
                }
            }

            // if seeding input is used, prioritize that way
            if (gameSearch.TeamSeedWorst < 16 || gameSearch.TeamSeedBetter > 0)
            {
                // Each later check may replace the priority. Team seed, team conference and team
                // name set it unconditionally, while each opponent check applies only while the
                // current value compares below, or for the last two at or below, a given enum
                // member, so the outcome follows the enum's declared order. Seed bounds count as
                // used whenever they differ from 16 and 0.
                gameSearch.DifferentialPriority = GameSearch.PointDifferentialPriority.PriorityBySeed;
            }

            // if opp seeding input is used, prioritize that way
            if (gameSearch.DifferentialPriority < GameSearch.PointDifferentialPriority.PriorityByOppSeed)
            {
                // Runs only while the priority compares below PriorityByOppSeed, so an opponent
                // seed never replaces a priority ordered at or above that member.
                if (gameSearch.OppSeedWorst < 16 || gameSearch.OppSeedBetter > 0)
                {
                    gameSearch.DifferentialPriority = GameSearch.PointDifferentialPriority.PriorityByOppSeed;
                }
            }

            // if team conference input is used, prioritize that way
            if (!gameSearch.ConfName.Equals(gameSearch.anyQuery))
            {
                gameSearch.DifferentialPriority = GameSearch.PointDifferentialPriority.PriorityByConference;
            }

            // if opp conference input is used, prioritize that way
            if (gameSearch.DifferentialPriority <= GameSearch.PointDifferentialPriority.PriorityByOppSeed)
            {
                // The bound is PriorityByOppSeed, so whether a team conference priority set just
                // above survives depends on the enum's declared order.
                if (!gameSearch.OppConfName.Equals(gameSearch.anyQuery))
                {
                    gameSearch.DifferentialPriority = GameSearch.PointDifferentialPriority.PriorityByOppConference;
                }
            }

            // if option team input is used, prioritize that way
            if (!gameSearch.TeamName.Equals(gameSearch.anyQuery))
            {
                // The team name is the last team criterion checked, so a named team overrides any
                // seed or conference priority set before it.
                gameSearch.DifferentialPriority = GameSearch.PointDifferentialPriority.PriorityByTeam;
            }

            // if opp team input is used, prioritize that way
            if (gameSearch.DifferentialPriority <= GameSearch.PointDifferentialPriority.PriorityByOppConference)
            {
                // Compares with PriorityByOppConference, so an opponent team replaces any priority
                // the enum orders at or below that member.
                if (!gameSearch.OpponentName.Equals(gameSearch.anyQuery))
                {
                    gameSearch.DifferentialPriority = GameSearch.PointDifferentialPriority.PriorityByOppTeam;
                }
            }

            // pull results
            return await Repository.SearchGames(gameSearch);
        }

        /// <summary>
        /// Restores the constructor's defaults. Assigning the search texts runs FilterTeams, which
        /// refills Teams and Opponents with Any plus every name from TeamsAll and selects Any, even
        /// when the texts were already empty.
        /// </summary>
        public void DoReset()
        {
            SearchTextTeams = String.Empty;
            SearchTextOpps = String.Empty;
            SelectedTeamConfIdx = 0;
            SelectedOppConfIdx = 0;
            SelectedLocationIdx = 0;
            SelectedYearEarlyIdx = YearsEarly.Count - 1; // oldest year is last so use count - 1 as index of final entry
            SelectedYearLateIdx = 0;
            SelectedTeamSeedIdx = 0;
            SelectedOppSeedIdx = 0;
            SelectedTeamSeedRangeIdx = 0;
            SelectedOppSeedRangeIdx = 0;
            SelectedRoundEarlyIdx = RoundsEarly.Count - 1; // rounds start at 1 and go up to highest so use count since already 0-based
            SelectedRoundLateIdx = 0;
            SelectedGameResultIdx = 0;
            SelectedPointDiffRangeIdx = 0;
            // Setting PointDiff to empty also forces the mode index back to 0 through its setter.
            PointDiff = String.Empty;
        }

        /// <summary>
        /// Rebuilds teamList in place from TeamsAll. Blank text restores Any plus every name. Other
        /// text keeps, without Any, the names of teams whose Name, NameShort, Nickname or NameAlt
        /// contains it ignoring case, or only NoTeamFound if none match, so the list is never empty
        /// afterwards.
        /// </summary>
        void FilterTeams(string filterText, ObservableCollection<string> teamList)
        {
            if (String.IsNullOrWhiteSpace(filterText))
            {
                teamList.Clear();

                teamList.Add(QueryAnyValue);
                foreach (Team item in TeamsAll)
                {
                    teamList.Add(item.Name);
                }
                // Compares references, so only Teams gets its selection reset here; both
                // search-text setters select index 0 after filtering anyway.
                if (teamList == Teams && teamList.Count() > 0)
                {
                    SelectedTeamIdx = 0;
                }
            }
            else
            {
                teamList.Clear();

                // search from dropdown list and update it
                string searchTerm = filterText;
                // Both the term and each name are lowered, so typing TAR or tar finds the same
                // teams.
                searchTerm = searchTerm.ToLower();
                List<Team> teamsFiltered = TeamsAll.Where(x => x.Name.ToLower().Contains(searchTerm) ||
                x.NameShort.ToLower().Contains(searchTerm) ||
                x.Nickname.ToLower().Contains(searchTerm) ||
                x.NameAlt.ToLower().Contains(searchTerm)).ToList();
                if (teamsFiltered.Count > 0)
                {
                    foreach (Team item in teamsFiltered)
                    {
                        teamList.Add(item.Name);
                    }
                }
                else
                {
                    teamList.Add(NoTeamFound);
                }
            }
        }

    }
}
