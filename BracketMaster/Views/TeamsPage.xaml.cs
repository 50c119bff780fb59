/*
 * Shows a list of teams that is loaded once, filtered by search text and tapped to open a births
 * page for the chosen team. The view model is created once in the constructor and is the page's
 * binding context. Searching swaps the list's item source between the view model's full collection
 * and a filtered copy.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using BracketMaster.ViewModels;
using BracketMaster.Models;
using System.Linq;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamsPage : SytelinContentPage
    {
        private readonly TeamsViewModel viewModel;

        public TeamsPage()
        {
            InitializeComponent();

            BindingContext = viewModel = new TeamsViewModel();
        }

        private async void OnTeamSelected(object sender, SelectedItemChangedEventArgs args)
        {
            // Returns early for a null selection, which happens when the selection is cleared
            // below, and for the placeholder entry named "No Team Found".
            if (!(args.SelectedItem is Team team) || team.Name.Equals("No Team Found")) return;

            await Navigation.PushAsync(new TeamBirthsPage(new TeamBirthsViewModel(team)));

            // Clearing both lists' selections lets the same team be tapped again later.
            TeamsListView.SelectedItem = null;
            FeaturedListView.SelectedItem = null;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Loads only while the collection is empty, so coming back from a pushed page does not
            // reload.
            if (viewModel.Teams.Count == 0)
                viewModel.LoadTeamsCommand.Execute(null);
        }
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                TeamsListView.ItemsSource = viewModel.Teams;
            }
            else
            {
                // Matching is case-insensitive and by substring over five fields, so "ton" matches
                // a team located in "Boston".
                var newList = viewModel.Teams.Where(i => i.Name.ToLower().Contains(e.NewTextValue.ToLower()) 
                                            || i.NameShort.ToLower().Contains(e.NewTextValue.ToLower()) 
                                            || i.NameAlt.ToLower().Contains(e.NewTextValue.ToLower())
                                            || i.Nickname.ToLower().Contains(e.NewTextValue.ToLower())
                                            || i.Location.ToLower().Contains(e.NewTextValue.ToLower())).ToList();

                TeamsListView.ItemsSource = newList;
            }

            // Stops any refresh indicator still showing after the item source is swapped.
            TeamsListView.EndRefresh();
        }

        private async void ToolbarItemHelp_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new HelpPage("HelpTeams.html"));
        }

    }
}
