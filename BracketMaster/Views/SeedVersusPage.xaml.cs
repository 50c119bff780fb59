/*
 * Shows a seed's versus data bound to the given view model, loads it on appearance when the seed's
 * game list is empty, clears both list selections after a seed is tapped, and opens a help page
 * from the toolbar.
 */
using BracketMaster.ViewModels;
using MarcTron.Plugin;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeedVersusPage : SytelinContentPage
    {
        readonly SeedVersusViewModel viewModel;
        public SeedVersusPage(SeedVersusViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = this.viewModel = viewModel;
        }

        protected override void OnAppearing( )
        {

            base.OnAppearing( );
            // A null Games list compares false here, so loading runs only for an existing empty
            // list.
            if ( viewModel.Seed.Games?.Count == 0 )
                viewModel.LoadSeedVersusCommand.Execute( null );
        }

        void OnOpponentSelected( object sender, SelectedItemChangedEventArgs args )
        {
            if( !( args.SelectedItem is Models.Seed opponent ) )
                return;

            // Clearing the selection lets a tap on the same row raise the event again.
            SeedVersusListView.SelectedItem = null;
            RoundRecordListView.SelectedItem = null;
        }

        async void ToolbarItemHelp_Clicked( object sender, EventArgs e ) => await Navigation.PushAsync(new HelpPage( "HelpSeedDetail.html"));
    }
}
