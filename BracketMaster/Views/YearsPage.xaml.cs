/*
 * Shows the list of tournament years through a YearsViewModel that is also the page's binding
 * context, loading the years the first time the page appears with an empty list. Taps on a year,
 * champion or runner-up become navigation pushes to BracketPage or TeamBracketPage. The runner-up
 * handlers build a new TourneyYear with the runner-up in the Team and TeamBirth slots, so
 * TeamBracketPage receives the same shape as for a champion.
 */
using System;
using BracketMaster.Models;
using BracketMaster.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class YearsPage : SytelinContentPage
    {
        readonly YearsViewModel viewModel;

        public YearsPage()
        {
            InitializeComponent();

            // The same instance serves as binding source and as the field OnAppearing checks for
            // loaded years.
            BindingContext = viewModel = new YearsViewModel();
        }
        #region + Event Handlers +
        async void
        OnYearSelected(Object sender, SelectedItemChangedEventArgs args)
        {
            TourneyYear selctedYear = args.SelectedItem as TourneyYear;
            // Clearing SelectedItem below raises this event again with a null item, and this
            // return ends that second call.
            if (selctedYear == null) { return; }

            await Navigation.PushAsync(new TeamBracketPage(selctedYear));
            // Reset after the push so the same row can be selected again later.
            YearsListView.SelectedItem = null;
        }

        protected override
        void OnAppearing()
        {
            base.OnAppearing();
            // Loads only when the list is empty, so returning from a pushed page does not reload
            // the years.
            if (viewModel.TourneyYears.Count == 0)
                viewModel.LoadYearsCommand.Execute(null);
        }
        async void
        OnYearTapped(Object sender, EventArgs e)
        {
            TourneyYear tourneyYear = (TourneyYear)((Label)sender).BindingContext;
            if (tourneyYear == null) { return; }
            
            // Round starts at 1; the 2020 check runs after the current-year check, so 2020 gets
            // round 7 even when it is BracketInfo.CurrentYear.
            Game apexGame = new Game { Round=1, RoundGameIdx = 0};
            if (tourneyYear.Year == BracketInfo.CurrentYear) {
                apexGame.Round = BracketInfo.CurrentRound;
            }
            if (tourneyYear.Year == 2020) {
                apexGame.Round = 7;
            }
            // The game is added before BracketPage is constructed, so the page receives it in
            // TeamBirth.Games.
            tourneyYear.TeamBirth.Games.Add(apexGame);
            await Navigation.PushAsync(new BracketPage(tourneyYear));
        }
        async void
        OnChampLogoTapped(Object sender, EventArgs e)
        {
            TourneyYear tourneyYear = (TourneyYear)((Image)sender).BindingContext;
            // When Team is null, null < 1 is false, so only a team whose Id is below 1 stops
            // navigation.
            if (tourneyYear == null || tourneyYear.Team?.Id < 1) { return; };
            
            await Navigation.PushAsync(new TeamBracketPage(tourneyYear));
        }
        async void
        OnChampTapped(Object sender, EventArgs e)
        {
            TourneyYear tourneyYear = (TourneyYear)((Label)sender).BindingContext;
            if (tourneyYear == null || tourneyYear.Team?.Id < 1) { return; };

            await Navigation.PushAsync(new TeamBracketPage(tourneyYear));
        }
        async void
        OnRunnerUpLogoTapped(Object sender, EventArgs e)
        {
            TourneyYear tourneyYear = (TourneyYear)((Image)sender).BindingContext;
            if (tourneyYear == null || tourneyYear.TeamRunnerUp?.Id < 1 ) { return; };

            // Copies only Year from the tapped entry and puts the runner-up team and its TeamBirth
            // where the champion's would be.
            TourneyYear tourneyYearRunnerUp= new TourneyYear 
            {
                Year           = tourneyYear.Year, 
                Team           = tourneyYear.TeamRunnerUp, 
                TeamBirth      = tourneyYear.TeamBirthRunnerUp
            };
            await Navigation.PushAsync(new TeamBracketPage(tourneyYearRunnerUp));
        }
        async void OnRunnerUpTapped(Object sender, EventArgs e)
        {
            TourneyYear tourneyYear = (TourneyYear)((Label)sender).BindingContext;
            if (tourneyYear == null || tourneyYear.TeamRunnerUp?.Id < 1 ) { return; };

            TourneyYear tourneyYearRunnerUp= new TourneyYear 
            {
                Year           = tourneyYear.Year, 
                Team           = tourneyYear.TeamRunnerUp, 
                TeamBirth      = tourneyYear.TeamBirthRunnerUp
            };
            await Navigation.PushAsync(new TeamBracketPage(tourneyYearRunnerUp));
        }

        #endregion
        #region + ToolBar +
        async
        void ToolbarItemHelp_Clicked(Object sender, EventArgs e)
        {
            await Navigation.PushAsync(new HelpPage("HelpYears.html"));
        }
        #endregion
    }
}
