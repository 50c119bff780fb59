/*
 * Code-behind for a Xamarin.Forms page that runs tournament Monte Carlo simulations through a
 * MonteCarloViewModel set as its BindingContext. Page appearances, simulate clicks and sim-count
 * changes all feed one static view counter that decides when to show an interstitial ad, and the
 * threshold grows after each trigger. The page also collapses and expands a stack of controls,
 * remembering its height from resize events. Tapping a team image or name in the results opens
 * that team's bracket page, loading the team's seasons first when they are absent.
 */
using BracketMaster.Models;
using BracketMaster.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BracketMaster.Views
{
    #region snippet_MonteCarloPageCode

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MonteCarloPage : SytelinContentPage
    {
        readonly MonteCarloViewModel viewModel;

        /// <summary>
        /// Static, so the count and threshold are shared by every instance of this page and persist
        /// across navigations.
        /// </summary>
        private static int pageAppearing = 0;
        private static int showAdAfterViews = 4;

        private readonly IAdvertInterstitial advertInterstitial;

        bool ShowStack;
        double StackHeight;  // keep track of stack height

        public MonteCarloPage()
        {
            advertInterstitial = DependencyService.Get<IAdvertInterstitial>();

            ShowStack = true;
            InitializeComponent();
            BindingContext = viewModel = new MonteCarloViewModel();
            // Needs the view model first because the ad unit id comes from it.
            advertInterstitial.Load(viewModel.AdInterstitualUnitId);

            this.SizeChanged += OnPageSizeChanged;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.CheckShowAd();
            // With a null list the lifted comparison is false, so the tourney loads only when the
            // list exists and is empty.
            if (viewModel.MonteCarloResults?.Count <= 0)
                viewModel.LoadTourneyCommand.Execute(null);
        }

        //! If MonteCarlo is done within X views, show ad
        private void CheckShowAd()
        {
            // Each appearance, simulation or sim-count change counts as one view.
            pageAppearing = pageAppearing + 1;
            // Trace: the fifth view makes the count 5 > 4 and triggers; the count resets and the
            // threshold becomes 6, so the next trigger comes after seven more views.
            if (pageAppearing > showAdAfterViews)
            {
                // Reads the first setter of the app-level AdvertVisibility style; the ad shows
                // only if that setter is IsVisible=true, yet the counter resets either way.
                var advertVisibilitySetter = ((Style)Application.Current.Resources["AdvertVisibility"]).Setters[0];
                if (advertVisibilitySetter.Property.PropertyName.Equals("IsVisible")
                 && (bool)advertVisibilitySetter.Value)
                {
                    advertInterstitial.Show();
                }
                pageAppearing = 0;
                showAdAfterViews = showAdAfterViews + 2;
            }
        }

        void OnPageSizeChanged(object sender, EventArgs args)
        {
            // Captures the collapsible stack's laid-out height whenever the page resizes while it
            // is shown, so a later expand can restore it after HeightRequest was forced to 0.
            if (ShowStack) this.StackHeight = CollapsibleStack.Height;
        }


        private async void SimulateButton_Clicked(object sender, EventArgs e)
        {
            this.CheckShowAd();
            await viewModel.Simulate();
        }

        private async void Year_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reinitializes only when the picked year differs from the loaded one, avoiding a
            // reload for the same year.
            var selYear = viewModel.Years[viewModel.SelectedYearIdx];
            if (selYear != viewModel.TourneyYear.Year)
            {
                viewModel.Initialize(selYear);
                await viewModel.InitNewTourney();
            }
        }

        private void SimTotalOptions_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 means the picker has no selection.
            if (viewModel.SelectedSimTotal > -1)
            {
                SimulateButton.Text = $"Sim  X {viewModel.SimTotalOptions[viewModel.SelectedSimTotal]}";
                this.CheckShowAd();
            }
        }

        private void CollapseExpandButton_Clicked(object sender, EventArgs e)
        {
            ShowStack = !ShowStack;
            CollapsibleStack.IsVisible = ShowStack;
            // When collapsing, Height still holds the laid-out size and is saved; when expanding
            // from a collapsed state, Height is 0 and the stored value is kept.
            if (CollapsibleStack.Height > 0) this.StackHeight = CollapsibleStack.Height;  // capture actual height

            if (ShowStack)
            {
                CollapsibleStack.HeightRequest = this.StackHeight;  
                var fname = "ic_expand_more_black_36.png";
                if (Device.RuntimePlatform == "UWP") fname = $"Images/{fname}";  // uwp needs images to be there
                toggleButton.ImageSource = fname;
                dividingLine.IsVisible = true;
            }
            else
            {
                CollapsibleStack.HeightRequest = 0;  
                var fname = "ic_expand_less_black_36.png";
                if (Device.RuntimePlatform == "UWP") fname = $"Images/{fname}";
                toggleButton.ImageSource = fname;
                dividingLine.IsVisible = false;
            }
        }

        private void OnTeamImageTapped(object sender, EventArgs e)
        {
            // The tapped image's BindingContext is its result row; a null team or id makes the
            // comparison false.
            var monteCarloResult = (BracketMaster.Models.MonteCarloResult)((Image)sender).BindingContext;
            if (monteCarloResult?.Team?.Id > 0)
            {
                OpenTeamBracket(monteCarloResult);
            }
        }

        private void OnTeamNameTapped(object sender, EventArgs e)
        {
            var monteCarloResult = (BracketMaster.Models.MonteCarloResult)((Label)sender).BindingContext;
            if (monteCarloResult?.Team?.Id > 0)
            {
                OpenTeamBracket(monteCarloResult);
            }
        }

        private async void OpenTeamBracket(MonteCarloResult monteCarloResult)
        {
            Team team = monteCarloResult.Team.Team;
            // Loads when the team's seasons are missing or empty.
            if (team != null && (team.TeamBirths == null || team.TeamBirths.Count <= 0))
            {
                await viewModel.LoadTeamBirth(monteCarloResult.Team.Team);
            }

            // Swaps the result's team entry for the matching season from the team's loaded season
            // list, found by Id.
            TeamBirth teamBirth = monteCarloResult.Team.Team.TeamBirths
                .Where(x => x.Id == monteCarloResult.Team.Id)
                .FirstOrDefault();
            monteCarloResult.Team = teamBirth;

            // Bundles year, team and season for the bracket page's constructor.
            TourneyYear tourneyYear = new TourneyYear
            {
                Year = monteCarloResult.Team.Year,
                Team = monteCarloResult.Team.Team,
                TeamBirth = monteCarloResult.Team
            };
            await Navigation.PushAsync(new TeamBracketPage(tourneyYear));
        }

        private async void ToolbarItemHelp_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new HelpPage("HelpMonteCarloSim.html"));

        }

    }
#endregion
}
