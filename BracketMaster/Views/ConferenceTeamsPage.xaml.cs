/*
 * Shows a conference's teams and yearly records through a ConferenceTeamsViewModel. Choosing a
 * team opens its TeamBirthsPage, and choosing a year builds a TourneyYear holding one apex Game
 * and opens a BracketPage. Each list's selection is cleared after navigation, so the same row can
 * be tapped again.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BracketMaster.Models;
using BracketMaster.ViewModels;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConferenceTeamsPage : SytelinContentPage
    {
        ConferenceTeamsViewModel viewModel;

        public ConferenceTeamsPage(ConferenceTeamsViewModel viewModel)
        {
            InitializeComponent();

            // The field and BindingContext hold the same instance, so OnAppearing checks the data
            // the XAML binds to.
            BindingContext = this.viewModel = viewModel;
        }

        public ConferenceTeamsPage()
        {
            InitializeComponent();

            // With no view model passed in, the page builds its own conference, named only.
            Conference conference = new Conference() { Name = "Conference 1" };

            viewModel = new ConferenceTeamsViewModel(conference);

            BindingContext = viewModel;
        }

        async void OnConferenceTeamSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var conferenceTeam = args.SelectedItem as Team;
            // Clearing the selection at the end re-fires this handler with null, which returns
            // here.
            if (conferenceTeam == null) return;

            await Navigation.PushAsync(new TeamBirthsPage(new TeamBirthsViewModel(conferenceTeam)));

            ConferenceTeamsListView.SelectedItem = null;
        }

        async void OnYearSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var yearRec = args.SelectedItem as Conference.YearlyRecord;
            if (yearRec == null) return;

            TourneyYear tourneyYear = new TourneyYear()
            {
                Year = yearRec.Year
            };

            Game apexGame = new Game()
            {
                Round = yearRec.apexRound,
                RoundGameIdx = yearRec.apexGameIdx
            };

            tourneyYear.TeamBirth.Games.Add(apexGame);

            await Navigation.PushAsync(new BracketPage(tourneyYear));

            ConferenceYearsListView.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // && binds tighter than ||, so loading runs when Conference or Teams is null, or when
            // both lists are empty; if Teams is empty but TeamsPrevious is null, nothing loads.
            if (viewModel.Conference == null || viewModel.Conference.Teams == null ||
                viewModel.Conference?.Teams?.Count == 0 &&
                viewModel.Conference?.TeamsPrevious?.Count == 0)
            {
                viewModel.LoadConferenceTeamsCommand.Execute(null);
            }
        }

        async private void ToolbarItemHelp_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new HelpPage("HelpConferenceTeams.html"));
        }
    }
}
