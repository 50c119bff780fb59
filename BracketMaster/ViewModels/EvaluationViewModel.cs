/*
 * Loads tournament results for a chosen span of seasons, folds them into one aggregate per team or
 * per conference, and exposes them as a ranked, sortable and searchable EntityEvaluation
 * collection for either a Trends or a Performance page. ExecuteLoadTourneysCommand drives the
 * sequence: Initialize clears the previous aggregates, LoadTourneyResults caches teams and
 * conferences once and fetches the season rows, CalculateStats aggregates them with a recency
 * weight, and PrepareResultDisplay orders and ranks them into the unfiltered lists. Sorting and
 * SearchText later rebuild EntityEvaluation from those unfiltered lists without reloading.
 * PageMode, set through ToggleTeamsOrConfs, selects whether each step works on the team side or
 * the conference side, and ViewModelType fixes which score and columns apply.
 */
using BracketMaster.Models;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;

namespace BracketMaster.ViewModels
{
    public class EvaluationViewModel : BaseViewModel
    {
        /// <summary>
        /// Fixed at construction. Trends scores by BEST, optionally weighted by recency, and shows
        /// championship and Final Four counts. Performance scores by PTP and shows berths and
        /// average seed.
        /// </summary>
        public enum EvaluationViewModelType { Trends, Performance }
        /// <summary>
        /// Teams and Confs choose which aggregate list and which unfiltered list every step reads.
        /// </summary>
        public enum PageModes { Teams, Confs, Save }
        /// <summary>
        /// Each sortable column has a default value and a reversed twin. Best, Champions,
        /// FinalFours, Ptp and Berths default to descending and have an Asc twin. Entity and
        /// AvgSeed default to ascending and have a Desc twin. SortTrends and SortPerformance use
        /// CurrentSortOrder to flip between the two values of a pair.
        /// </summary>
        public enum SortOrder
        {
            Entity,
            Best,
            Champions,
            FinalFours,
            EntityDesc,
            BestAsc,
            ChampionsAsc,
            FinalFoursAsc,
            Ptp,
            Berths,
            AvgSeed,
            PtpAsc,
            BerthsAsc,
            AvgSeedDesc
        }
        /// <summary>
        /// Chosen in the constructor and never changed afterwards. It selects the title, the
        /// default sort order, the ranking key and which EntityEvaluation fields get filled.
        /// </summary>
        private readonly EvaluationViewModelType ViewModelType;
        /// <summary>
        /// These index into YearsStart and YearsEnd, which run from the latest year down, so a
        /// smaller index means a later season. The value -1 only holds before the constructor picks
        /// the defaults.
        /// </summary>
        private int selectedYearStartIdx = -1;
        private int selectedYearEndIdx = -1;
        /// <summary>
        /// True ranks Trends by the recency-weighted BEST_wRounded; false ranks by the plain BEST
        /// total.
        /// </summary>
        private bool timeDecline = true;
        private bool toggleTeamsOrConfs = true;
        private string searchText = string.Empty;
        /// <summary>
        /// Ranked results from the last PrepareResultDisplay, kept whole so that sorting and
        /// searching can rebuild EntityEvaluation without recomputing anything.
        /// </summary>
        private readonly List<EntityEvaluation> TeamEvalUnfiltered = new List<EntityEvaluation>();
        private readonly List<EntityEvaluation> ConfEvalUnfiltered = new List<EntityEvaluation>();

        /// <summary>
        /// Filled once by LoadTourneyResults and reused on later loads. PrepareResultDisplay looks
        /// each aggregate up here by Id, so an Id missing from these maps throws
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<int, Team> Teams = new Dictionary<int, Team>();
        private readonly Dictionary<int, Conference> Conferences = new Dictionary<int, Conference>();

        /// <summary>
        /// Raw rows for the selected seasons; each row counts as one berth in the aggregation. The
        /// list is replaced on every load, which is why it is not readonly.
        /// </summary>
        private List<TourneyResult> TourneyResults = new List<TourneyResult>();
        /// <summary>
        /// One aggregate TourneyResult per team or conference. CalculateStats only appends to these
        /// lists, so Initialize must clear them first or a second set of aggregates would be added.
        /// </summary>
        private readonly List<TourneyResult> TeamResults = new List<TourneyResult>();
        private readonly List<TourneyResult> ConfResults = new List<TourneyResult>();
        private const string TitleTrends = "Trends";
        private const string TitlePerformance = "Performance";
        /// <summary>
        /// Seasons up to and including this year count as berths but do not count toward AvgSeed.
        /// </summary>
        private const int LastUnseededSeason = 1978;

