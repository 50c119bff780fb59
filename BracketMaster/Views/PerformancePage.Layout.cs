/*
 * Builds the page's whole view tree in code: page styles, a collapsible year and teams/conferences
 * selector, a search bar, tappable sort headers, and a recycling list bound to EntityEvaluation.
 */
using Xamarin.Forms;
using MarcTron.Plugin.Controls;

namespace BracketMaster.Views
{
    public partial class PerformancePage : SytelinContentPage
    {
        private StackLayout CollapsibleStack;
        private Button toggleButton;
        private BoxView dividingLine;
        private Label SortRank;
        private Label EntityLabel;
        private Label SortPtp;
        private Label SortBerths;
        private Label SortAvgSeed;
        private ListView EvalListView;

        private void InitializeComponent()
        {
            bool isAndroid = Device.RuntimePlatform == Device.Android;
            bool isUwp = Device.RuntimePlatform == Device.UWP;

            //page wide styles
            ResourceDictionary pageResources = new ResourceDictionary();

            Style stackLayoutStyle = new Style(typeof(StackLayout));
            stackLayoutStyle.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = new Xamarin.Forms.Internals.DynamicResource("StackLayoutRes") });
            pageResources.Add(stackLayoutStyle);

            Style listViewStyle = new Style(typeof(ListView));
            listViewStyle.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = new Xamarin.Forms.Internals.DynamicResource("ListViewRes") });
            pageResources.Add(listViewStyle);

            Style labelStyle = new Style(typeof(Label));
            labelStyle.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = new Xamarin.Forms.Internals.DynamicResource("LabelFontRes") });
            labelStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.TailTruncation });
            pageResources.Add(labelStyle);

            Style buttonStyle = new Style(typeof(Button));
            buttonStyle.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = new Xamarin.Forms.Internals.DynamicResource("ButtonFontRes") });
            buttonStyle.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = 12d });
            pageResources.Add(buttonStyle);

            Style pickerStyle = new Style(typeof(Picker));
            pickerStyle.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = new Xamarin.Forms.Internals.DynamicResource("PickerFontRes") });
            pageResources.Add(pickerStyle);

            Style imageStyle = new Style(typeof(Image));
            imageStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            imageStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            imageStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 24d });
            imageStyle.Setters.Add(new Setter { Property = Image.AspectProperty, Value = Aspect.AspectFit });
            imageStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });
            pageResources.Add(imageStyle);

            Resources = pageResources;

            this.SetBinding(Page.TitleProperty, "Title");

            ToolbarItem helpItem = new ToolbarItem { Text = "Help" };
            helpItem.IconImageSource = ImageSource.FromFile(isUwp ? "Images/ic_help_white_24.png" : "ic_help_white_24.png");
            helpItem.Clicked += ToolbarItemHelp_Clicked;
            ToolbarItems.Add(helpItem);

            StackLayout pageStack = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            //year range and teams/conferences selection, can be collapsed
            CollapsibleStack = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0),
                Orientation = StackOrientation.Horizontal
            };

            Grid selectionGrid = new Grid
            {
                Padding = isAndroid ? new Thickness(5, 0, 5, 0) : new Thickness(5, 2, 5, 2),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 4,
                ColumnSpacing = 4
            };
            selectionGrid.RowDefinitions.Add(new RowDefinition { Height = 22 });
            selectionGrid.RowDefinitions.Add(new RowDefinition { Height = 38 });
            selectionGrid.RowDefinitions.Add(new RowDefinition { Height = 40 });
            selectionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = isAndroid ? 82 : 78 });
            selectionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = isAndroid ? 82 : 78 });
            selectionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            selectionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 28 });
            selectionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = isUwp ? 120 : 100 });

            Label earlyYearLabel = new Label { Text = "Early Year", HorizontalTextAlignment = TextAlignment.Center };
            selectionGrid.Children.Add(earlyYearLabel, 0, 0);

            Picker yearsEndPicker = new Picker { StyleId = "YearsEnd" };
            yearsEndPicker.SetBinding(Picker.ItemsSourceProperty, "YearsEnd");
            yearsEndPicker.SetBinding(Picker.SelectedIndexProperty, "SelectedYearEndIdx");
            yearsEndPicker.SelectedIndexChanged += YearsEnd_SelectedIndexChanged;
            yearsEndPicker.FontSize = 14;
            yearsEndPicker.HorizontalOptions = LayoutOptions.Center;
            yearsEndPicker.WidthRequest = isUwp ? 76 : 56;
            selectionGrid.Children.Add(yearsEndPicker, 0, 1);

            Label lateYearLabel = new Label { Text = "Late Year", HorizontalTextAlignment = TextAlignment.Center };
            selectionGrid.Children.Add(lateYearLabel, 1, 0);

            Picker yearsStartPicker = new Picker { StyleId = "YearsStart" };
            yearsStartPicker.SetBinding(Picker.ItemsSourceProperty, "YearsStart");
            yearsStartPicker.SetBinding(Picker.SelectedIndexProperty, "SelectedYearStartIdx");
            yearsStartPicker.SelectedIndexChanged += YearsStart_SelectedIndexChanged;
            yearsStartPicker.FontSize = 14;
            yearsStartPicker.HorizontalOptions = LayoutOptions.Center;
            yearsStartPicker.WidthRequest = isUwp ? 76 : 56;
            selectionGrid.Children.Add(yearsStartPicker, 1, 1);

            ToggleTwoLabels teamsOrConfsToggle = new ToggleTwoLabels();
            teamsOrConfsToggle.SetValue(ToggleTwoLabels.TextOnProperty, "Teams");
            teamsOrConfsToggle.SetValue(ToggleTwoLabels.TextOffProperty, "Conferences");
            teamsOrConfsToggle.SetBinding(ToggleTwoLabels.IsToggledProperty, "ToggleTeamsOrConfs");
            teamsOrConfsToggle.Toggled += ToggleTwoLabels_Toggled;
            teamsOrConfsToggle.VerticalOptions = LayoutOptions.Center;
            teamsOrConfsToggle.HorizontalOptions = LayoutOptions.Center;
            Grid.SetColumnSpan(teamsOrConfsToggle, 5);
            selectionGrid.Children.Add(teamsOrConfsToggle, 0, 2);

            CollapsibleStack.Children.Add(selectionGrid);
            pageStack.Children.Add(CollapsibleStack);

            toggleButton = new Button
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 24
            };
            toggleButton.Clicked += CollapseExpandButton_Clicked;
            toggleButton.ImageSource = ImageSource.FromFile(isUwp ? "Images/ic_expand_more_black_36.png" : "ic_expand_more_black_36.png");
            pageStack.Children.Add(toggleButton);

            dividingLine = new BoxView
            {
                BackgroundColor = Color.FromHex("#101010"),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill
            };
            pageStack.Children.Add(dividingLine);

            ScrollView scrollView = new ScrollView { Orientation = ScrollOrientation.Both };

            StackLayout listStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0),
                Spacing = 0
            };

            SearchBar searchBar = new SearchBar { Placeholder = "Search Name, Nickname, Abbrev." };
            searchBar.SetBinding(SearchBar.TextProperty, "SearchText");
            searchBar.FontSize = 16;
            searchBar.TextChanged += SearchBar_TextChanged;
            listStack.Children.Add(searchBar);

            //column headers, tapping one sorts the list
            Grid headerGrid = new Grid
            {
                Padding = new Thickness(5, 2, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                RowSpacing = 0,
                ColumnSpacing = 4,
                BackgroundColor = Color.White
            };
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = isAndroid ? 44 : 38 });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 26 });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = isAndroid ? 172 : 166 });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = isAndroid ? 68 : 56 });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = isAndroid ? 72 : 62 });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = isAndroid ? 92 : 82 });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 10 });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = 22 });

            SortRank = new Label { StyleId = "SortRank", Text = "Rank", HorizontalOptions = LayoutOptions.Center };
            TapGestureRecognizer rankTap = new TapGestureRecognizer();
            rankTap.Tapped += OnSortTapped;
            SortRank.GestureRecognizers.Add(rankTap);
            headerGrid.Children.Add(SortRank, 0, 0);

            EntityLabel = new Label { StyleId = "EntityLabel", Text = "Team" };
            TapGestureRecognizer entityTap = new TapGestureRecognizer();
            entityTap.Tapped += OnSortTapped;
            EntityLabel.GestureRecognizers.Add(entityTap);
            headerGrid.Children.Add(EntityLabel, 2, 0);

            SortPtp = new Label { StyleId = "SortPtp", Text = "PTP©▼", HorizontalTextAlignment = TextAlignment.Center };
            TapGestureRecognizer ptpTap = new TapGestureRecognizer();
            ptpTap.Tapped += OnSortTapped;
            SortPtp.GestureRecognizers.Add(ptpTap);
            headerGrid.Children.Add(SortPtp, 3, 0);

            SortBerths = new Label { StyleId = "SortBerths", Text = BerthsLabel, HorizontalTextAlignment = TextAlignment.Center };
            TapGestureRecognizer berthsTap = new TapGestureRecognizer();
            berthsTap.Tapped += OnSortTapped;
            SortBerths.GestureRecognizers.Add(berthsTap);
            headerGrid.Children.Add(SortBerths, 4, 0);

            SortAvgSeed = new Label { StyleId = "SortAvgSeed", Text = AvgSeedLabel, HorizontalTextAlignment = TextAlignment.Center };
            TapGestureRecognizer avgSeedTap = new TapGestureRecognizer();
            avgSeedTap.Tapped += OnSortTapped;
            SortAvgSeed.GestureRecognizers.Add(avgSeedTap);
            headerGrid.Children.Add(SortAvgSeed, 5, 0);

            listStack.Children.Add(headerGrid);

            EvalListView = new ListView(ListViewCachingStrategy.RecycleElement) { HasUnevenRows = true };
            EvalListView.SetBinding(ListView.ItemsSourceProperty, "EntityEvaluation");
            EvalListView.ItemTemplate = new DataTemplate(LoadEvaluationTemplate);
            listStack.Children.Add(EvalListView);

            scrollView.Content = listStack;
            pageStack.Children.Add(scrollView);

            MTAdView adView = new MTAdView();
            adView.SetBinding(MTAdView.AdsIdProperty, "AdUnitId");
            adView.SetDynamicResource(VisualElement.StyleProperty, "AdvertVisibility");
            pageStack.Children.Add(adView);

            Content = pageStack;
        }
    }
}
