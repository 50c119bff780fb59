/*
 * Shows a team comparison view model and reloads its seed-versus data each time the page appears.
 * It also keeps grid columns 0 and 2 equal in width as the page resizes. Each tap handler builds a
 * fresh view model from the view model's current game, or opens a help page, and awaits pushing
 * the new page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BracketMaster.ViewModels;
using BracketMaster.Models;

namespace BracketMaster.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamComparisonPage : SytelinContentPage
    {

        private readonly TeamComparisonViewModel viewModel;

        public TeamComparisonPage(TeamComparisonViewModel viewModel)
        {
            InitializeComponent();
            this.SizeChanged += OnPageSizeChanged;
            // The one instance is both the binding context and the field the handlers read, so
            // bindings and navigation use the same game.
            BindingContext = this.viewModel = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, including a return from a pushed page, so the data
            // reloads each time.
            viewModel.LoadSeedVersusCommand.Execute(null);
        }

        private void OnPageSizeChanged(object sender, EventArgs args)
        {
            // A page 400 wide leaves 372, giving 186 each to columns 0 and 2; column 1 is not
            // resized here.
            double pageWidth = ((Page)sender).Width - 28;
            double newWidth = pageWidth / 2;
            grid.ColumnDefinitions[0].Width = newWidth;
            grid.ColumnDefinitions[2].Width = newWidth;
        }

        async void Team1Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new TeamBirthsPage(new TeamBirthsViewModel(viewModel.Game.Team1)));
        }

        async void Team2Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new TeamBirthsPage(new TeamBirthsViewModel(viewModel.Game.Team2)));
        }

        async void Conference1Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new ConferenceTeamsPage(new ConferenceTeamsViewModel(viewModel.Game.Seed1.Conference)));
        }

        async void Conference2Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new ConferenceTeamsPage(new ConferenceTeamsViewModel(viewModel.Game.Seed2.Conference)));
        }

        async void Seed1Clicked(System.Object sender, System.EventArgs e)
        {
            // The seed page gets a new Seed built from the game's seed number alone.
            await Navigation.PushAsync(new SeedVersusPage(new SeedVersusViewModel(new Seed(viewModel.Game.Seed1Num))));
        }

        async void Seed2Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new SeedVersusPage(new SeedVersusViewModel(new Seed(viewModel.Game.Seed2Num))));
        }

        async void ToolbarItemHelp_Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new HelpPage("HelpTeamComparison.html"));
        }
    }

}
