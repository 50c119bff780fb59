using System;

using BracketMaster.Models;
using BracketMaster.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BracketPage : SytelinContentPage
    {
        /// <summary>
        /// Static, so one interstitial service and one view counter are shared by every bracket
        /// page.
        /// </summary>
        private static readonly IAdvertInterstitial advertInterstitial = DependencyService.Get<IAdvertInterstitial>();
        private static int pageAppearing = 0;
        private static int showAdAfterViews = 3;

        private readonly BracketViewModel viewModel;

        public BracketPage(TourneyYear tourneyYear)
        {
            InitializeComponent();

            bracketView.TourneyYear = tourneyYear;

            bracketView.FocalTeamRound = tourneyYear.TeamBirth.Games[0].Round;
            bracketView.FocalTeamGameIdx = tourneyYear.TeamBirth.Games[0].RoundGameIdx;

            // Disable skip over for pick selector in bracket page.  If we enabled this feature, then
            // a user could skip over rounds to the Championship game without properly filling out the 
            // bracket.  Skip over functionality only makes sense for the what-if brackets on the Results
            // Page.
            bracketView.ShowPickCntrl = false;

            BindingContext = viewModel = new BracketViewModel(tourneyYear);

            // Loads the interstitial now so it is ready before OnAppearing may show it.
            advertInterstitial.Load (viewModel.AdInterstitualUnitId);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Show an advert every x pages
            if (++pageAppearing > showAdAfterViews)
            {
                // Uses only the first setter of the shared advert style, and shows the advert only
                // when that setter sets IsVisible to true.
                Setter adVisibilitySetter =
                    ((Style)Application.Current.Resources ["AdvertVisibility"]).Setters [0];

                if (adVisibilitySetter.Property.PropertyName.Equals ("IsVisible") &&
                    ((bool)adVisibilitySetter.Value))
                {
                    advertInterstitial.Show();
                }

                pageAppearing = 0;
                showAdAfterViews++;
            }

            // Initialize the bracket (set up seeds and guess markers) if
            // necessary
            if (viewModel.R1G1.Seed1Num == 0)
            {
                viewModel.LoadBracketCommand.Execute(null);
            }
        }

        private async void ToolbarItemHelp_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new HelpPage("HelpBracket.html"));
        }
    }
}
