/*
 * Code-behind for a page that shows performance evaluations. It creates an EvaluationViewModel in
 * Performance mode, binds it, and passes UI events to it. A toggle or either year picker reloads
 * the data through ReloadAll, which first counts toward an interstitial ad and resets the sort
 * header labels, then awaits the view model's load. Tapping a sort header calls SortPerformance
 * and then draws the arrow from the view model's resulting CurrentSortOrder. Tapping a row's image
 * or name opens a team or conference page built from that row, and a button collapses or expands a
 * stack while remembering its height.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BracketMaster.ViewModels;
using BracketMaster.Models;
using static BracketMaster.ViewModels.EvaluationViewModel;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PerformancePage : SytelinContentPage
    {
        /// <summary>
        /// Serves as the binding context and as the source of PageMode, CurrentSortOrder and
        /// SearchText, which the handlers below read.
        /// </summary>
        private readonly EvaluationViewModel ViewModel;
        private readonly IAdvertInterstitial advertInterstitial;

        /// <summary>
        /// Starts true because the stack is shown expanded; StackHeight holds the last non-zero
        /// height so it can be restored on expand.
        /// </summary>
        private bool ShowStack;
        private double StackHeight;

        /// <summary>
        /// Both counters are static, so views from every instance of this page count together and
        /// the growing threshold lasts for the whole app run.
        /// </summary>
        private static int pageAppearing = 0;
        private static int showAdAfterViews = 5;

        /// <summary>
        /// The trailing spaces separate the name from the ▲ or ▼ arrow that gets appended to it.
        /// </summary>
        private const string TeamLabel = "Teams ";
        private const string ConfLabel = "Conferences ";
        private const string SaveLabel = "Save Mode ";
        private const string PtpLabel = "PTP©";
        private const string BerthsLabel = "Berths";
        private const string AvgSeedLabel = "Avg Seed";

        public PerformancePage()
        {
            // The ad unit id comes from the view model, so Load can only be called after the view
            // model is created below.
            advertInterstitial = DependencyService.Get<IAdvertInterstitial>();
            ShowStack = true;
            InitializeComponent();

            BindingContext = ViewModel = new EvaluationViewModel(EvaluationViewModelType.Performance);
            advertInterstitial.Load(ViewModel.AdInterstitualUnitId);

            SizeChanged += OnPageSizeChanged;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CheckShowAd();
        }

        /// <summary>
        /// Pre-increments and then compares, so with the threshold at 5 the sixth call qualifies.
        /// The count then resets to 0 and the threshold rises to 7, so the next ad needs 8 calls,
        /// then 10, and so on. Both OnAppearing and ReloadAll add to this count.
        /// </summary>
        private void CheckShowAd()
        {
            if (++pageAppearing > showAdAfterViews)
            {
                // Reads the first setter of the app-wide AdvertVisibility style and shows the ad
                // only if that setter targets IsVisible with a true value. The count and threshold
                // still advance when the ad is not shown.
                var adVisibilitySetter = ((Style)Application.Current.Resources["AdvertVisibility"]).Setters[0];
                if (adVisibilitySetter.Property.PropertyName.Equals("IsVisible")
                    && (bool)adVisibilitySetter.Value)
                {
                    advertInterstitial.Show();
                }

                pageAppearing = 0;
                showAdAfterViews += 2;
            }
        }
        
        private void OnPageSizeChanged(object sender, EventArgs args)
        {
            // A collapsed stack's height is not kept, so expanding restores the shown height.
            if (ShowStack)
                StackHeight = CollapsibleStack.Height;
        }

        /// <summary>
        /// Each of these three handlers only calls ReloadAll.
        /// </summary>
        private async void ToggleTwoLabels_Toggled(object sender, EventArgs e)
        {
            await ReloadAll();
        }

        private async void YearsStart_SelectedIndexChanged(object sender, EventArgs e)
        {
            await ReloadAll();
        }

        private async void YearsEnd_SelectedIndexChanged(object sender, EventArgs e)
        {
            await ReloadAll();
        }

        /// <summary>
        /// Resets the labels before loading, so the headers show the default PTP-descending marker
        /// while the new data arrives.
        /// </summary>
        private async System.Threading.Tasks.Task ReloadAll()
        {
            CheckShowAd();
            InitializeSortOrderLabels();
            await ViewModel.ExecuteLoadTourneysCommand();
        }

        /// <summary>
        /// A PageMode that matches none of these cases leaves EntityLabel unchanged. The PTP header
        /// gets ▼ and the other headers lose their arrows.
        /// </summary>
        private void InitializeSortOrderLabels()
        {
            switch (ViewModel.PageMode)
            {
                case EvaluationViewModel.PageModes.Teams:
                    EntityLabel.Text = TeamLabel;
                    break;
                case EvaluationViewModel.PageModes.Confs:
                    EntityLabel.Text = ConfLabel;
                    break;
                case EvaluationViewModel.PageModes.Save:
                    EntityLabel.Text = SaveLabel;
                    break;
            }

            SortPtp.Text = $"{PtpLabel}▼";
            SortBerths.Text = BerthsLabel;
            SortAvgSeed.Text = AvgSeedLabel;
        }

        /// <summary>
        /// Toggles visibility first, then captures the current height. The Height &gt; 0 guard
        /// stops a collapsed, zero-height stack from overwriting the stored value, so expanding
        /// requests the height that was last shown.
        /// </summary>
        private void CollapseExpandButton_Clicked(object sender, EventArgs e)
        {
            ShowStack = !ShowStack;
            CollapsibleStack.IsVisible = ShowStack;

            if (CollapsibleStack.Height > 0)
                StackHeight = CollapsibleStack.Height;

            if (ShowStack)
            {
                CollapsibleStack.HeightRequest = StackHeight;
                string buttonImage = @"ic_expand_more_black_36.png";
                // On UWP the image file is looked up under an Images folder, so the path gets that
                // prefix.
                if (Device.RuntimePlatform == "UWP")
                {
                    buttonImage = $@"Images/{buttonImage}";
                }
                // While the stack is expanded the button shows the expand-more icon, and the
                // collapse branch below shows expand-less.
                toggleButton.ImageSource = buttonImage;
                dividingLine.IsVisible = true;
            }
            else
            {
                CollapsibleStack.HeightRequest = 0;
                string buttonImage = @"ic_expand_less_black_36.png";
                if (Device.RuntimePlatform == "UWP")
                {
                    buttonImage = $@"Images/{buttonImage}";
                }
                toggleButton.ImageSource = buttonImage;
                dividingLine.IsVisible = false;
            }
        }

        private async void OnImageTapped(object sender, EventArgs e)
        {
            // The row's BindingContext is its EntityEvaluation. A null item or an Id of 0 or less
            // makes the comparison false, so nothing is opened.
            var tappedItem = (EntityEvaluation)((Image)sender).BindingContext;
            if (tappedItem?.Id > 0)
            {
                await NavigateToEntity(tappedItem);
            }
        }

        private async void OnNameTapped(object sender, EventArgs e)
        {
            var tappedItem = (EntityEvaluation)((Label)sender).BindingContext;
            if (tappedItem?.Id > 0)
            {
                await NavigateToEntity(tappedItem);
            }
        }

        /// <summary>
        /// Only Teams mode opens a team page. Every other mode, Save included, builds a Conference
        /// from the same fields.
        /// </summary>
        private async System.Threading.Tasks.Task NavigateToEntity(EntityEvaluation entityEvaluation)
        {
            if (ViewModel.PageMode == EvaluationViewModel.PageModes.Teams)
            {
                Team team = new Team
                {
                    Id = entityEvaluation.Id,
                    Name = entityEvaluation.Name,
                    NameShort = entityEvaluation.NameShort,
                    Nickname = entityEvaluation.Nickname,
                    Location = entityEvaluation.Location,
                    IconFile = entityEvaluation.IconFile
                };
                await Navigation.PushAsync(new TeamBirthsPage(new TeamBirthsViewModel(team)));
            }
            else // Conferences
            {
                Conference conf = new Conference
                {
                    Id = entityEvaluation.Id,
                    Name = entityEvaluation.Name,
                    NameShort = entityEvaluation.NameShort,
                    IconFile = entityEvaluation.IconFile
                };
                await Navigation.PushAsync(new ConferenceTeamsPage(new ConferenceTeamsViewModel(conf)));
            }
        }

        /// <summary>
        /// While search text is present, sort taps are ignored and the headers keep their current
        /// text.
        /// </summary>
        private void OnSortTapped(object sender, EventArgs e)
        {
            if (ViewModel.SearchText.Length > 0)
            {
                // Do not search/sort if there is active search text
                return;
            }

            string ascString = $"▲";
            string descString = $"▼";

            var label = sender as Label;
            if (label != null)
            {
                // Reset the label of the current sort order.
                switch (ViewModel.CurrentSortOrder)
                {
                    case SortOrder.Ptp:
                    case SortOrder.PtpAsc:
                        SortPtp.Text = PtpLabel;
                        break;
                    case SortOrder.Entity:
                    case SortOrder.EntityDesc:
                        switch (ViewModel.PageMode)
                        {
                            case EvaluationViewModel.PageModes.Teams:
                                EntityLabel.Text = TeamLabel;
                                break;
                            case EvaluationViewModel.PageModes.Confs:
                                EntityLabel.Text = ConfLabel;
                                break;
                            default:
                                EntityLabel.Text = SaveLabel;
                                break;
                        }
                        break;
                    case SortOrder.Berths:
                    case SortOrder.BerthsAsc:
                        SortBerths.Text = BerthsLabel;
                        break;
                    case SortOrder.AvgSeed:
                    case SortOrder.AvgSeedDesc:
                        SortAvgSeed.Text = AvgSeedLabel;
                        break;
                }

                // The tapped label's StyleId picks the column, and SortRank sorts the same way as
                // SortPtp. SortPerformance receives only the base order, and the arrow then shows
                // whichever direction the view model ended up with.
                switch (label.StyleId)
                {
                    case "SortPtp":
                    case "SortRank":
                        {
                            ViewModel.SortPerformance(SortOrder.Ptp);
                            if (ViewModel.CurrentSortOrder == SortOrder.PtpAsc)
                                SortPtp.Text = PtpLabel + ascString;
                            else
                                SortPtp.Text = PtpLabel + descString;
                        }
                        break;

                    case "EntityLabel":
                        {
                            // Any mode other than Teams or Confs falls back to the Save Mode
                            // label.
                            string entityLabel = SaveLabel;
                            ViewModel.SortPerformance(SortOrder.Entity);
                            if (ViewModel.PageMode == EvaluationViewModel.PageModes.Teams)
                                entityLabel = TeamLabel;
                            else if (ViewModel.PageMode == EvaluationViewModel.PageModes.Confs)
                                entityLabel = ConfLabel;
                            if (ViewModel.CurrentSortOrder == SortOrder.EntityDesc)
                                EntityLabel.Text = entityLabel + descString;
                            else
                                EntityLabel.Text = entityLabel + ascString;
                        }
                        break;

                    case "SortBerths":
                        {
                            ViewModel.SortPerformance(SortOrder.Berths);
                            if (ViewModel.CurrentSortOrder == SortOrder.BerthsAsc)
                                SortBerths.Text = BerthsLabel + ascString;
                            else
                                SortBerths.Text = BerthsLabel + descString;
                        }
                        break;

                    case "SortAvgSeed":
                        {
                            ViewModel.SortPerformance(SortOrder.AvgSeed);
                            if (ViewModel.CurrentSortOrder == SortOrder.AvgSeedDesc)
                                SortAvgSeed.Text = AvgSeedLabel + descString;
                            else
                                SortAvgSeed.Text = AvgSeedLabel + ascString;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Any change to the search text resets the header labels to their defaults.
        /// </summary>
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            InitializeSortOrderLabels();
        }

        private async void ToolbarItemHelp_Clicked(object sender, EventArgs e)
        {
            // Opens a help page that is given the name of the HTML file for this screen.
            await Navigation.PushAsync(new HelpPage("HelpPerformance.html"));
        }
    }
}
