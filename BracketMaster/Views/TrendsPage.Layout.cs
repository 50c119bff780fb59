/*
 * Builds the trends page in code: collapsible year options, a search bar, tappable sort headers, a
 * bound results list and an ad.
 */
using Xamarin.Forms;

namespace BracketMaster.Views
{
    public partial class TrendsPage : SytelinContentPage
    {
        private StackLayout CollapsibleStack;
        private Button toggleButton;
        private BoxView dividingLine;
        private Label SortRank;
        private Label EntityLabel;
        private Label SortBest;
        private Label SortChampions;
        private Label SortFinalFours;

        /// <summary>
        /// Bindings are by name, so the BindingContext must expose Title, YearsEnd, SearchText,
        /// EntityEvaluation and the other bound properties.
        /// </summary>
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
                StyleId = "YearsEnd",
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
                StyleId = "YearsStart",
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

            SortRank = new Label { StyleId = "SortRank", Text = "Rank", HorizontalTextAlignment = TextAlignment.Center };
            AddSortTap(SortRank);
            headerGrid.Children.Add(SortRank, 0, 1);

            EntityLabel = new Label { StyleId = "EntityLabel", Text = "Team" };
            AddSortTap(EntityLabel);
            headerGrid.Children.Add(EntityLabel, 2, 1);

            SortBest = new Label { StyleId = "SortBest", Text = "BEST©▼", HorizontalTextAlignment = TextAlignment.Center };
            AddSortTap(SortBest);
            headerGrid.Children.Add(SortBest, 3, 1);

            SortChampions = new Label
            {
                StyleId = "SortChampions",
                Text = ChampionsLabel,
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center
            };
            AddSortTap(SortChampions);
            headerGrid.Children.Add(SortChampions, 4, 5, 0, 2);

            SortFinalFours = new Label
            {
                StyleId = "SortFinalFours",
                Text = FinalFoursLabel,
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center
            };
            AddSortTap(SortFinalFours);
            headerGrid.Children.Add(SortFinalFours, 5, 6, 0, 2);

            ListView entityListView = new ListView(ListViewCachingStrategy.RecycleElement) { HasUnevenRows = true };
            entityListView.SetBinding(ListView.ItemsSourceProperty, "EntityEvaluation");
            entityListView.ItemTemplate = new DataTemplate(new RowCellBuilder { root = this }.LoadDataTemplate);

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
    }
}