        /// <summary>
        /// Read by CalculateStats, PrepareResultDisplay, both sort methods and FilterEntities.
        /// ToggleTeamsOrConfs keeps it in step with the toggle. It defaults to Teams, the enum's
        /// first value.
        /// </summary>
        public PageModes PageMode;
        public ObservableCollection<int> YearsStart { get; set; }
        /// <summary>
        /// Keeps the start index no greater than the end index: moving the start past the end drags
        /// the end along, so the range never inverts. The nested set does not bounce back, because
        /// the end setter then sees an equal value rather than a smaller one.
        /// </summary>
        public int SelectedYearStartIdx
        {
            get
            {
                return selectedYearStartIdx;
            }
            set
            {
                if (value != selectedYearStartIdx)
                {
                    SetProperty(ref selectedYearStartIdx, value);
                    if (value > SelectedYearEndIdx)
                    {
                        SelectedYearEndIdx = value;
                    }
                }
            }
        }
        public ObservableCollection<int> YearsEnd { get; set; }
        /// <summary>
        /// Mirror of SelectedYearStartIdx: a smaller end index pulls the start down with it.
        /// Example: with start 3, setting end to 1 makes start 1, leaving a range of one listed
        /// year.
        /// </summary>
        public int SelectedYearEndIdx
        {
            get
            {
                return selectedYearEndIdx;
            }
            set
            {
                if (value != selectedYearEndIdx)
                {
                    SetProperty(ref selectedYearEndIdx, value);
                    if (value < SelectedYearStartIdx)
                    {
                        SelectedYearStartIdx = value;
                    }
                }
            }
        }
        /// <summary>
        /// Only stores the flag; the ranking reflects it the next time PrepareResultDisplay runs.
        /// </summary>
        public bool TimeDecline
        {
            get { return timeDecline; }
            set
            {
                if (value != timeDecline)
                {
                    SetProperty(ref timeDecline, value);
                }
            }
        }

        public bool ToggleTeamsOrConfs
        {
            get
            {
                return toggleTeamsOrConfs;
            }

            // Sets PageMode first, so it is already updated when SetProperty runs. Unlike the
            // other setters, this one runs even when the value is unchanged.
            set
            {
                if (value)
                {
                    PageMode = PageModes.Teams;
                }
                else
                {
                    PageMode = PageModes.Confs;
                }
                SetProperty(ref toggleTeamsOrConfs, value);
            }
        }

        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {


                // FilterEntities receives the new value directly, because searchText is only
                // updated on the next line.
                FilterEntities(value);
                SetProperty(ref searchText, value);
            }
        }
        /// <summary>
        /// The collection the page shows. It is always rebuilt from TeamEvalUnfiltered or
        /// ConfEvalUnfiltered, apart from the single placeholder FilterEntities adds when nothing
        /// matches.
        /// </summary>
        public ObservableCollection<EntityEvaluation> EntityEvaluation { get; set; }
        /// <summary>
        /// The last column and direction applied. The sort methods use it to decide whether a
        /// repeated request flips direction. Initialize and FilterEntities reset it to the default
        /// for the view type.
        /// </summary>
        public EvaluationViewModel.SortOrder CurrentSortOrder { get; set; }

        public EvaluationViewModel(EvaluationViewModelType viewModelType)
        {
            ViewModelType = viewModelType;
            if (ViewModelType == EvaluationViewModelType.Trends)
            {
                Title = TitleTrends;
            }
            else
            {
                Title = TitlePerformance;
            }


            // Uses the current year only when it is marked official and is still at round 1;
            // otherwise it uses the year before. Example: CurrentYear 2024 that is not yet
            // official gives 2023 as the first selectable year.
            var currentYear = BracketInfo.CurrentYearOfficial && BracketInfo.CurrentRound == 1 ? BracketInfo.CurrentYear : BracketInfo.CurrentYear - 1;
            YearsStart = new ObservableCollection<int>();
            // Lists years from currentYear down to 1939, newest first, which is why a lower index
            // is a later season.
            for(var i = currentYear; i > 1938; i--)
            {
                if (i != 2020)  // remove 2020 from selectable years
                {
                    YearsStart.Add(i);
                }
            }
            // Built separately with the same contents, so the two pickers hold distinct
            // collections.
            YearsEnd = new ObservableCollection<int>();
            for (var i = currentYear; i > 1938; i--)
            {
                if (i != 2020)  // remove 2020 from selectable years
                {
                    YearsEnd.Add(i);
                }
            }
            // Setting the start to 0 first also pulls the end from -1 to 0 through the setter.
            // Setting the end to 4 then selects the five newest listed years. With currentYear
            // 2022 those are 2022, 2021, 2019, 2018 and 2017, because 2020 is skipped.
            SelectedYearStartIdx = 0;
            SelectedYearEndIdx = 4;

            EntityEvaluation = new ObservableCollection<EntityEvaluation>();
        }

