/*
 * Code-behind for a game search results page. It binds to a view model it is given, loads an
 * interstitial ad and shows it on a growing appearance schedule, and opens a team's bracket when
 * either seed in a game view is tapped. It also asks the view model to sort the results and then
 * relabels the column headers with arrows. The view model owns the sort state. The page reads
 * CurrentSortOrder before sorting, to clear the old header's arrow, and again after sorting, to
 * choose the new arrow. The ad counters are static, so all instances of this page share them.
 */
using System;
using BracketMaster.Models;
using BracketMaster.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static BracketMaster.ViewModels.GameSearchResultViewModel;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GameSearchResultPage : SytelinContentPage
    {
        /// <summary>
        /// Serves as the BindingContext and is the single source of the current sort order that
        /// OnSortTapped reads and changes.
        /// </summary>
        readonly GameSearchResultViewModel ViewModel;
        /// <summary>
        /// The field initializer runs before the constructor body, so the ad object already exists
        /// when Load is called there.
        /// </summary>
        private readonly IAdvertInterstitial advertInterstitial = DependencyService.Get<IAdvertInterstitial>();

        /// <summary>
        /// Static, so appearances are counted across every instance of this page rather than per
        /// page.
        /// </summary>
        private static int pageAppearing = 0;
        /// <summary>
        /// The number of appearances to skip before an ad; it grows by two after each ad attempt.
        /// </summary>
        private static int showAdAfterViews = 3;

        public GameSearchResultPage(GameSearchResultViewModel viewModel)
        {
            InitializeComponent();

            ViewModel = viewModel;

            BindingContext = ViewModel;
            // Before any sort tap, the Year header starts marked with a down arrow.
            SortYear.Text = $"Year ▼";
            // Loading in the constructor gives the ad time to fetch before OnAppearing may call
            // Show.
            advertInterstitial.Load(viewModel.AdInterstitualUnitId);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The purpose of the next three lines is so we don't show the ad every time the page appears
            // We wait until a certain number of pages have appeared before we show it
            pageAppearing++;
            // Worked example: the counter starts at 0 with a threshold of 3. Appearances 1 to 3
            // return here, and the fourth goes on to the ad. The counter then resets and the
            // threshold becomes 5, so the next ad comes on the sixth appearance after that, then
            // the eighth, and so on.
            if (pageAppearing <= showAdAfterViews)
            {
                return;
            }

            // Check to see if the ad is visible before trying to show it
            var setter = ((Style)Application.Current.Resources["AdvertVisibility"]).Setters[0];
            // Only the first setter of the AdvertVisibility style is checked. The ad is shown only
            // when that setter targets IsVisible and its value, cast to bool, is true.
            if (setter.Property.PropertyName.Equals("IsVisible") && (bool)setter.Value)
            {
                advertInterstitial.Show();
            }

            // The reset and the larger threshold apply even when the ad was hidden, so the gap
            // between attempts keeps growing either way.
            pageAppearing = 0;
            showAdAfterViews += 2;
        }

        async void ToolbarItemHelp_Clicked(object sender, EventArgs e)
        {
            // Pushes a help page built from a named HTML resource onto the navigation stack.
            await Navigation.PushAsync(new HelpPage("HelpSearchResults.html"));
        }

        async void GameView_Seed1Tapped(object sender, EventArgs e)
        {
            // Ignores taps from any sender that is not a GameView, and ignores games whose first
            // team has no name, so no bracket is opened for an empty slot.
            var gameView = sender as GameView;
            if (gameView == null) return;
            if (string.IsNullOrEmpty(gameView.Game?.Team1?.Name)) return;

            // Pairs the game's year with the tapped team, so the bracket page shows that team in
            // that tournament year.
            var tyear = new TourneyYear { Year = gameView.Game.Year, Team = gameView.Game.Team1 };
            await Navigation.PushAsync(new TeamBracketPage(tyear));
        }

        async void GameView_Seed2Tapped(object sender, EventArgs e)
        {
            // Mirror of the first-seed handler, but for the game's second team.
            var gameView = sender as GameView;
            if (gameView == null) return;
            if (string.IsNullOrEmpty(gameView.Game?.Team2?.Name)) return;

            var tyear = new TourneyYear { Year = gameView.Game.Year, Team = gameView.Game.Team2 };
            await Navigation.PushAsync(new TeamBracketPage(tyear));
        }

        void OnSortTapped(object sender, EventArgs e)
        {
            var arrowUp = $" ▲";
            var arrowDown = $" ▼";

            // Only taps on labels are handled, and each label's StyleId selects the column to sort
            // by.
            if (sender is Label label)
            {
                //Remove the arrow from the current sort
                var sort = ViewModel.CurrentSortOrder;
                // Clears the arrow from whichever header matches the current sort. Each column has
                // two enum values, one per direction, and both map to the same header text.
                switch (sort)
                {
                    case SortOrder.Year:
                    case SortOrder.YearAsc:
                        SortYear.Text = $"Year";
                        break;

                    case SortOrder.Team:
                    case SortOrder.TeamAsc:
                        SortTeam.Text = $"Team";
                        break;

                    case SortOrder.Opponent:
                    case SortOrder.OpponentAsc:
                        SortOpponent.Text = $"Oppo.";
                        break;

                    case SortOrder.TeamSeed:
                    case SortOrder.TeamSeedAsc:
                        SortTeamSeed.Text = $"Seed";
                        break;

                    case SortOrder.OppSeed:
                    case SortOrder.OppSeedAsc:
                        SortOppSeed.Text = $"Seed";
                        break;

                    case SortOrder.TeamPoints:
                    case SortOrder.TeamPointsDesc:
                        SortTeamPoints.Text = $"Points";
                        break;

                    case SortOrder.OppPoints:
                    case SortOrder.OppPointsDesc:
                        SortOppPoints.Text = $"Points";
                        break;

                    case SortOrder.Region:
                    case SortOrder.RegionAsc:
                        SortRegion.Text = $"Region";
                        break;

                    case SortOrder.Round:
                    case SortOrder.RoundDesc:
                        SortRound.Text = $"Round";
                        break;

                    case SortOrder.Location:
                    case SortOrder.LocationAsc:
                        SortLocation.Text = $"Location";
                        break;

                    case SortOrder.PointDiff:
                    case SortOrder.PointDiffDesc:
                        // The point-difference sort is always shown on SortPointDiff2, so that is
                        // the label reset here.
                        SortPointDiff2.Text = $"Diff";
                        break;
                }

                // SortResults receives the column's base order, and the view model decides the
                // resulting CurrentSortOrder, which may be the other direction. The page reads it
                // back to pick the arrow.
                switch (label.StyleId)
                {
                    case "SortTeamSeed":
                        ViewModel.SortResults(SortOrder.TeamSeed);
                        if (ViewModel.CurrentSortOrder == SortOrder.TeamSeedAsc)
                            SortTeamSeed.Text = $"Seed{arrowUp}";
                        else
                            SortTeamSeed.Text = $"Seed{arrowDown}";
                        break;

                    case "SortTeam":
                        ViewModel.SortResults(SortOrder.Team);
                        if (ViewModel.CurrentSortOrder == SortOrder.TeamAsc)
                            SortTeam.Text = $"Team{arrowUp}";
                        else
                            SortTeam.Text = $"Team{arrowDown}";
                        break;

                    case "SortTeamPoints":
                        ViewModel.SortResults(SortOrder.TeamPoints);
                        // For points, round and difference, the second enum value is Desc, so the
                        // arrows are reversed. Desc shows down, and anything else shows up.
                        if (ViewModel.CurrentSortOrder == SortOrder.TeamPointsDesc)
                            SortTeamPoints.Text = $"Points{arrowDown}";
                        else
                            SortTeamPoints.Text = $"Points{arrowUp}";
                        break;

                    case "SortOppSeed":
                        ViewModel.SortResults(SortOrder.OppSeed);
                        if (ViewModel.CurrentSortOrder == SortOrder.OppSeedAsc)
                            SortOppSeed.Text = $"Seed{arrowUp}";
                        else
                            SortOppSeed.Text = $"Seed{arrowDown}";
                        break;

                    case "SortOpponent":
                        ViewModel.SortResults(SortOrder.Opponent);
                        if (ViewModel.CurrentSortOrder == SortOrder.OpponentAsc)
                            SortOpponent.Text = $"Oppo.{arrowUp}";
                        else
                            SortOpponent.Text = $"Oppo.{arrowDown}";
                        break;

                    case "SortOppPoints":
                        ViewModel.SortResults(SortOrder.OppPoints);
                        if (ViewModel.CurrentSortOrder == SortOrder.OppPointsDesc)
                            SortOppPoints.Text = $"Points{arrowDown}";
                        else
                            SortOppPoints.Text = $"Points{arrowUp}";
                        break;

                    case "SortYear":
                        ViewModel.SortResults(SortOrder.Year);
                        if (ViewModel.CurrentSortOrder == SortOrder.YearAsc)
                            SortYear.Text = $"Year{arrowUp}";
                        else
                            SortYear.Text = $"Year{arrowDown}";
                        break;

                    case "SortRegion":
                        ViewModel.SortResults(SortOrder.Region);
                        if (ViewModel.CurrentSortOrder == SortOrder.RegionAsc)
                            SortRegion.Text = $"Region{arrowUp}";
                        else
                            SortRegion.Text = $"Region{arrowDown}";
                        break;

                    case "SortRound":
                        ViewModel.SortResults(SortOrder.Round);
                        if (ViewModel.CurrentSortOrder == SortOrder.RoundDesc)
                            SortRound.Text = $"Round{arrowDown}";
                        else
                            SortRound.Text = $"Round{arrowUp}";
                        break;

                    case "SortLocation":
                        ViewModel.SortResults(SortOrder.Location);
                        if (ViewModel.CurrentSortOrder == SortOrder.LocationAsc)
                            SortLocation.Text = $"Location{arrowUp}";
                        else
                            SortLocation.Text = $"Location{arrowDown}";
                        break;

                    // Two labels trigger the same point-difference sort, but only SortPointDiff2
                    // shows the arrow.
                    case "SortPointDiff1":
                    case "SortPointDiff2":
                        ViewModel.SortResults(SortOrder.PointDiff);
                        if (ViewModel.CurrentSortOrder == SortOrder.PointDiffDesc)
                            SortPointDiff2.Text = $"Diff{arrowDown}";
                        else
                            SortPointDiff2.Text = $"Diff{arrowUp}";
                        break;
                }
            }
        }
    }
}
