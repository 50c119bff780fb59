/*
 * Lists seeds through a SeedsViewModel, opens a versus page for the tapped seed, and opens a help
 * page; when the page appears it reloads the seeds if the first seed still shows zero wins.
 */
using BracketMaster.Models;
using BracketMaster.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeedsPage : SytelinContentPage
    {
        private readonly SeedsViewModel viewModel;

        public SeedsPage()
        {
            InitializeComponent();

            BindingContext = viewModel = new SeedsViewModel();
        }

        private async void OnSeedSelected(object sender, SelectedItemChangedEventArgs args)
        {
            if (!(args.SelectedItem is Seed item))
                return;
            await Navigation.PushAsync(new SeedVersusPage(new SeedVersusViewModel(item)));

            // Clearing the selection lets the same seed be tapped again, since the selection event
            // fires only when the selected item changes.
            SeedsListView.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Zero wins on the first seed is the only check that triggers a reload.
            if (viewModel.Seeds[0].TeamStats.Wins == 0)
                viewModel.LoadSeedsCommand.Execute(null);
        }

        private async void ToolbarItemHelp_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new HelpPage("HelpSeeds.html"));
        }
    }
}