        /// <summary>
        /// Resets per-load state. EntityEvaluation is cleared before SearchText is reset, so the
        /// FilterEntities call in that setter finds an empty collection and returns at once instead
        /// of refilling from the previous lists.
        /// </summary>
        public void Initialize()
        {
            TeamResults.Clear();
            ConfResults.Clear();
            EntityEvaluation.Clear();
            SearchText = string.Empty;
            // Default sort matches the ordering PrepareResultDisplay applies for each view type.
            if (ViewModelType == EvaluationViewModelType.Trends)
            {
                CurrentSortOrder = SortOrder.Best;
            }
            else
            {
                CurrentSortOrder = SortOrder.Ptp;
            }
        }

        /// <summary>
        /// Runs the full pipeline in order: Initialize, LoadTourneyResults, CalculateStats,
        /// PrepareResultDisplay. The IsBusy check makes a second call return immediately while one
        /// is running. Any exception ends the pipeline at the step that threw and is discarded;
        /// IsBusy is still reset afterwards.
        /// </summary>
        public async Task ExecuteLoadTourneysCommand()
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                Initialize();
                await LoadTourneyResults();
                CalculateStats();
                PrepareResultDisplay();
            }
            catch(Exception)
            {
            }
            IsBusy = false;
        }

        /// <summary>
        /// Caches teams and conferences only while Teams is empty, then fetches the result rows
        /// between the two selected years. Exceptions are written to Debug output and not rethrown,
        /// so the caller continues with whatever TourneyResults holds.
        /// </summary>
        private async Task LoadTourneyResults()
        {
            try
            {
                if (Teams.Count <= 0)
                {
                    var teams = await Repository.GetTeams();
                    foreach (var team in teams)
                    {
                        Teams.Add(team.Id, team);
                    }
                    // Conferences merges the results of GetConferences(true) and
                    // GetConferences(false) into one map. Dictionary.Add throws ArgumentException
                    // if an Id repeats.
                    var confs = await Repository.GetConferences(true);
                    foreach (var conf in confs)
                    {
                        Conferences.Add(conf.Id, conf);
                    }
                    var indys = await Repository.GetConferences(false);
                    foreach (var conf in indys)
                    {
                        Conferences.Add(conf.Id, conf);
                    }
                }

                // Cleared first, so if the fetch below throws, the list is left empty rather than
                // holding the previous range.
                TourneyResults.Clear();
                // Because the lists are newest first, YearsStart[start] is the later season and
                // YearsEnd[end] the earlier one.
                TourneyResults = await Repository.GetTourneyResults(YearsStart[selectedYearStartIdx], YearsEnd[selectedYearEndIdx]);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
        }

        /// <summary>
        /// Needs Initialize to have cleared TeamResults or ConfResults first, because this method
        /// only appends aggregates.
        /// </summary>
        public void CalculateStats()
        {
            if (PageMode == PageModes.Teams)
            {
                CalculateStatsTeams();
            }
            else
            {
                CalculateStatsConfs();
            }
        }

        /// <summary>
        /// Folds consecutive rows with the same TeamId into one TourneyResult, so all rows for a
        /// team must arrive together in TourneyResults. Unlike the conference pass, this pass does
        /// not sort them. An Id of 0 marks that no group has started, so the rounding step is
        /// skipped before the first group. BEST_wRounded is finalised whenever the Id changes and
        /// once more after the loop.
        /// </summary>
        private void CalculateStatsTeams()
        {
            var startYear = YearsStart[selectedYearStartIdx];
            var currentId = 0;
            TourneyResult currentResult = null;
            foreach (var result in TourneyResults)
            {
                if (currentId != result.TeamId)
                {
                    if (currentId != 0)
                    {
                        currentResult.BEST_wRounded = (int)Math.Round(currentResult.BEST_Weighted, MidpointRounding.AwayFromZero);
                    }
                    currentId = result.TeamId;
                    currentResult = new TourneyResult
                    {
                        TeamId = result.TeamId
                    };
                    TeamResults.Add(currentResult);
                }
                // yearsAgo is 1 for the latest selected season. Example: start year 2023 and a row
                // from 2019 give 5. The step below then lowers it to 4, because 2020 lies in
                // between and is not counted.
                int yearsAgo = startYear - result.Year + 1;
                if (startYear >= 2020 && result.Year <= 2020)   // remove 2020 from calculations
                {
                    yearsAgo -= 1;
                }
                // The weight is 1 for yearsAgo 1 to 5, follows a cubic decline from 6 to 80, and
                // is a flat 0.35 beyond that. Worked values: 6 gives about 0.980, 10 about 0.940,
                // and 80 about 0.350, so the curve meets the flat floor.
                double yearsAgoWeight = 0;
                if (yearsAgo < 6)
                {
                    yearsAgoWeight = 1;
                }
                else if (yearsAgo > 80)
                {
                    yearsAgoWeight = 0.35;
                }
                else
                {
                    yearsAgoWeight = (0.0000012 * Math.Pow(yearsAgo, 3) - 0.0000938 * yearsAgo * yearsAgo - 0.00875 * yearsAgo + 1.036);
                }
                // BEST keeps the raw sum for the unweighted ranking. BEST_Weighted carries the
                // fractional values and is rounded only when the group closes.
                currentResult.BEST += result.BEST;
                currentResult.BEST_Weighted += result.BEST * yearsAgoWeight;
                if (result.ApexRoundWin == 1)
                {
                    currentResult.Championships += 1;
                }
                // An ApexRound below 3 counts as a Final Four.
                if (result.ApexRound < 3)
                {
                    currentResult.FinalFours += 1;
                }
                currentResult.PTP += result.PTP;
                // SeedNum is summed for every row. AvgSeed divides that running total by
                // BerthsSeeded and is refreshed at each seeded row, so the group's last seeded row
                // sets the final value. Example: seeds 2 and 4 in two seeded years give 6 / 2 =
                // 3.0.
                currentResult.SeedNum += result.SeedNum;
                currentResult.Berths += 1;
                if (result.Year > LastUnseededSeason)    //  1978 was last unseeded season
                {
                    currentResult.BerthsSeeded += 1;
                    currentResult.AvgSeed = (double)currentResult.SeedNum / (double)currentResult.BerthsSeeded;
                }

            }
            // Closes the last group. With no rows, currentResult is still null here and this line
            // throws.
            currentResult.BEST_wRounded = (int)Math.Round(currentResult.BEST_Weighted, MidpointRounding.AwayFromZero);
        }

        private void CalculateStatsConfs()
        {
            var startYear = YearsStart[selectedYearStartIdx];
            var currentId = 0;
            TourneyResult currentResult = null;
            // Same aggregation as CalculateStatsTeams, keyed on ConfId. Here the rows are ordered
            // by ConfId first, so grouping does not depend on the order the rows were fetched in.
            foreach (var result in TourneyResults.OrderBy(x => x.ConfId))
            {
                if (currentId != result.ConfId)
                {
                    if (currentId != 0)
                    {
                        currentResult.BEST_wRounded = (int)Math.Round(currentResult.BEST_Weighted, MidpointRounding.AwayFromZero);
                    }
                    currentId = result.ConfId;
                    currentResult = new TourneyResult
                    {
                        ConfId = result.ConfId
                    };
                    ConfResults.Add(currentResult);
                }
                int yearsAgo = startYear - result.Year + 1;
                if (startYear >= 2020 && result.Year <= 2020)   // remove 2020 from calculations
                {
                    yearsAgo -= 1;
                }
                double yearsAgoWeight = 0;
                if (yearsAgo < 6)
                {
                    yearsAgoWeight = 1;
                }
                else if (yearsAgo > 80)
                {
                    yearsAgoWeight = 0.35;
                }
                else
                {
                    yearsAgoWeight = (0.0000012 * Math.Pow(yearsAgo, 3) - 0.0000938 * yearsAgo * yearsAgo - 0.00875 * yearsAgo + 1.036);
                }
                currentResult.BEST += result.BEST;
                currentResult.BEST_Weighted += result.BEST * yearsAgoWeight;
                if (result.ApexRoundWin == 1)
                {
                    currentResult.Championships += 1;
                }
                if (result.ApexRound < 3)
                {
                    currentResult.FinalFours += 1;
                }
                currentResult.PTP += result.PTP;
                currentResult.SeedNum += result.SeedNum;
                currentResult.Berths += 1;
                if (result.Year > LastUnseededSeason)    //  1978 was last unseeded season
                {
                    currentResult.BerthsSeeded += 1;
                    currentResult.AvgSeed = (double)currentResult.SeedNum / (double)currentResult.BerthsSeeded;
                }

            }
            currentResult.BEST_wRounded = (int)Math.Round(currentResult.BEST_Weighted, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Must follow CalculateStats under the same PageMode, since each branch reads only its own
        /// aggregate list.
        /// </summary>
        public void PrepareResultDisplay()
        {
            if (PageMode == PageModes.Teams)
            {
                PrepareResultDisplayTeams();
            }
            else
            {
                PrepareResultDisplayConfs();
            }
        }

        /// <summary>
        /// Orders the team aggregates, copies display fields from the cached Team, and assigns
        /// competition ranks. It stores the result in TeamEvalUnfiltered and then mirrors it into
        /// EntityEvaluation.
        /// </summary>
        private void PrepareResultDisplayTeams()
        {
            TeamEvalUnfiltered.Clear();
            EntityEvaluation.Clear();

            var rank = 1;  //track ranking and re-rank any ties
            // rank is the rank last given, currentRank is the position of the next row, and
            // lastValue is the previous Score. Example: scores 50, 40, 40 and 30 get ranks 1, 2, 2
            // and 4.
            var currentRank = 1;
            var lastValue = 0;

            IOrderedEnumerable<TourneyResult> displayResults;
            // Trends teams are ordered by a single key with no tiebreak. Performance puts higher
            // PTP first, then lower AvgSeed, then more berths.
            if (ViewModelType == EvaluationViewModelType.Trends)
            {
                if (TimeDecline)
                {
                    displayResults = TeamResults.OrderByDescending(x => x.BEST_wRounded);
                }
                else
                {
                    displayResults = TeamResults.OrderByDescending(x => x.BEST);
                }
            }
            else
            {
                displayResults = TeamResults.OrderByDescending(x => x.PTP).ThenBy(x => x.AvgSeed).ThenByDescending(x => x.Berths);
            }
            foreach (var result in displayResults)
            {
                // Throws KeyNotFoundException if the aggregate's TeamId is not in the cached
                // Teams.
                var team = Teams[result.TeamId];
                var res = new EntityEvaluation
                {
                    Rank = rank,
                    Name = team.Name,
                    IconFile = team.IconFile,
                    IconSource = team.IconSource,
                    Id = team.Id,
                    Nickname = team.Nickname,
                    NameShort = team.NameShort,
                    NameAlt = team.NameAlt,
                    Location = team.Location,
                };
                if (ViewModelType == EvaluationViewModelType.Trends)
                {
                    if (TimeDecline)
                    {
                        res.Score = result.BEST_wRounded;
                    }
                    else
                    {
                        res.Score = result.BEST;
                    }
                    res.Championships = result.Championships;
                    res.FinalFours = result.FinalFours;
                }
                else
                {
                    res.Score = result.PTP;
                    res.Berths = result.Berths;
                    // A team with only unseeded berths shows AvgSeed 0.
                    if (result.BerthsSeeded > 0)
                    {
                        res.AvgSeed = result.AvgSeed;
                    }
                    else
                    {
                        res.AvgSeed = 0;
                    }
                }
                // Ties are judged on Score alone, so rows that a tiebreaker separated in the
                // ordering still share a rank when their scores match. A first Score of 0 equals
                // the initial lastValue and keeps the starting rank 1.
                if (res.Score != lastValue)
                {
                    res.Rank = rank = currentRank;
                    currentRank += 1;
                    lastValue = res.Score;
                }
                else
                {
                    res.Rank = rank;
                    currentRank += 1;
                }
                TeamEvalUnfiltered.Add(res);
            }
            // EntityEvaluation receives the same objects as the unfiltered list, not copies.
            foreach (var res in TeamEvalUnfiltered)
            {
                EntityEvaluation.Add(res);
            }
        }

        /// <summary>
        /// Conference counterpart of PrepareResultDisplayTeams. It copies no Nickname or Location,
        /// and NameLong fills NameAlt.
        /// </summary>
        private void PrepareResultDisplayConfs()
        {
            ConfEvalUnfiltered.Clear();
            EntityEvaluation.Clear();
            var rank = 1;  //track ranking and re-rank any ties
            var currentRank = 1;
            var lastValue = 0;

            IOrderedEnumerable<TourneyResult> displayResults;
            if (ViewModelType == EvaluationViewModelType.Trends)
            {
                if (TimeDecline)
                {
                    // Trends conferences break score ties by more championships, then by more
                    // Final Fours.
                    displayResults = ConfResults.OrderByDescending(x => x.BEST_wRounded).ThenByDescending(x => x.Championships).ThenByDescending(x => x.FinalFours);
                }
                else
                {
                    displayResults = ConfResults.OrderByDescending(x => x.BEST).ThenByDescending(x => x.Championships).ThenByDescending(x => x.FinalFours);
                }
            }
            else
            {
                displayResults = ConfResults.OrderByDescending(x => x.PTP).ThenBy(x => x.AvgSeed).ThenByDescending(x => x.Berths);
            }
            foreach (var result in displayResults)
            {
                var conf = Conferences[result.ConfId];
                var res = new EntityEvaluation
                {
                    Rank = rank,
                    Name = conf.Name,
                    IconFile = conf.IconFile,
                    IconSource = conf.IconSource,
                    Id = conf.Id,
                    NameShort = conf.NameShort,
                    NameAlt = conf.NameLong
                };
                if (ViewModelType == EvaluationViewModelType.Trends)
                {
                    if (TimeDecline)
                    {
                        res.Score = result.BEST_wRounded;
                    }
                    else
                    {
                        res.Score = result.BEST;
                    }
                    res.Championships = result.Championships;
                    res.FinalFours = result.FinalFours;
                }
                else
                {
                    res.Score = result.PTP;
                    res.Berths = result.Berths;
                    if (result.BerthsSeeded > 0)
                    {
                        res.AvgSeed = result.AvgSeed;
                    }
                    else
                    {
                        res.AvgSeed = 0;
                    }
                }
                // Same competition ranking as the team list.
                if (res.Score != lastValue)
                {
                    res.Rank = rank = currentRank;
                    currentRank += 1;
                    lastValue = res.Score;
                }
                else
                {
                    res.Rank = rank;
                    currentRank += 1;
                }
                ConfEvalUnfiltered.Add(res);
            }
            foreach (var res in ConfEvalUnfiltered)
            {
                EntityEvaluation.Add(res);
            }
        }
        // only sorts Trends columns
        public void SortTrends(EvaluationViewModel.SortOrder sortOrder)
        {
            // Rebuilds EntityEvaluation from the full unfiltered list, so an active search no
            // longer narrows the display, although SearchText keeps its text. Choosing the column
            // that is already in its default direction reverses it; any other choice, including
            // the reversed state, applies the default. Example: Best, then Best gives BestAsc,
            // then Best again gives Best. A sortOrder with no case below leaves EntityEvaluation
            // empty.
            IsBusy = true;
            EntityEvaluation.Clear();
            List<EntityEvaluation> evalList;
            if (PageMode == PageModes.Teams)
            {
                evalList = TeamEvalUnfiltered;
            }
            else
            {
                evalList = ConfEvalUnfiltered;
            }
            switch (sortOrder)
            {
                case SortOrder.Entity:
                    if (CurrentSortOrder == SortOrder.EntityDesc || CurrentSortOrder != SortOrder.Entity)
                    {
                        foreach (var eval in evalList.OrderBy(x => x.Name))
                        {
                            EntityEvaluation.Add(eval);
                        }
                        CurrentSortOrder = SortOrder.Entity;
                    }
                    else
                    {
                        foreach (var eval in evalList.OrderByDescending(x => x.Name))
                        {
                            EntityEvaluation.Add(eval);
                        }
                        CurrentSortOrder = SortOrder.EntityDesc;
                    }
                    break;
                case SortOrder.Best:
                    // Descending Best breaks ties by more championships, then more Final Fours.
                    // The ascending twin reverses all three keys.
                    if (CurrentSortOrder == SortOrder.BestAsc || CurrentSortOrder != SortOrder.Best)
                    {
                        foreach (var eval in evalList.OrderByDescending(x => x.Score).ThenByDescending(x => x.Championships).ThenByDescending(x => x.FinalFours))
                        {
                            EntityEvaluation.Add(eval);
                        }
                        CurrentSortOrder = SortOrder.Best;
                    }
                    else
                    {
                        foreach (var eval in evalList.OrderBy(x => x.Score).ThenBy(x => x.Championships).ThenBy(x => x.FinalFours))
                        {
                            EntityEvaluation.Add(eval);
                        }
                        CurrentSortOrder = SortOrder.BestAsc;
                    }
                    break;
                case SortOrder.Champions:
                    if (CurrentSortOrder == SortOrder.ChampionsAsc || CurrentSortOrder != SortOrder.Champions)
                    {
                        foreach (var eval in evalList.OrderByDescending(x => x.Championships).ThenByDescending(x => x.Score).ThenByDescending(x => x.FinalFours))
                        {
                            EntityEvaluation.Add(eval);
                        }
                        CurrentSortOrder = SortOrder.Champions;
                    }
                    else
                    {
                        foreach (var eval in evalList.OrderBy(x => x.Championships).ThenBy(x => x.Score).ThenBy(x => x.FinalFours))
                        {
                            EntityEvaluation.Add(eval);
                        }
                        CurrentSortOrder = SortOrder.ChampionsAsc;
                    }
                    break;
                case SortOrder.FinalFours:
                    if (CurrentSortOrder == SortOrder.FinalFoursAsc || CurrentSortOrder != SortOrder.FinalFours)
                    {
                        foreach (var eval in evalList.OrderByDescending(x => x.FinalFours).ThenByDescending(x => x.Score).ThenByDescending(x => x.Championships))
                        {
                            EntityEvaluation.Add(eval);
                        }
                        CurrentSortOrder = SortOrder.FinalFours;
                    }
                    else
                    {
                        foreach (var eval in evalList.OrderBy(x => x.FinalFours).ThenBy(x => x.Score).ThenBy(x => x.Championships))
                        {
                            EntityEvaluation.Add(eval);
                        }
                        CurrentSortOrder = SortOrder.FinalFoursAsc;
                    }
                    break;
            }
            IsBusy = false;
        }
        public void SortPerformance(SortOrder sortOrder)
        {
            // Uses the same toggle scheme as SortTrends for the Performance columns. Entity, Ptp,
            // Berths and AvgSeed are handled; any other value leaves the list empty.
            IsBusy = true;
            EntityEvaluation.Clear();
            List<EntityEvaluation> evalList;
            if (PageMode == PageModes.Teams)
            {
                evalList = TeamEvalUnfiltered;
            }
            else
            {
                evalList = ConfEvalUnfiltered;
            }
            switch (sortOrder)
            {
                case SortOrder.Entity:
                    if (CurrentSortOrder == SortOrder.EntityDesc || CurrentSortOrder != SortOrder.Entity)
                    {
                        foreach (var eval in evalList.OrderBy(x => x.Name))
                        {
                            EntityEvaluation.Add(eval);
                        }
                        CurrentSortOrder = SortOrder.Entity;
                    }
                    else
                    {
                        foreach (var eval in evalList.OrderByDescending(x => x.Name))
                        {
                            EntityEvaluation.Add(eval);
                        }
                        CurrentSortOrder = SortOrder.EntityDesc;
                    }
                    break;
                case SortOrder.Ptp:
                    // The default direction reproduces PrepareResultDisplay's Performance order,
                    // since Score holds PTP here. The reverse also flips the AvgSeed tiebreak to
                    // descending.
                    if (CurrentSortOrder == SortOrder.PtpAsc || CurrentSortOrder != SortOrder.Ptp)
                    {
                        foreach (var eval in evalList.OrderByDescending(x => x.Score).ThenBy(x => x.AvgSeed).ThenByDescending(x => x.Berths))
                        {
                            EntityEvaluation.Add(eval);
                        }
                        CurrentSortOrder = SortOrder.Ptp;
                    }
                    else
                    {
                        foreach (var eval in evalList.OrderBy(x => x.Score).ThenByDescending(x => x.AvgSeed).ThenBy(x => x.Berths))
                        {
                            EntityEvaluation.Add(eval);
                        }
                        CurrentSortOrder = SortOrder.PtpAsc;
                    }
                    break;
                case SortOrder.Berths:
                    if (CurrentSortOrder == SortOrder.BerthsAsc || CurrentSortOrder != SortOrder.Berths)
                    {
                        foreach (var eval in evalList.OrderByDescending(x => x.Berths).ThenByDescending(x => x.Score).ThenBy(x => x.AvgSeed))
                        {
                            EntityEvaluation.Add(eval);
                        }
                        CurrentSortOrder = SortOrder.Berths;
                    }
                    else
                    {
                        foreach (var eval in evalList.OrderBy(x => x.Berths).ThenBy(x => x.Score).ThenByDescending(x => x.AvgSeed))
                        {
                            EntityEvaluation.Add(eval);
                        }
                        CurrentSortOrder = SortOrder.BerthsAsc;
                    }
                    break;
                case SortOrder.AvgSeed:
                    // Ascending AvgSeed puts entities shown with 0, those without a seeded berth,
                    // at the top.
                    if (CurrentSortOrder == SortOrder.AvgSeedDesc || CurrentSortOrder != SortOrder.AvgSeed)
                    {
                        foreach (var eval in evalList.OrderBy(x => x.AvgSeed).ThenByDescending(x => x.Score).ThenByDescending(x => x.Berths))
                        {
                            EntityEvaluation.Add(eval);
                        }
                        CurrentSortOrder = SortOrder.AvgSeed;
                    }
                    else
                    {
                        foreach (var eval in evalList.OrderByDescending(x => x.AvgSeed).ThenBy(x => x.Score).ThenBy(x => x.Berths))
                        {
                            EntityEvaluation.Add(eval);
                        }
                        CurrentSortOrder = SortOrder.AvgSeedDesc;
                    }
                    break;
            }
            IsBusy = false;
        }

        private void FilterEntities(string filterText)
        {
            // Returns without change while EntityEvaluation is empty, so searching has no effect
            // before results are shown.
            if (EntityEvaluation.Count <= 0)
            {
                return;
            }
            // Any custom sort is discarded, because the list below is rebuilt in the rank order
            // from PrepareResultDisplay, so the sort state returns to the view type's default.
            if (ViewModelType == EvaluationViewModelType.Trends)
            {
                CurrentSortOrder = SortOrder.Best;
            }
            else
            {
                CurrentSortOrder = SortOrder.Ptp;
            }
            List<EntityEvaluation> evalList;
            if (PageMode == PageModes.Teams)
            {
                evalList = TeamEvalUnfiltered;
            }
            else
            {
                evalList = ConfEvalUnfiltered;
            }
            // Blank or whitespace-only text restores the full list.
            if (string.IsNullOrWhiteSpace(filterText))
            {
                EntityEvaluation.Clear();
                foreach (var item in evalList)
                {
                    EntityEvaluation.Add(item);
                }
            }
            else
            {
                EntityEvaluation.Clear();
                string searchTerm = filterText;
                // Matching is a case-insensitive substring test on Name, NameShort, Nickname or
                // NameAlt, with ToLower applied to both sides.
                searchTerm = searchTerm.ToLower();
                var foundEntities = evalList.Where(
                                    x =>
                                        (x.Name.ToLower().Contains(searchTerm) ||
                                        x.NameShort.ToLower().Contains(searchTerm) ||
                                        x.Nickname.ToLower().Contains(searchTerm) ||
                                        x.NameAlt.ToLower().Contains(searchTerm))).ToList();
                if (foundEntities.Count > 0)
                {
                    foreach (var entity in foundEntities)
                    {
                        EntityEvaluation.Add(entity);
                    }
                }
                else
                {
                    // When nothing matches, a placeholder row with only a name and an icon is
                    // shown. It is not in the unfiltered lists, so the next filter or sort
                    // replaces it. It also keeps EntityEvaluation non-empty, so later searches
                    // still run.
                    var filename = "null_conf.png";
                    var entityName = "No Conference Found";
                    if (PageMode == PageModes.Teams)
                    {
                        entityName = "No Team Found";
                    }
                    EntityEvaluation blankEntityEvaluation = new EntityEvaluation { Name = entityName, IconFile = filename };
                    EntityEvaluation.Add(blankEntityEvaluation);
                }
            }
        }
    }
}
