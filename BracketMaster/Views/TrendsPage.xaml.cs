/*
 * Code-behind for a trends page. It builds an EvaluationViewModel in Trends mode as its binding
 * context, and the page's controls drive that view model. The toggle and the two year pickers
 * reload data through ReloadAll. The sort headers re-sort the rows and move a ▲ or ▼ marker
 * between labels. The collapse button hides or restores a stack of controls. Tapping a row's image
 * or name opens a team or conference page. An interstitial ad is shown on a growing interval,
 * counted by static fields that all instances of the page share.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BracketMaster.ViewModels;
using BracketMaster.Models;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TrendsPage : SytelinContentPage
	{
        /// <summary>
        /// Acts as the binding context and supplies PageMode, CurrentSortOrder and SearchText,
        /// which decide label text, sorting and navigation.
        /// </summary>
        private readonly EvaluationViewModel ViewModel;
        /// <summary>
        /// Loaded once in the constructor and shown later by CheckShowAd.
        /// </summary>
        private readonly IAdvertInterstitial advertInterstitial;
        /// <summary>
        /// True while the collapsible stack is expanded; OnPageSizeChanged records the stack height
        /// only while this is true.
        /// </summary>
        private bool ShowStack;
        /// <summary>
        /// Last known height of the expanded stack, reapplied as HeightRequest when the stack is
        /// expanded again.
        /// </summary>
        private double StackHeight;
        const string TeamLabel = "Teams ";
        const string ConfLabel = "Conferences ";
        const string SaveLabel = "Save Mode";
        const string BestLabel = "BEST©";
        const string ChampionsLabel = "Cham- pions";
        const string FinalFoursLabel = "Final Fours";
        /// <summary>
        /// Static, so the count carries across every TrendsPage instance; it counts CheckShowAd
        /// calls since the last ad turn.
        /// </summary>
        private static int pageAppearing = 0;
        /// <summary>
        /// Threshold that pageAppearing must exceed; it grows by 2 after each ad turn, so ads come
        /// further apart.
        /// </summary>
        private static int showAdAfterViews = 0;

        public TrendsPage()
        {
            // Resolved before InitializeComponent because the Load call below needs the instance.
            advertInterstitial = DependencyService.Get<IAdvertInterstitial>();
            ShowStack = true;

            InitializeComponent();

            // The view model must exist before Load, because it supplies the ad unit id.
            BindingContext = ViewModel = new EvaluationViewModel(EvaluationViewModel.EvaluationViewModelType.Trends);

            advertInterstitial.Load(ViewModel.AdInterstitualUnitId);

            // Lets the page capture the stack's laid-out height so a later expand can restore it.
            SizeChanged += OnPageSizeChanged;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            CheckShowAd();
        }

        private void CheckShowAd()
        {
            // Example from a fresh start: the first call makes 1 > 0, so an ad turn occurs and the
            // threshold becomes 2. Calls two and three reach 1 and 2, which are not above 2. Call
            // four reaches 3, giving the next turn, and the threshold becomes 4. The turn after
            // that lands on call nine. OnAppearing and ReloadAll both count.
            if (++pageAppearing > showAdAfterViews)
            {
                // The ad is shown only if the first setter of the app's AdvertVisibility style
                // targets IsVisible with the value true. The counter below resets even when no ad
                // is shown.
                var setter = ((Style)Application.Current.Resources["AdvertVisibility"]).Setters[0];

                if (setter.Property.PropertyName.Equals("IsVisible") && (bool)setter.Value)
                {
                    advertInterstitial.Show();
                }

                pageAppearing = 0;
                showAdAfterViews += 2;
            }
        }

        void OnPageSizeChanged(object sender, EventArgs args)
        {
            // This keeps the stack's measured height so that it can be restored after the area has
            // been collapsed; a collapsed stack's height is not kept.
            if (ShowStack)
                StackHeight = CollapsibleStack.Height;
        }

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
        /// Order matters: the ad check runs first, then the headers return to their default labels,
        /// and only then are the tourneys reloaded.
        /// </summary>
        private async Task ReloadAll()
        {
            CheckShowAd();
            InitializeSortOrderLabels();
            await ViewModel.ExecuteLoadTourneysCommand();
        }

        /// <summary>
        /// The switch has no default, so a mode other than Teams, Confs or Save leaves EntityLabel
        /// unchanged. Best always gets the ▼ marker here, and the other two headers get none.
        /// </summary>
        private void InitializeSortOrderLabels()
        {
            switch (ViewModel.PageMode)
            {
                case (EvaluationViewModel.PageModes.Teams):
                    EntityLabel.Text = TeamLabel;
                    break;
                case (EvaluationViewModel.PageModes.Confs):
                    EntityLabel.Text = ConfLabel;
                    break;
                case (EvaluationViewModel.PageModes.Save):
                    EntityLabel.Text = SaveLabel;
                    break;
            }

            SortBest.Text = $"{BestLabel}▼";
            SortChampions.Text = $"{ChampionsLabel}";
            SortFinalFours.Text = $"{FinalFoursLabel}";
        }

        private void TimeDecline_CheckBoxCheckedChanged(object sender, EventArgs e)
        {
            // The null-conditional makes a null list compare false, so nothing is recomputed until
            // data exists. The view model's three steps run in this fixed order.
            if (ViewModel.EntityEvaluation?.Count > 0)
            {
                InitializeSortOrderLabels();
                ViewModel.Initialize();
                ViewModel.CalculateStats();
                ViewModel.PrepareResultDisplay();
            }
        }

        /// <summary>
        /// Flips the stack between shown and collapsed. Before collapsing, a positive current
        /// height is saved so that expanding can request the same height again.
        /// </summary>
        private void CollapseExpandButton_Clicked(object sender, EventArgs e)
        {
            ShowStack = !ShowStack;
            CollapsibleStack.IsVisible = ShowStack;

            if (CollapsibleStack.Height > 0)
            {
                StackHeight = CollapsibleStack.Height;
            }

            if (ShowStack)
            {
                CollapsibleStack.HeightRequest = StackHeight;
                var buttonImage = "ic_expand_more_black_36.png";
                // On UWP the image is looked up under an Images folder, so the path gets that
                // prefix.
                if (Device.RuntimePlatform == Device.UWP)
                {
                    buttonImage = $"Images/{buttonImage}";
                }
                toggleButton.ImageSource = buttonImage;
                dividingLine.IsVisible = true;
            }
            else
            {
                // Collapsing forces a zero height request as well as hiding the stack; the
                // dividing line is hidden with it.
                CollapsibleStack.HeightRequest = 0;
                var buttonImage = "ic_expand_less_black_36.png";
                if (Device.RuntimePlatform == Device.UWP)
                {
                    buttonImage = $"Images/{buttonImage}";
                }
                toggleButton.ImageSource = buttonImage;
                dividingLine.IsVisible = false;
            }
        }

        private async void OnImageTapped(object sender, EventArgs e)
        {
            // The tapped image's BindingContext is the row's EntityEvaluation. A null context or a
            // non-positive Id skips navigation.
            var entityEvaluation = (EntityEvaluation)((Image)sender).BindingContext;

            if (entityEvaluation?.Id > 0)
            {
                await NavigateToEntity(entityEvaluation);
            }
        }

        private async void OnNameTapped(object sender, EventArgs e)
        {
            var entityEvaluation = (EntityEvaluation)((Label)sender).BindingContext;

            if (entityEvaluation?.Id > 0)
            {
                await NavigateToEntity(entityEvaluation);
            }
        }

        /// <summary>
        /// Only Teams mode opens a team page. Any other mode, including Save, builds a Conference
        /// from the same row fields and opens ConferenceTeamsPage.
        /// </summary>
        private async Task NavigateToEntity(EntityEvaluation entityEvaluation)
        {
            if (ViewModel.PageMode == EvaluationViewModel.PageModes.Teams)
            {
                await Navigation.PushAsync(new TeamBirthsPage(new TeamBirthsViewModel(new Team()
                {
                    Id = entityEvaluation.Id,
                    Name = entityEvaluation.Name,
                    NameShort = entityEvaluation.NameShort,
                    Nickname = entityEvaluation.Nickname,
                    Location = entityEvaluation.Location,
                    IconFile = entityEvaluation.IconFile
                })));
            }
            else
            {
                await Navigation.PushAsync(new ConferenceTeamsPage(new ConferenceTeamsViewModel(new Conference()
                {
                    Id = entityEvaluation.Id,
                    Name = entityEvaluation.Name,
                    NameShort = entityEvaluation.NameShort,
                    IconFile = entityEvaluation.IconFile
                })));
            }
        }

        private void OnSortTapped(object sender, EventArgs e)
        {
            // Header taps do nothing while search text is present.
            if (ViewModel.SearchText.Length > 0)
            {
                return;
            }

            var sortAscendingText = $"▲";
            var sortDescendingText = $"▼";

            if (sender is Label label)
            {
                // First pass strips the arrow from whichever header holds the current sort, so
                // only the header tapped below ends up with a marker.
                switch (ViewModel.CurrentSortOrder)
                {
                    case EvaluationViewModel.SortOrder.Best:
                    case EvaluationViewModel.SortOrder.BestAsc:
                        SortBest.Text = $"{BestLabel}";
                        break;
                    case EvaluationViewModel.SortOrder.Entity:
                    case EvaluationViewModel.SortOrder.EntityDesc:
                        if (ViewModel.PageMode == EvaluationViewModel.PageModes.Teams)
                        {
                            EntityLabel.Text = $"{TeamLabel}";
                        }
                        else if (ViewModel.PageMode == EvaluationViewModel.PageModes.Confs)
                        {
                            EntityLabel.Text = $"{ConfLabel}";
                        }
                        else
                        {
                            EntityLabel.Text = $"{SaveLabel}";
                        }
                        break;
                    case EvaluationViewModel.SortOrder.Champions:
                    case EvaluationViewModel.SortOrder.ChampionsAsc:
                        SortChampions.Text = $"{ChampionsLabel}";
                        break;
                    case EvaluationViewModel.SortOrder.FinalFours:
                    case EvaluationViewModel.SortOrder.FinalFoursAsc:
                        SortFinalFours.Text = $"{FinalFoursLabel}";
                        break;
                }

                // Second pass applies the new sort and sets the arrow from the resulting
                // CurrentSortOrder. Example: tapping SortChampions while sorted by Best clears
                // Best's arrow. The code then calls SortTrends(Champions) and shows ▲ if the order
                // became ChampionsAsc, otherwise ▼.
                switch (label.StyleId)
                {
                    case ("EntityLabel"):
                        // The entity column uses SortPerformance, while the other columns use
                        // SortTrends. Its arrow logic is inverted: only EntityDesc gets ▼, and
                        // every other result gets ▲.
                        ViewModel.SortPerformance(EvaluationViewModel.SortOrder.Entity);
                        var text = SaveLabel;
                        if (ViewModel.PageMode == EvaluationViewModel.PageModes.Teams)
                        {
                            text = TeamLabel;
                        }
                        else if (ViewModel.PageMode == EvaluationViewModel.PageModes.Confs)
                        {
                            text = ConfLabel;
                        }

                        if (ViewModel.CurrentSortOrder == EvaluationViewModel.SortOrder.EntityDesc)
                        {
                            EntityLabel.Text = $"{text}{sortDescendingText}";
                        }
                        else
                        {
                            EntityLabel.Text = $"{text}{sortAscendingText}";
                        }
                        break;
                    case ("SortBest"):
                    // A tap on SortRank is handled exactly like a tap on SortBest.
                    case ("SortRank"):
                        ViewModel.SortTrends(EvaluationViewModel.SortOrder.Best);
                        if (ViewModel.CurrentSortOrder == EvaluationViewModel.SortOrder.BestAsc)
                        {
                            SortBest.Text = $"{BestLabel}{sortAscendingText}";
                        }
                        else
                        {
                            SortBest.Text = $"{BestLabel}{sortDescendingText}";
                        }
                        break;
                    case ("SortChampions"):
                        ViewModel.SortTrends(EvaluationViewModel.SortOrder.Champions);
                        if (ViewModel.CurrentSortOrder == EvaluationViewModel.SortOrder.ChampionsAsc)
                        {
                            SortChampions.Text = $"{ChampionsLabel}{sortAscendingText}";
                        }
                        else
                        {
                            SortChampions.Text = $"{ChampionsLabel}{sortDescendingText}";
                        }
                        break;
                    case ("SortFinalFours"):
                        ViewModel.SortTrends(EvaluationViewModel.SortOrder.FinalFours);
                        if (ViewModel.CurrentSortOrder == EvaluationViewModel.SortOrder.FinalFoursAsc)
                        {
                            SortFinalFours.Text = $"{FinalFoursLabel}{sortAscendingText}";
                        }
                        else
                        {
                            SortFinalFours.Text = $"{FinalFoursLabel}{sortDescendingText}";
                        }
                        break;
                }
            }
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only the header labels are reset here; no sort is requested from the view model.
            InitializeSortOrderLabels();
        }

        private async void ToolbarItemHelp_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new HelpPage("HelpTrends.html"));
        }
    }
}
