/*
 * Runs the page where the user fills in, loads, saves and deletes tournament bracket picks,
 * handing most of the work to a PicksViewModel and keeping a bracket view in step with that view
 * model's TourneyYear. Whenever a bracket is loaded, created or auto-picked, the bracket view gets
 * the year and a focal round and game, then SetFocalGame and RefreshGrid run in that order. Save
 * and Delete are switched on and off by comparing the name entry with CurrentPickFileName. Page
 * resizes and the collapse toggle divide the page height between a controls stack and the bracket.
 * A static counter shows an interstitial ad after a growing number of appearances and actions.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using BracketMaster.ViewModels;
using BracketMaster.Models;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PicksPage : SytelinContentPage
    {
        private readonly PicksViewModel viewModel;
        /// <summary>
        /// Name of the pick file last loaded, created or saved. The name entry is compared with it
        /// to decide whether Save is needed.
        /// </summary>
        private string CurrentPickFileName = string.Empty;
        /// <summary>
        /// True while the controls stack is expanded. It decides how the page height is split.
        /// </summary>
        private bool ShowStack = true;
        private double PageHeight;
        private double StackHeight;
        private double BracketHeight;
        private readonly IAdvertInterstitial advertInterstitial = DependencyService.Get<IAdvertInterstitial>();

        /// <summary>
        /// Both counters are static, so every instance of the page shares them. Starting from 7,
        /// the first ad comes on the 8th counted event, the next on the 10th after that, then the
        /// 12th, and so on.
        /// </summary>
        private static int pageAppearing = 0;
        private static int showAdAfterViews = 7;

        public PicksPage()
        {
            InitializeComponent();
            SaveButton.IsEnabled = false;

            // The view model is created first because the ad unit id and the bracket setup are
            // both read from it.
            BindingContext = viewModel = new PicksViewModel(PicksViewModel.PicksViewModelType.Picks);

            advertInterstitial.Load(viewModel.AdInterstitualUnitId);

            bracketView.TourneyYear = viewModel.TourneyYear;
            // The bracket opens focused on the round and game of the first entry in
            // TourneyYear.TeamBirth.Games.
            bracketView.FocalTeamRound = viewModel.TourneyYear.TeamBirth.Games[0].Round;
            bracketView.FocalTeamGameIdx = viewModel.TourneyYear.TeamBirth.Games[0].RoundGameIdx;

            bracketView.ShowPickCntrl = true;
            bracketView.GamePickChanged += BracketView_GamePickChanged;
            SizeChanged += OnPageSizeChanged;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Each appearance counts toward the next interstitial.
            CheckShowAd();

            // don't refresh file names on first startup
            if (viewModel.R6G1.Seed1Id == 0)
            {
                // With no seed in R6G1 yet, Save is allowed and Delete is not. The file list is
                // loaded through the command instead of refreshed.
                SaveButton.IsEnabled = true;
                DeleteButton.IsEnabled = false;
                viewModel.LoadPickFilesCommand.Execute(null);
            }
            else
                await viewModel.RefreshPickFiles();
        }

        private void CheckShowAd()
        {
            // The counter goes up by one on every call. It is reset only when it passes the
            // threshold.
            pageAppearing += 1;

            if (pageAppearing > showAdAfterViews)
            {
                // Only the first setter of the AdvertVisibility style is checked. The ad shows
                // only if that setter targets IsVisible with a true value, but the counter resets
                // and the threshold grows by 2 either way.
                Setter adVisSetter = ((Style)Application.Current.Resources["AdvertVisibility"]).Setters[0];

                if (adVisSetter.Property.PropertyName.Equals("IsVisible") && (bool)adVisSetter.Value)
                {
                    advertInterstitial.Show();
                }

                pageAppearing = 0;
                showAdAfterViews += 2;
            }
        }

        void OnPageSizeChanged (object sender, EventArgs args)
        {
            PageHeight = this.Height;
            // A collapsed stack's height is not kept, so expanding restores the shown height.
            if (ShowStack)
                StackHeight = CollapsibleStack.Height;

            // The bracket gets whatever height is left once the controls stack, toggle button and
            // divider are taken out (only the toggle button while collapsed). For example, page
            // 640, stack 180, toggle 24 and line 1 leave 435.
            BracketHeight = ShowStack ? PageHeight - StackHeight - toggleButton.Height - dividingLine.Height : PageHeight - toggleButton.Height;

            // Twenty units are taken from the bracket height on iOS, and the collapse toggle does
            // the same.
            if (Device.RuntimePlatform == "iOS")
                BracketHeight = BracketHeight - 20;

            bracketView.HeightRequest = BracketHeight;

            // Pages narrower than 353 units drop the AutoPick button font from 14 to 12.
            if (this.Width < 353)
                AutoPickButtonDefault.FontSize = 12;
            else
                AutoPickButtonDefault.FontSize = 14;
        }


        void PicksName_EntryCompleted (object sender, EventArgs e)
        {
            // The trimmed text is written back into the entry, so surrounding spaces never reach
            // the saved name.
            PicksName.Text = PicksName.Text.Trim();

            // There are three outcomes. A non-empty new name enables both buttons. An unchanged
            // name enables only Delete and leaves Save as it was. An empty name disables both.
            if (PicksName.Text.Length > 0 &&
                !PicksName.Text.Equals (CurrentPickFileName))
            {
                CurrentPickFileName = PicksName.Text;
                SaveButton.IsEnabled = true;
                DeleteButton.IsEnabled = true;
            }
            else if (PicksName.Text.Length > 0)
            {
                DeleteButton.IsEnabled = true;
            }
            else
            {
                SaveButton.IsEnabled = false;
                DeleteButton.IsEnabled = false;
            }
        }
        async void PickFileNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 means nothing is selected, and then nothing happens.
            if (viewModel.SelectedPickFileName != -1)
            {
                // Save is switched off because the picks about to be shown come straight from the
                // file.
                SaveButton.IsEnabled = false;
                DeleteButton.IsEnabled = true;

                await viewModel.LoadPickFilePicks ();
                // CurrentPickFileName is updated only after the picks have loaded.
                CurrentPickFileName = viewModel.NewPickFileName;

                // The score is recalculated for the loaded picks before the bracket view is handed
                // the year and redrawn.
                viewModel.CalculateScore ();

                bracketView.TourneyYear = viewModel.TourneyYear;
                bracketView.FocalTeamRound = viewModel.TourneyYear.TeamBirth.Games[0].Round;
                bracketView.FocalTeamGameIdx = viewModel.TourneyYear.TeamBirth.Games[0].RoundGameIdx;

                bracketView.SetFocalGame ();
                bracketView.RefreshGrid ();
            }
        }

        /// <summary>
        /// Starts a blank bracket for the selected year. Delete and the year picker also call it
        /// directly with a null argument.
        /// </summary>
        async void NewButton_Clicked (object sender, EventArgs e)
        {
            SaveButton.IsEnabled = true;
            DeleteButton.IsEnabled = false;

            CheckShowAd();

            // The view model is initialized with the chosen year before the new bracket is created
            // from it.
            viewModel.Initialize (viewModel.Years[viewModel.SelectedYearIdx]);
            await viewModel.CreateNewBracket();
            CurrentPickFileName = viewModel.NewPickFileName;

            bracketView.TourneyYear = viewModel.TourneyYear;
            bracketView.FocalTeamRound = viewModel.TourneyYear.TeamBirth.Games[0].Round;
            bracketView.FocalTeamGameIdx = viewModel.TourneyYear.TeamBirth.Games[0].RoundGameIdx;

            bracketView.SetFocalGame ();
            bracketView.RefreshGrid ();
        }

        async void SaveButton_Clicked (object sender, EventArgs e)
        {
            // An empty name disables both buttons instead of saving. Save is switched off again
            // only when SavePicks reports success.
            if (PicksName.Text.Length > 0)
            {
                if (await viewModel.SavePicks ())
                {
                    CurrentPickFileName = viewModel.NewPickFileName;
                    SaveButton.IsEnabled = false;
                    DeleteButton.IsEnabled = true;
                }
            }
            else
            {
                SaveButton.IsEnabled = false;
                DeleteButton.IsEnabled = false;
            }
        }

        async void DeleteButton_Clicked (object sender, EventArgs e)
        {
            // An empty name disables both buttons instead of deleting.
            if (PicksName.Text.Length > 0)
            {
                if (await viewModel.DeletePickFile ())
                {
                    // After a successful delete, a blank bracket is created only when no pick
                    // files remain.
                    if (viewModel.PickFileNames.Count == 0)
                        NewButton_Clicked (this, null); // create blank table
                }
                else
                {
                    // When the delete fails, the first remaining file is selected and its name
                    // copied into the entry. With no files left, a blank bracket is created.
                    if (viewModel.PickFileNames.Count > 0)
                    {
                        viewModel.SelectedPickFileName = 0;
                        PicksName.Text = viewModel.PickFileNames[viewModel.SelectedPickFileName];
                    }
                    else
                        NewButton_Clicked (this, null); // create blank table
                }
            }
            else
            {
                SaveButton.IsEnabled = false;
                DeleteButton.IsEnabled = false;
            }
        }

        async void AutoPickButtonUWP_Clicked (object sender, EventArgs e)
        {
            // A display method index of -1 means none is selected, and auto-pick is skipped.
            if (viewModel.SelectedDisplayMethod > -1)
            {
                CheckShowAd();

                if (PicksName.Text.Length > 0)
                    SaveButton.IsEnabled = true;

                var reset = await viewModel.AutoPick ();

                if (reset)
                {
                    // When AutoPick reports a reset, round 1, game 0 is written both into the
                    // first TeamBirth game and into the bracket view. The default handler below
                    // sets only the bracket view.
                    bracketView.FocalTeamRound = viewModel.TourneyYear.TeamBirth.Games[0].Round = 1;
                    bracketView.FocalTeamGameIdx = viewModel.TourneyYear.TeamBirth.Games[0].RoundGameIdx = 0;

                    bracketView.SetFocalGame ();
                    bracketView.RefreshGrid ();
                }
            }
        }

        async void AutoPickButtonDefault_Clicked (object sender, EventArgs e)
        {
            if (viewModel.SelectedDisplayMethod > -1)
            {
                CheckShowAd();

                if (PicksName.Text.Length > 0)
                    SaveButton.IsEnabled = true;
                                     
                var reset = await viewModel.AutoPick ();

                if (reset)
                {
                    // On reset, only the bracket view's focus moves to round 1, game 0. The view
                    // model's game is left untouched.
                    bracketView.FocalTeamRound = 1;
                    bracketView.FocalTeamGameIdx = 0;

                    bracketView.SetFocalGame ();
                    bracketView.RefreshGrid ();
                }
            }
        }

        void Year_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A new blank bracket is made only when the picked year differs from the year already
            // loaded.
            if (viewModel.Years[viewModel.SelectedYearIdx] != viewModel.TourneyYear.Year)
                NewButton_Clicked (this, null); // create blank table
        }

        async void DisplayMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (viewModel.SelectedDisplayMethod > -1)
            {
                CheckShowAd();

                await viewModel.ChangeDisplayMethod ();

                // The method name is shortened for the button labels. For example, "Name/Seed"
                // gives "AutoPick by Seed" and "Scrutinous Odds" gives "AutoPick by Scrutinous".
                string display = viewModel.RatingMethods[viewModel.SelectedDisplayMethod];

                if (display.Equals ("Name/Seed"))
                    display = "Seed";

                else if (display.Equals ("Scrutinous Odds"))
                    display = "Scrutinous";

                AutoPickButtonUWP.Text = "AutoPick by " + display;
                AutoPickButtonDefault.Text = "AutoPick by " + display;
            }
        }

        void ScoringSystem_SelectedIndexChanged (object sender, EventArgs e)
        {
            // The score is recalculated only when it is already above zero. Save is re-enabled
            // only if the picks have a name.
            if (viewModel.Score > 0)
            {
                viewModel.CalculateScore ();

                if (PicksName.Text.Length > 0)
                    SaveButton.IsEnabled = true;
            }
        }

        async void BracketView_GamePickChanged (object sender, Game game)
        {
            // A null game is ignored. The pick is applied before the score is recalculated, so the
            // score reflects the change.
            if (game != null)
            {
                if (PicksName.Text.Length > 0)
                    SaveButton.IsEnabled = true;
                
                await viewModel.GamePickChanged (game);
                viewModel.CalculateScore ();
            }
        }

        // expand collapse control & bracket view
        void CollapseExpandButton_Clicked (object sender, EventArgs e)
        {
            ShowStack = !ShowStack;                         // toggle view
            // The stack height is read after visibility flips, so a zero reading keeps the last
            // stored height.
            CollapsibleStack.IsVisible = ShowStack;
            if (CollapsibleStack.Height > 0)                // might be zero because growing dynamically .. no matter
                StackHeight = CollapsibleStack.Height;

            if (ShowStack)
            {
                // The stored height is requested again so the stack returns to the size it had
                // before collapsing.
                CollapsibleStack.HeightRequest = StackHeight;

                BracketHeight = PageHeight - StackHeight - toggleButton.Height - dividingLine.Height;

                if (Device.RuntimePlatform == "iOS")
                    BracketHeight = BracketHeight - 20;

                bracketView.HeightRequest = BracketHeight;

                // On UWP the icon files sit under an Images folder, so the path gets that prefix.
                string icon = "ic_expand_more_black_36.png";
                if (Device.RuntimePlatform == "UWP")
                    icon = "Images/" + icon;

                toggleButton.ImageSource = icon;

                dividingLine.IsVisible = true;
            }
            else
            {       // fix stack height but let bracket expand (shrink?) to fill page
                // While collapsed, the stack requests zero height, the divider is hidden, and the
                // bracket gets everything except the toggle button.
                CollapsibleStack.HeightRequest = 0;

                BracketHeight = PageHeight - toggleButton.Height;

                if (Device.RuntimePlatform == "iOS")
                    BracketHeight = BracketHeight - 20;

                bracketView.HeightRequest = BracketHeight;

                string icon = "ic_expand_less_black_36.png";
                if (Device.RuntimePlatform == "UWP")
                    icon = "Images/" + icon;

                toggleButton.ImageSource = icon;

                dividingLine.IsVisible = false;
            }
        }

        async void RatingsInfo_Clicked (object sender, EventArgs e)
        {
            // Both the ratings page and the help page are pushed onto the navigation stack, so the
            // back button returns here.
            await Navigation.PushAsync(new RatingScoresPage());
        }

        async void ToolbarItemHelp_Clicked (object sender, EventArgs e)
        {
            await Navigation.PushAsync(new HelpPage("HelpPicks.html"));
        }
    }
}
