/*
 * Shows the view model's team births as a list, loads them the first time the page appears with an
 * empty list, and opens a bracket page for the team and year of a tapped entry; a toolbar button
 * opens a help page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BracketMaster.Models;
using BracketMaster.ViewModels;
using BracketMaster.Views.Helpers;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamBirthsPage : SytelinContentPage
    {
        private readonly TeamBirthsViewModel viewModel;

        public TeamBirthsPage(TeamBirthsViewModel viewModel)
        {
            InitializeComponent();

            BindingContext = this.viewModel = viewModel;
        }

        async void OnYearSelected(object sender, SelectedItemChangedEventArgs args)
        {
            // Setting SelectedItem to null below raises this event again, and the null check stops
            // that reset from opening a second page.
            TeamBirth birth = args.SelectedItem as TeamBirth;
            if (birth == null)
                return;

            // Navigate to the selected season's bracket
            TourneyYear tourneyYear = new TourneyYear();
            tourneyYear.TeamBirth = birth;
            tourneyYear.Team = birth.Team;
            tourneyYear.Year = birth.Year;
            await Navigation.PushAsync(new TeamBracketPage(tourneyYear));

            // Required for Xamarin/Android forms bug
            TeamBirthsListView.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loading runs only when the collection is empty, so returning from a pushed page
            // keeps the list already loaded.
            if (viewModel.TeamBirths.Count == 0)
                viewModel.LoadTeamBirthsCommand.Execute(null);
        }

        async void ToolbarItemHelp_Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new HelpPage("HelpTeamHistory.html"));
        }
    }
}
