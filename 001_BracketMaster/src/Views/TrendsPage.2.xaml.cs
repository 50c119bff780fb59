using BracketMaster.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Diagnostics;

[assembly: Xamarin.Forms.Dependency(typeof(BracketMaster.AdMobAds))] // Needed for Ads to work

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrendsPage : SytelinContentPage
    {  
        /// <summary>
        /// Static, so the saved checkbox state is shared by every instance of this page and
        /// survives leaving and reopening it.
        /// </summary>
        static bool prevTimeDecline = false; 

        private StackLayout CollapsibleStack;
        private Button toggleButton;
        private BoxView dividingLine;
        private Label SortRank;
        private Label EntityLabel;
        private Label SortBest;
        private Label SortChampions;
        private Label SortFinalFours;

        public TrendsPage()
        {

            InitializeComponent();

            InitializeDataContent();

            SetToggleAllCollapseTapped();

            SetCollapseExpandButtonStatic();

            DebugInfo.BuildInformation info = MainPage.GetBuildInfo();
            Debug.WriteLine("DEVICE HERE build: " + info.buildNumberMM + " ver: " + info.currentVersion + " last chg: " + info.timeOfLastChange.Date  + " current date: " + DateTime.Now.Date);
            if (Device.RuntimePlatform == Device.Android)
            {
                // Ads are shown only when a build number is known and today is not later than the
                // date of last change; after that date the banner never gets an ad unit id.
                if (info.buildNumberMM != "?" && DateTime.Now.Date <= info.timeOfLastChange.Date)
                {
                    ((EvaluationViewModel)BindingContext).AdUnitId = "ca-app-pub-0000000000000000/0000000000";
                    ((EvaluationViewModel)BindingContext).AllowAdvert = true;
                }
            }
            // No adverts for Win/desktop version   

            ((EvaluationViewModel)this.BindingContext).PropertyChanged += EvaluationViewModel_PropertyChanged;
        }

        private void InitializeComponent()
        {
            bool isAndroid = Device.RuntimePlatform == Device.Android;
            bool isUwp = Device.RuntimePlatform == Device.UWP;

            this.SetBinding(TitleProperty, "Title");

            ToolbarItem helpItem = new ToolbarItem
            {
                Text = "Help",
                IconImageSource = isUwp ? "Images/ic_help_white_24.png" : "ic_help_white_24.png"
            };
            helpItem.Clicked += ToolbarItemHelp_Clicked;
            ToolbarItems.Add(helpItem);

            Resources = new ResourceDictionary
            {
                new Style(typeof(StackLayout))
                {
                    Setters =
                    {
                        new Setter { Property = VisualElement.StyleProperty, Value = new Xamarin.Forms.Internals.DynamicResource("StackLayoutRes") }
                    }
                },
                new Style(typeof(ListView))
                {
                    Setters =
                    {
                        new Setter { Property = VisualElement.StyleProperty, Value = new Xamarin.Forms.Internals.DynamicResource("ListViewRes") }
                    }
                },
                new Style(typeof(Label))
                {
                    Setters =
                    {
                        new Setter { Property = VisualElement.StyleProperty, Value = new Xamarin.Forms.Internals.DynamicResource("LabelFontRes") },
                        new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.TailTruncation }
                    }
                },
                new Style(typeof(Button))
                {
                    Setters =
                    {
                        new Setter { Property = VisualElement.StyleProperty, Value = new Xamarin.Forms.Internals.DynamicResource("ButtonFontRes") },
                        new Setter { Property = Button.FontSizeProperty, Value = 12d }
                    }
                },
                new Style(typeof(Picker))
                {
                    Setters =
                    {
                        new Setter { Property = VisualElement.StyleProperty, Value = new Xamarin.Forms.Internals.DynamicResource("PickerFontRes") }
                    }
                },
                new Style(typeof(Image))
                {
                    Setters =
                    {
                        new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                        new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                        new Setter { Property = VisualElement.HeightRequestProperty, Value = 24d },
                        new Setter { Property = Image.AspectProperty, Value = Aspect.AspectFit },
                        new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White }
                    }
                }
            };

            // Year range and options
            Grid yearsGrid = new Grid
            {
                Padding = isAndroid ? new Thickness(5, 0, 5, 0) : new Thickness(5, 2, 5, 2),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 4,
                ColumnSpacing = 4
            };
            yearsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(22) });
            yearsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(38) });
            yearsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            yearsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(isAndroid ? 82 : 78) });
            yearsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(isAndroid ? 82 : 78) });
            yearsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            yearsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(28) });
            yearsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(isUwp ? 120 : 100) });

            yearsGrid.Children.Add(new Label { Text = "Early Year", HorizontalOptions = LayoutOptions.Center }, 0, 0);

            Picker yearsEndPicker = new Picker
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = isUwp ? 76 : 56
            };
            yearsEndPicker.SetBinding(Picker.ItemsSourceProperty, "YearsEnd");
            yearsEndPicker.SetBinding(Picker.SelectedIndexProperty, "SelectedYearEndIdx");
            yearsEndPicker.SelectedIndexChanged += YearsEnd_SelectedIndexChanged;
            yearsGrid.Children.Add(yearsEndPicker, 0, 1);

            yearsGrid.Children.Add(new Label { Text = "Late Year", HorizontalOptions = LayoutOptions.Center }, 1, 0);

            Picker yearsStartPicker = new Picker
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = isUwp ? 76 : 56
            };
            yearsStartPicker.SetBinding(Picker.ItemsSourceProperty, "YearsStart");
            yearsStartPicker.SetBinding(Picker.SelectedIndexProperty, "SelectedYearStartIdx");
            yearsStartPicker.SelectedIndexChanged += YearsStart_SelectedIndexChanged;
            yearsGrid.Children.Add(yearsStartPicker, 1, 1);

            CheckBox timeDeclineCheckBox = new CheckBox { VerticalOptions = LayoutOptions.Center };
            timeDeclineCheckBox.SetBinding(CheckBox.IsCheckedProperty, "TimeDecline");
            timeDeclineCheckBox.CheckedChanged += TimeDecline_CheckBoxCheckedChanged;
            VisualStateGroup commonStates = new VisualStateGroup { Name = "CommonStates" };
            commonStates.States.Add(new VisualState
            {
                Name = "Normal",
                Setters = { new Setter { Property = CheckBox.ColorProperty, Value = Color.Black } }
            });
            commonStates.States.Add(new VisualState
            {
                Name = "IsChecked",
                Setters = { new Setter { Property = CheckBox.ColorProperty, Value = Color.FromHex("#03AF9B") } }
            });
            VisualStateManager.GetVisualStateGroups(timeDeclineCheckBox).Add(commonStates);
            yearsGrid.Children.Add(timeDeclineCheckBox, 3, 4, 0, 2);

            Label timeDeclineLabel = new Label
            {
                Text = "Reduce older years weight",
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalOptions = LayoutOptions.Center
            };
            yearsGrid.Children.Add(timeDeclineLabel, 4, 5, 0, 2);

            ToggleTwoLabels teamsOrConfsToggle = new ToggleTwoLabels
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            teamsOrConfsToggle.SetValue(ToggleTwoLabels.TextOnProperty, "Teams");
            teamsOrConfsToggle.SetValue(ToggleTwoLabels.TextOffProperty, "Conferences");
            teamsOrConfsToggle.SetBinding(ToggleTwoLabels.IsToggledProperty, "ToggleTeamsOrConfs");
            teamsOrConfsToggle.Toggled += ToggleTwoLabels_Toggled;
            yearsGrid.Children.Add(teamsOrConfsToggle, 0, 5, 2, 3);

            CollapsibleStack = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0),
                Orientation = StackOrientation.Horizontal
            };
            CollapsibleStack.Children.Add(yearsGrid);

            toggleButton = new Button
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 24,
                ImageSource = isUwp ? "Images/ic_expand_more_black_36.png" : "ic_expand_more_black_36.png"
            };
            toggleButton.Clicked += CollapseExpandButton_Clicked;

            dividingLine = new BoxView
            {
                BackgroundColor = Color.FromHex("#101010"),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill
            };

            // Search, sort header and results
            SearchBar searchBar = new SearchBar
            {
                Placeholder = "Search Name, Nickname, Abbrev.",
                FontSize = 16
            };
            searchBar.SetBinding(SearchBar.TextProperty, "SearchText");
            searchBar.TextChanged += SearchBar_TextChanged;

            Grid headerGrid = new Grid
            {
                Padding = new Thickness(5, 2, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                RowSpacing = 0,
                ColumnSpacing = 4,
                BackgroundColor = Color.White
            };
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(isAndroid ? 42 : 38) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(26) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(isAndroid ? 172 : 166) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(isAndroid ? 76 : 66) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(isAndroid ? 76 : 66) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(isAndroid ? 78 : 68) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(22) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(22) });

            void AddSortTap(View view)
            {
                TapGestureRecognizer tap = new TapGestureRecognizer();
                tap.Tapped += OnSortTapped;
                view.GestureRecognizers.Add(tap);
            }

            SortRank = new Label { Text = "Rank", HorizontalTextAlignment = TextAlignment.Center };
            AddSortTap(SortRank);
            headerGrid.Children.Add(SortRank, 0, 1);

            EntityLabel = new Label { Text = "Team" };
            AddSortTap(EntityLabel);
            headerGrid.Children.Add(EntityLabel, 2, 1);

            SortBest = new Label { Text = "BEST©▼", HorizontalTextAlignment = TextAlignment.Center };
            AddSortTap(SortBest);
            headerGrid.Children.Add(SortBest, 3, 1);

            SortChampions = new Label
            {
                Text = ChampionsLabel,
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center
            };
            AddSortTap(SortChampions);
            headerGrid.Children.Add(SortChampions, 4, 5, 0, 2);

            SortFinalFours = new Label
            {
                Text = FinalFoursLabel,
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center
            };
            AddSortTap(SortFinalFours);
            headerGrid.Children.Add(SortFinalFours, 5, 6, 0, 2);

            ListView entityListView = new ListView(ListViewCachingStrategy.RecycleElement) { HasUnevenRows = true };
            entityListView.SetBinding(ListView.ItemsSourceProperty, "EntityEvaluation");

            StackLayout scrollStack = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0,
                Orientation = StackOrientation.Vertical
            };
            scrollStack.Children.Add(searchBar);
            scrollStack.Children.Add(headerGrid);
            scrollStack.Children.Add(entityListView);

            ScrollView scrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Both,
                Content = scrollStack
            };

            MarcTron.Plugin.Controls.MTAdView adView = new MarcTron.Plugin.Controls.MTAdView();
            adView.SetBinding(MarcTron.Plugin.Controls.MTAdView.AdsIdProperty, "AdUnitId");
            adView.SetDynamicResource(VisualElement.StyleProperty, "AdvertVisibility");

            StackLayout rootStack = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            rootStack.Children.Add(CollapsibleStack);
            rootStack.Children.Add(toggleButton);
            rootStack.Children.Add(dividingLine);
            rootStack.Children.Add(scrollView);
            rootStack.Children.Add(adView);

            Content = rootStack;
        }

        private void EvaluationViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ToggleTeamsOrConfs":
                    // Conferences are computed on demand the first time the view switches to them
                    // and the list is empty, so later toggles reuse the list.
                    if (((EvaluationViewModel)BindingContext).ToggleTeamsOrConfs &&
                        ((EvaluationViewModel)BindingContext).ConferenceList.Count == 0)
                        CalcConferences();
                    break;
            }

        }

        public async void SortBy(string sortID)
        {
            int stat = ((EvaluationViewModel)this.BindingContext).UpdateSortByID(sortID);
            if (((EvaluationViewModel)this.BindingContext).ToggleTeamsOrConfs)
            {
                // UpdateSortByID returns a status; 1 and 2 mean the requested column cannot be
                // sorted in the current view, and any other value needs no message.
                switch (stat)
                {
                    case 2:  // Rank descending, deselect previously selected
                        await DisplayAlert("No Sorting","Cannot sort by 'Rank', not applicable", "Ok");
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (stat)
                {
                    case 1:  // Team descending
                        await DisplayAlert("No Sorting", "Cannot sort by 'Team Name', not applicable", "Ok");
                        break;
                    case 2:  // Rank descending
                        await DisplayAlert("No Sorting", "Cannot sort by 'Rank', not applicable", "Ok");
                        break;
                    default:
                        break;
                }

            }

        }

        public async void CalcConferences()
        {
            await ((EvaluationViewModel)this.BindingContext).CalcConferences();
        }

      
        public async void ToggleTeamsOrConferencesButton_Toggled(object sender, EventArgs e)
        {

            EvaluationViewModel vm = BindingContext as EvaluationViewModel;
            Debug.Assert(vm != null, "Invalid ViewModel");

            // Retain check box value
            if (vm.ToggleTeamsOrConfs)
            {
                // Entering conference view saves the "reduce older years weight" choice and clears
                // it; the else branch restores it once and resets the saved value to false.
                prevTimeDecline = vm.TimeDecline;
                vm.TimeDecline = false;

                // Don't unselect previous sort by but don't indicate it if it isn't relevant
                if (vm.ConferenceList != null && vm.ConferenceList.Count == 0)
                {
                    await ((EvaluationViewModel)this.BindingContext).CalcConferences();
                    await ((EvaluationViewModel)this.BindingContext).Calculate();  
                }

            
            }
            else
            {
                vm.TimeDecline = prevTimeDecline;
                prevTimeDecline = false;    // for next time
            }

        }

        public void ToggleTwoLabels_Toggled(object sender, EventArgs e)
        {
            ToggleTwoLabels t2l = sender as ToggleTwoLabels;
            if (t2l != null)
            {
                // Redraws the toggle thumb to match the new state; senders of any other type are
                // ignored.
                t2l.scaleViewToggleThumb();
            }
        }



        void SearchBar_TextChanged(object sender, TextChangedEventArgs newTextValue)
        {
            EvaluationViewModel vm = BindingContext as EvaluationViewModel;
            // Filtering reads the bound SearchText rather than the event argument, so it depends
            // on the binding having already updated the view model.
            vm.FilterEvaluationTotals();
        }


        public async void CollapseExpandButton_Clicked(object sender, EventArgs e)
        {
            // The icon set on collapse and expand has no "Images/" prefix, unlike the one built
            // for UWP in InitializeComponent.
            if (CollapsibleStack.IsVisible)
            {
                CollapsibleStack.IsVisible = false;
                toggleButton.ImageSource = "ic_expand_more_black_36.png";
            }
            else
            {
                CollapsibleStack.IsVisible = true;
                toggleButton.ImageSource = "ic_expand_less_black_36.png";

                // Fading out and back in draws the eye to the button after the options panel
                // reopens.
                await toggleButton.FadeTo(0, 100);
                await toggleButton.FadeTo(1, 100);
            }

        }

        public async void ToolbarItemHelp_Clicked(object sender, EventArgs e)
        {
            bool refresh;

            // Assignment inside the condition: refresh records whether hints were turned off
            // before this tap, and the preference is then reset so the dialog's answer decides it
            // afresh.
            if (refresh = EvaluationViewModel.userPreference.noMoreHints)
                EvaluationViewModel.userPreference.noMoreHints = false;

            string helpMsg = "Change Years\n"
                           + "To modify the range of years included in the evaluations, change the Early and Late year values.\n"
                           + "Time Decline\n"
                           + "To reduce the effect of the older years when calculating the Time Decline coefficients, check 'Reduce Older Year Weight'. In this case the more recent games will hold a bigger weight in the Time Decline coefficients.";

            // Whatever text was built just above is replaced here, so the dialog always shows the
            // resource text.
            helpMsg = NCAAWBBS.Resource.textNCAAHelpMsgs;

            if (await DisplayAlert("Bracket Master™ Help", helpMsg, "OK", "No Mas Hints"))
            {
                EvaluationViewModel.userPreference.noMoreHints = false;
            }
            else
            {
                EvaluationViewModel.userPreference.noMoreHints = true;
            }

            // The preference is written to the database only when hints had been turned off before
            // this tap; otherwise the new choice is kept in memory only.
            if (refresh)
            {
                await App.UserPrefDatabase.SaveUserPreferenceAsync(EvaluationViewModel.userPreference);
            }
        }


        protected void OnSortTapped(object sender, EventArgs e)
        {
            // Header taps do nothing while conferences are shown.
            if (!((EvaluationViewModel)this.BindingContext).ToggleTeamsOrConfs)
            {
                string id1 = (sender as Image)?.ClassId;
                string id2 = (sender as Label)?.ClassId;
                // The ClassId of an Image wins over that of a Label; if neither is set, sortID is
                // null or empty and is passed on as is.
                string sortID = string.IsNullOrEmpty(id1) ? id2 : id1;
                SortBy(sortID);
            }
            else { }  // Ignore label tapping when Viewing Conferences
        }


        public void PopulateWinsLosses(BracketMaster.Models.EntityEvaluation entity)
        {
            if (entity != null)
            {
                // This has to go after the conference loaded so the team can be identified
                entity.AllImages = ((EvaluationViewModel)this.BindingContext).goodImages;

                // Image keys act as bracket slots; both tests below look for a pair (Final Four)
                // or a triple (Champion) of keys within one of two key groups.
                List<int> allImages = entity.AllImages.Keys.ToList();

                // Final Four and Champion indicators
                bool finalFour = ((allImages.IndexOf(00) > -1 && allImages.IndexOf(01) > -1) ||
                                    (allImages.IndexOf(04) > -1 && allImages.IndexOf(08) > -1)) ? true : false;
                bool champion =  ((allImages.IndexOf(00) > -1 && allImages.IndexOf(01) > -1 && allImages.IndexOf(02) > -1) ||
                                    (allImages.IndexOf(04) > -1 && allImages.IndexOf(08) > -1 && allImages.IndexOf(16) > -1)) ? true : false;


                // bottomImages and topImages are 'relative' to position on bracket left/right sides (not winloss images)
                // winImages is a 'relative' to current win-loss, eg: 'R2W - 01'
                entity.WinImages = entity.CurrentResult == BracketMaster.ViewModels.EvaluationViewModel.Result.Win
                                    ? entity.BottomImages : entity.TopImages;

                // BackgroundColor == Black or White?
                entity.SortRankBackgroundColor = "White";
                entity.SortBestBackgroundColor = "White";
                // Black highlighting applies only when actual wins fall short of predicted wins,
                // and only for the round still able to reach that outcome: champion needs round 0,
                // Final Four round 0 or 1.
                if (entity.Wins < entity.PredWins)
                {
                    if (champion && entity.CurrentRound == 0)
                        entity.SortChampionsBackgroundColor = "Black";
                    else if (finalFour && entity.CurrentRound <= 1)
                        entity.SortFinalFoursBackgroundColor = "Black";
                }
            }
        }
        
    }
}
