/*
 * Hosts the game search form, using a GameSearchViewModel as its binding context for search, reset
 * and data loading. Loading runs on appearing only when the location list exists but is empty, so
 * returning from a child page keeps the form's data. On every size change the page compares its
 * width with a platform threshold and switches heading stacks and two grid cells between a wide
 * and a narrow layout. Search pushes a result page built from the view model's results, and the
 * toolbar pushes a help page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BracketMaster.Models;
using BracketMaster.ViewModels;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GameSearchPage : SytelinContentPage
    {
        readonly GameSearchViewModel viewModel;

        public GameSearchPage()
        {
            InitializeComponent();
            BindingContext = viewModel = new GameSearchViewModel();
            // Runs on every resize, so the layout follows rotation or window resizing rather than
            // being fixed at construction.
            this.SizeChanged += OnPageSizeChanged;
        }

        protected override void OnAppearing()
        {
            // Returning from a child page shouldn't call Load() again since it reloads the data.
            base.OnAppearing();

            // A null Locations makes this comparison false, so loading is skipped both when the
            // list is null and when it already has items.
            if (viewModel.Locations?.Count == 0)
            {
                viewModel.LoadSearchCommand.Execute(null);
            }
        }

        void OnPageSizeChanged(object sender, EventArgs args)
        {
            int pageWideThreshold;
            if (Device.RuntimePlatform == "UWP")
            {
                pageWideThreshold = 618;
            }
            else
            {
                pageWideThreshold = 578;
            }
            // For example, a width of 600 gives the narrow layout on UWP (threshold 618) but the
            // wide layout elsewhere (threshold 578).
            bool isPageWide = this.Width >= pageWideThreshold;

            if (isPageWide)
            {
                // Wide page, stack headings horizontally
                StackTeams.Orientation = StackOrientation.Horizontal;
                StackConfs.Orientation = StackOrientation.Horizontal;
                StackSeeds.Orientation = StackOrientation.Horizontal;
                StackTeams.Spacing = 10;
                StackConfs.Spacing = 10;
                StackSeeds.Spacing = Device.RuntimePlatform == "UWP" ? 24 : 44;
                PickerLateRound.HorizontalOptions = LayoutOptions.Start;
                Grid.SetRow(PickerLateRound, 0);
                Grid.SetColumn(PickerLateRound, 3);
                Grid.SetRow(StackPointDiff, 0);
                Grid.SetColumn(StackPointDiff, 2);
                // The column span is reset here because the narrow branch widens it to two and it
                // would otherwise persist.
                Grid.SetColumnSpan(StackPointDiff, 1);
            }
            else
            {
                // Narrow page, stack headings vertically
                StackTeams.Orientation = StackOrientation.Vertical;
                StackConfs.Orientation = StackOrientation.Vertical;
                StackSeeds.Orientation = StackOrientation.Vertical;
                StackTeams.Spacing = 4;
                StackConfs.Spacing = 4;
                StackSeeds.Spacing = 4;
                PickerLateRound.HorizontalOptions = LayoutOptions.End;
                Grid.SetRow(PickerLateRound, 1);
                Grid.SetColumn(PickerLateRound, 1);
                Grid.SetRow(StackPointDiff, 1);
                Grid.SetColumn(StackPointDiff, 1);
                Grid.SetColumnSpan(StackPointDiff, 2);
            }
        }

        async void SearchButton_Clicked(object sender, EventArgs e)
        {
            GameSearchResults results = new GameSearchResults();
            // The new GameSearchResults only supplies its GameSearch to DoSearch, and the returned
            // object replaces it.
            results = await viewModel.DoSearch(results.GameSearch);

            await Navigation.PushAsync(
                new GameSearchResultPage(new GameSearchResultViewModel(results)));
        }

        void ResetButton_Clicked(object sender, EventArgs e)
        {
            viewModel.DoReset();
        }

        async void ToolbarItemHelp_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new HelpPage("HelpGameSearch.html"));
        }

    }
}
