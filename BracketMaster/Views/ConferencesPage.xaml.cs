/*
 * Shows conferences from one view model, loads them the first time the page appears with an empty
 * top list, and pushes a teams page for a tapped conference.
 */
using System;

using Xamarin.Forms;

using BracketMaster.Models;
using BracketMaster.ViewModels;



using Xamarin.Forms.Xaml;




namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConferencesPage : SytelinContentPage
    {
        private readonly ConferencesViewModel viewModel;

        public ConferencesPage()
        {
            InitializeComponent();
            // The view model is also kept in the field so OnAppearing can check what is already
            // loaded.
            BindingContext = viewModel = new ConferencesViewModel();

        }

		async void OnConferenceSelected(object sender, SelectedItemChangedEventArgs args)
		{
            Conference conf = args.SelectedItem as Conference;
        	// Clearing the selection below can raise this event again with no item, so a null
        	// selection pushes nothing.
        	if (conf == null)
        		return;

            await Navigation.PushAsync(new ConferenceTeamsPage(
                        new ConferenceTeamsViewModel(conf)));

            // Manually deselect item.
            FeaturedListView.SelectedItem = null;
            ConfsListView.SelectedItem = null;
        }



        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Coming back from a pushed page does not reload, because the list is already filled
            // by then.
            if (viewModel.ConfsTop.Count == 0)
                viewModel.LoadConferencesCommand.Execute(null);

        }

        private async void ToolbarItemHelp_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new HelpPage("HelpConferences.html"));
        }

    }
}
