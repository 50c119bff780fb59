/*
 * Code-behind for the bracket simulation page, passing UI events to a PicksViewModel built in Sim
 * mode. After each load, new bracket or simulation, it pushes the view model's TourneyYear and a
 * focal game into bracketView and refreshes it. Save and Delete are enabled or disabled by
 * comparing the entry text with CurrentPickFileName. Page resizing and the collapse toggle share
 * PageHeight, StackHeight and BracketHeight, so the bracket gets whatever height the controls
 * leave. A static view counter, checked when the page appears and on several actions, decides when
 * to show an interstitial ad.
 */
using System;
using BracketMaster.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SimPage : SytelinContentPage
    {
        /// <summary>
        /// Created once in the constructor and used as the BindingContext, so the XAML bindings and
        /// these handlers work on the same instance.
        /// </summary>
        private readonly PicksViewModel viewModel;
        readonly IAdvertInterstitial advertInterstitial;
        /// <summary>
        /// Name of the last bracket loaded, created or saved; PicksName_EntryCompleted compares the
        /// typed name against it to decide whether Save turns on.
        /// </summary>
        string CurrentPickFileName = string.Empty;

        /// <summary>
        /// True while CollapsibleStack is shown; CollapseExpandButton_Clicked toggles it and
        /// OnPageSizeChanged reads it to pick a height formula.
        /// </summary>
        private bool ShowStack = true;
        private double PageHeight;
        private double StackHeight;
        private double BracketHeight;
        /// <summary>
        /// Both counters are static, so every SimPage instance shares them. Example: the threshold
        /// starts at 9, so the tenth CheckShowAd call shows the ad, resets the counter to 0 and
        /// raises the threshold to 10, and the next ad comes eleven calls later.
        /// </summary>
        private static int pageAppearing = 0;          // number of times page has appeared
        private static int showAdAfterViews = 9;      // show ad on this page after this number views

        public SimPage()
        {
            advertInterstitial = DependencyService.Get<IAdvertInterstitial>();
            InitializeComponent();
            this.SaveButton.IsEnabled = false;
            BindingContext = viewModel = new PicksViewModel(PicksViewModel.PicksViewModelType.Sim);
            // Loading has to wait until the view model exists, because the ad unit id comes from
            // it.
            advertInterstitial.Load(viewModel.AdInterstitualUnitId);
            bracketView.TourneyYear = viewModel.TourneyYear;
            // The focal game starts as the first game of TeamBirth; the same assignment is
            // repeated after every load and every new bracket.
            bracketView.FocalTeamRound = viewModel.TourneyYear.TeamBirth.Games[0].Round;
            bracketView.FocalTeamGameIdx = viewModel.TourneyYear.TeamBirth.Games[0].RoundGameIdx;
            bracketView.ShowPickCntrl = false;
            SizeChanged += OnPageSizeChanged;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            CheckShowAd();
            // A zero Seed1Id in R6G1 is taken to mean the bracket has not been filled in yet.
            if (viewModel.R6G1.Seed1Id == 0)
            {
                // creating new bracket so enable Save and disable Delete
                SaveButton.IsEnabled = true;
                DeleteButton.IsEnabled = false;
                viewModel.LoadPickFilesCommand.Execute(null);
            }
            else
            {
                // displaying an existing bracket
                await viewModel.RefreshPickFiles();
            }
        }
                
        /// <summary>
        /// The counter is incremented before the comparison. Once it passes the threshold, the
        /// counter resets and the threshold grows by one whether or not the ad is shown, so ads
        /// come further apart over time.
        /// </summary>
        private void CheckShowAd()
        {
            if (++pageAppearing > showAdAfterViews)
            {
                // Requires an "AdvertVisibility" Style in the application resources with at least
                // one setter; the ad shows only if that first setter sets IsVisible to true.
                Setter vis = ((Style)Application.Current.Resources["AdvertVisibility"]).Setters[0];
                if (vis.Property.PropertyName.Equals("IsVisible") && (bool)vis.Value)
                {
                    advertInterstitial.Show();
                }
                pageAppearing = 0;
                showAdAfterViews++;
            }
        }


        private void OnPageSizeChanged(object sender, EventArgs args)
        {
            PageHeight = this.Height;
            // A collapsed stack's height is not kept, so expanding restores the shown height.
            if (ShowStack)
                StackHeight = this.CollapsibleStack.Height;
            // Bracket gets whatever height is left below the controls, toggle button and divider
            // (only the toggle button while collapsed).
            // Example: page 700, stack 150, toggle 24, line 1 gives 525, or 505 on iOS.
            BracketHeight = ShowStack ? PageHeight - StackHeight - toggleButton.Height - dividingLine.Height : PageHeight - toggleButton.Height;
            if (Device.RuntimePlatform == Device.iOS)
            {
                // adjust for status bar
                BracketHeight -= 20;
            }
            this.bracketView.HeightRequest = BracketHeight;
            // Below 362 units of width, the two sim buttons are stacked vertically with tighter
            // spacing; the font size is 12 in both layouts.
            if (this.Width < 362)
            {
                SimButtonStack.Orientation = StackOrientation.Vertical;
                SimButtonStack.Spacing = 2;
                SimRoundButton.FontSize = 12;
                SimAllButton.FontSize = 12;
            }
            else
            {
                SimButtonStack.Orientation = StackOrientation.Horizontal;
                SimButtonStack.Spacing = 5;
                SimRoundButton.FontSize = 12;
                SimAllButton.FontSize = 12;
            }
        }

        /// <summary>
        /// Three outcomes: a new, non-empty name is recorded and turns on both Save and Delete; an
        /// unchanged name turns on only Delete and leaves Save as it was; an empty name turns both
        /// off. Example: current "A", typed " B " becomes "B" and enables Save.
        /// </summary>
        void PicksName_EntryCompleted(object sender, EventArgs e)
        {
            // Trimming first means a name made only of spaces counts as empty.
            PicksName.Text = PicksName.Text.Trim();
            if (PicksName.Text.Length > 0 && !PicksName.Text.Equals(this.CurrentPickFileName))
            {
                this.CurrentPickFileName = PicksName.Text;
                this.SaveButton.IsEnabled = true;
                DeleteButton.IsEnabled = true;
            }
            else if (PicksName.Text.Length > 0)
            {
                this.DeleteButton.IsEnabled = true;
            }
            else
            {
                this.SaveButton.IsEnabled = false;
                DeleteButton.IsEnabled = false;
            }
        }

        async void PickFileNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 means nothing is selected, so nothing is loaded.
            if (viewModel.SelectedPickFileName != -1)
            {
                // Save is turned off because freshly loaded picks match what is stored.
                this.SaveButton.IsEnabled = false;
                DeleteButton.IsEnabled = true;
                await viewModel.LoadPickFilePicks();
                CurrentPickFileName = viewModel.NewPickFileName;
                viewModel.CalculateScore();
                bracketView.TourneyYear = viewModel.TourneyYear;
                bracketView.FocalTeamRound = viewModel.TourneyYear.TeamBirth.Games[0].Round;
                bracketView.FocalTeamGameIdx = viewModel.TourneyYear.TeamBirth.Games[0].RoundGameIdx;
                bracketView.SetFocalGame();
                // A positive Seed1Score in R1G1 while the focus is on round 1 is treated as round
                // one already having results, so simulating a round is disabled.
                if (bracketView.FocalTeamRound == 1 && viewModel.R1G1.Seed1Score > 0)
                {
                    SimRoundButton.IsEnabled = false;
                }
                else
                {
                    SimRoundButton.IsEnabled = true;
                }
                bracketView.RefreshGrid();
            }
        }

        /// <summary>
        /// Also called with null arguments from the Delete and year handlers. It rebuilds the view
        /// model for the selected year, creates an empty bracket and resets the bracket view's
        /// focus.
        /// </summary>
        async void NewButton_Clicked(object sender, EventArgs e)
        {
            this.SaveButton.IsEnabled = true;
            DeleteButton.IsEnabled = false;
            SimRoundButton.IsEnabled = true;
            CheckShowAd();
            viewModel.Initialize(viewModel.Years[viewModel.SelectedYearIdx]);
            await viewModel.CreateNewBracket();
            CurrentPickFileName = viewModel.NewPickFileName;
            bracketView.TourneyYear = viewModel.TourneyYear;
            bracketView.FocalTeamRound = viewModel.TourneyYear.TeamBirth.Games[0].Round;
            bracketView.FocalTeamGameIdx = viewModel.TourneyYear.TeamBirth.Games[0].RoundGameIdx;
            bracketView.SetFocalGame();
            bracketView.RefreshGrid();
        }

        /// <summary>
        /// Buttons change only when the save reports success; on failure Save stays enabled so the
        /// user can try again.
        /// </summary>
        async void SaveButton_Clicked(object sender, EventArgs e)
        {
            if (PicksName.Text.Length > 0)
            {
                bool success = await viewModel.SavePicks();
                if (success)
                {
                    CurrentPickFileName = viewModel.NewPickFileName;
                    this.SaveButton.IsEnabled = false;
                    this.DeleteButton.IsEnabled = true;
                }
            }
            else
            {
                // should never get here
                this.SaveButton.IsEnabled = false;
                DeleteButton.IsEnabled = false;
            }
        }

        async void DeleteButton_Clicked(object sender, EventArgs e)
        {
            if (PicksName.Text.Length > 0)
            {
                // After a successful delete, a new bracket is started only when no files remain.
                // If the delete fails, the first listed file's name goes into the entry, or a new
                // bracket is started when the list is empty.
                if (await viewModel.DeletePickFile())
                {
                    if (viewModel.PickFileNames.Count == 0)
                    {
                        NewButton_Clicked(this, null);
                    }
                }
                else if (viewModel.PickFileNames.Count > 0)
                {
                    viewModel.SelectedPickFileName = 0;
                    PicksName.Text = viewModel.PickFileNames[viewModel.SelectedPickFileName];
                }
                else
                {
                    NewButton_Clicked(this, null);
                }
            }
            else
            {
                // should never get here
                this.SaveButton.IsEnabled = false;
                DeleteButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Save is enabled before simulating, since any simulated round changes the picks.
        /// </summary>
        async void SimRoundButton_Clicked(object sender, EventArgs e)
        {
            CheckShowAd();
            if (PicksName.Text.Length>0)
            {
                // game has been changed
                this.SaveButton.IsEnabled = true;
            }
            // The focus moves to the first game of LastRoundSimmed. A value of 0 moves it to round
            // 1 and disables the button, which is taken as no rounds being left. Example: 3
            // focuses round 3, game 0.
            if (await viewModel.SimRound())
            {
                if (viewModel.LastRoundSimmed > 0)
                {
                    bracketView.FocalTeamRound = viewModel.LastRoundSimmed;
                }
                else
                {
                    bracketView.FocalTeamRound = 1;
                }
                bracketView.FocalTeamGameIdx = 0;
                bracketView.SetFocalGame();
                bracketView.RefreshGrid();
                if (viewModel.LastRoundSimmed == 0)
                {
                    SimRoundButton.IsEnabled = false;
                }
            }
        }

        async void SimAllButton_Clicked(object sender, EventArgs e)
        {
            CheckShowAd();
            if (PicksName.Text.Length > 0)
            {
                // game has been changed
                this.SaveButton.IsEnabled = true;
            }
            // Once everything is simulated, the focus returns to round 1, game 0, and single-round
            // simulation is turned off.
            if (await viewModel.SimAll())
            {
                bracketView.FocalTeamRound = 1;
                bracketView.FocalTeamGameIdx = 0;
                bracketView.SetFocalGame();
                bracketView.RefreshGrid();
                SimRoundButton.IsEnabled = false;
            }
        }

        void Year_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only a year different from the loaded TourneyYear starts a new bracket; choosing the
            // same year again does nothing.
            if (viewModel.Years[viewModel.SelectedYearIdx] != viewModel.TourneyYear.Year)
            {
                NewButton_Clicked(this, null);
            }
        }

        async void DisplayMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 means no display method is chosen, so no ad check or change happens.
            if (viewModel.SelectedDisplayMethod>-1)
            {
                CheckShowAd();
                await viewModel.ChangeDisplayMethod();
            }
        }

        /// <summary>
        /// Flips visibility first, then keeps any positive Height as StackHeight so expanding can
        /// restore it. Expanding uses the same height formula as OnPageSizeChanged; collapsing
        /// gives the bracket everything except the toggle button. The "more" icon shows while
        /// expanded, and UWP needs an Images/ prefix on the icon path.
        /// </summary>
        private void CollapseExpandButton_Clicked(object sender, EventArgs e)
        {
            ShowStack = !ShowStack;
            CollapsibleStack.IsVisible = ShowStack;
            if (CollapsibleStack.Height>0)
            {
                StackHeight = CollapsibleStack.Height;
            }
            if (ShowStack)
            {
                CollapsibleStack.HeightRequest = StackHeight;
                BracketHeight = PageHeight - StackHeight - toggleButton.Height - dividingLine.Height;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // adjust for status bar
                    BracketHeight -= 20;
                }
                this.bracketView.HeightRequest = BracketHeight;
                string source = "ic_expand_more_black_36.png";
                if (Device.RuntimePlatform==Device.UWP)
                {
                    source = $"Images/{source}";
                }
                toggleButton.ImageSource = source;
                dividingLine.IsVisible = true;
            }
            else
            {
                // A zero request removes the stack's space while it is hidden.
                CollapsibleStack.HeightRequest = 0;
                BracketHeight = PageHeight - toggleButton.Height;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // adjust for status bar
                    BracketHeight -= 20;
                }
                bracketView.HeightRequest = BracketHeight;
                string source = "ic_expand_less_black_36.png";
                if (Device.RuntimePlatform == Device.UWP)
                {
                    source = $"Images/{source}";
                }
                toggleButton.ImageSource = source;
                dividingLine.IsVisible = false;
            }            
        }

        /// <summary>
        /// Pushes the help page for this screen onto the navigation stack, so going back returns
        /// here.
        /// </summary>
        async void ToolbarItemHelp_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new HelpPage($"HelpSim.html"));
        }

    }
}
