using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BracketMaster.ViewModels;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RatingScoresPage : SytelinContentPage
    {
        /// <summary>
        /// Kept as a typed field so the page can reach the view model's collection and command
        /// without casting BindingContext.
        /// </summary>
        private readonly RatingScoresViewModel viewModel;

        /// <summary>
        /// Rating Scores Page constructor.
        /// </summary>
        public RatingScoresPage()
        {
            // Must run before BindingContext is set, since the XAML-built controls pick up the
            // bindings.
            InitializeComponent();
            RatingScoresListView.ItemTemplate = CreateRatingScoresTemplate();

            // Create view model and bind the content page to it
            BindingContext = viewModel = new RatingScoresViewModel();
        }

        /// <summary>
        /// Updates the page each time it is selected
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loads only while the collection is empty, so returning to the page keeps the scores
            // already shown instead of reloading them; a list that loads with no scores stays
            // empty and is fetched again on the next appearance.
            if (viewModel.RatingScoresCollection.Count == 0)
            {
                viewModel.LoadRatingScoresCommand.Execute(null);
            }
        }

        #region Toolbar Menu Items

        /// <summary>
        /// Displays help page
        /// </summary>
        /// <param name="sender">Object that initiated this call</param>
        /// <param name="e">Event information</param>
        async void ToolbarItemHelp_Clicked(object sender, EventArgs e) =>
            await Navigation.PushAsync(new HelpPage("HelpRatingScores.html"));

        #endregion Toolbar Menu Items
    }
}
