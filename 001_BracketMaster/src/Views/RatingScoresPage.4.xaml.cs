using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BracketMaster.Models;
using Xamarin.Essentials;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RatingScoresPage : SytelinContentPage
    {
        BracketMaster.AppDataStore AppDB;
        RatingScoresViewModel RatingScoresVM;
        TeamRatingViewModel ScrutinousRatingsVM;
        TeamRatingViewModel RecentStatsRatingsVM;
        TeamRatingViewModel StatsTotalRatingsVM;
        ScrutinyOverrideViewModel ScrutinyOverridesVM;
        ScrutinousCalcSelectViewModel ScrutinyCalcSelectionVM;
        SortingFilteringViewModel SortingFilteringVM;
        bool _RatingOrderAscending;
        bool _SyncRatingOrder;

        public RatingScoresPage ()
        {
            InitializeComponent();
            AppDB = new BracketMaster.AppDataStore();
            _RatingOrderAscending = false;
            _SyncRatingOrder = false;

            RatingScoresVM = new RatingScoresViewModel();
            // Defaults are built before the stored values are read, so the lists always have items
            // even on a first run.
            RatingScoresVM.ScrutinyOverrides = AppUtilities.InitializeScrutinyOverrides(new ScrutinyOverrides());
            RatingScoresVM.ScrutinyCalcOptions = AppUtilities.InitializeScrutinousCalcOptions(new ScrutinyCalcOptions());
            RatingScoresVM.CurrentScrutinyOverrides = new ScrutinyOverrides();

            ScrutinousCalcOptions ssco = AppDB.GetScrutinyCalcOptions();
            // A null from the store means nothing was saved yet, so fresh default options are
            // used.
            if (ssco != null)
                RatingScoresVM.persistScrutinyCalcOptions.TheScrutinyCalcOptions = ssco;
            else
                RatingScoresVM.persistScrutinyCalcOptions.TheScrutinyCalcOptions = new ScrutinousCalcOptions();
            // Cleared first so that only overrides actually read from the store get restored
            // below.
            RatingScoresVM.persistScrutinyOverrides.PersistedScrutinyOverrides = null;

            SortingFilteringVM = new SortingFilteringViewModel();
            SortingFilteringVM.TeamNameFilter = "";

            SetSortAndSelectionStatus();

            // If nothing is stored, this replaces the empty set made above with null, and the
            // restore step is skipped.
            RatingScoresVM.CurrentScrutinyOverrides = AppDB.GetScrutinyOverrides();
            if (RatingScoresVM.CurrentScrutinyOverrides != null)
            {
                RatingScoresVM.persistScrutinyOverrides.PersistedScrutinyOverrides = RatingScoresVM.CurrentScrutinyOverrides;
                AppUtilities.RestoreScrutinyOverrides(RatingScoresVM);
            }

            ScrutinousRatingsVM = new TeamRatingViewModel();
            ScrutinousRatingsVM.TeamRatings = GetRatingsSytelin();

            RecentStatsRatingsVM = new TeamRatingViewModel();
            RecentStatsRatingsVM.TeamRatings = GetRatingsRecStats();

            StatsTotalRatingsVM = new TeamRatingViewModel();
            StatsTotalRatingsVM.TeamRatings = GetRatingsStatsTot();

            ScrutinyOverridesVM = new ScrutinyOverrideViewModel();
            ScrutinyOverridesVM.ScrutinyOverrides = RatingScoresVM.ScrutinyOverrides;

            ScrutinyCalcSelectionVM = new ScrutinousCalcSelectViewModel();
            ScrutinyCalcSelectionVM.ScrutinyCalcOptions = RatingScoresVM.ScrutinyCalcOptions;

            listTeamRatings_sytelin.ItemsSource = ScrutinousRatingsVM.TeamRatings;
            listTeamRatings_recstats.ItemsSource = RecentStatsRatingsVM.TeamRatings;
            listTeamRatings_totstats.ItemsSource = StatsTotalRatingsVM.TeamRatings;

            // All three override lists share one collection, so an edit made in any tab shows in
            // the other two.
            listScoreOverrides_sytelin.ItemsSource = ScrutinyOverridesVM.ScrutinyOverrides;
            listScoreOverrides_recstats.ItemsSource = ScrutinyOverridesVM.ScrutinyOverrides;
            listScoreOverrides_totstats.ItemsSource = ScrutinyOverridesVM.ScrutinyOverrides;

            listSytelinCalcSel.ItemsSource = ScrutinyCalcSelectionVM.ScrutinyCalcOptions;

            // The first override team is preselected, so the picker never starts with no
            // selection.
            pickerOverrideTeams.SelectedIndex = 0;

            // The flag is raised only while the entry's text is set from code, so the entry's
            // change handling can tell this apart from typing.
            AppUtilities.ChangingTeamNameFilter = true;
            entryTeamName.Text = SortingFilteringVM.TeamNameFilter;
            AppUtilities.ChangingTeamNameFilter = false;
        }

        void OnPageDisappear(object sender, EventArgs e)
        {
            SortingFilteringVM.TeamNameFilter = entryTeamName.Text;

            // The entry's text may be null, so it is normalized to an empty string before it is
            // saved.
            if (SortingFilteringVM.TeamNameFilter == null)
                SortingFilteringVM.TeamNameFilter = "";
            
            // This runs after the filter is read from the entry, so the latest text is what gets
            // saved.
            SaveDatabaseValues();
        }
    }
}
