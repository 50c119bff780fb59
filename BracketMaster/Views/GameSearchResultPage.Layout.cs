/*
 * Builds the game search result page in code: shared styles, a help toolbar item, a bound search
 * description, a scrolling results area with a bordered header grid of tappable sort labels above
 * a recycling list of games, and an ad view. Border lines fill the one-unit rows and columns of
 * the header grid. Every sort label reports taps to OnSortTapped and carries its field name as
 * StyleId.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using MarcTron.Plugin.Controls;

using BracketMaster.Models;
using BracketMaster.Views.Helpers;

namespace BracketMaster.Views
{
    public partial class GameSearchResultPage : SytelinContentPage
    {
        private Label SortTeamSeed;
        private Label SortTeam;
        private Label SortTeamPoints;
        private Label SortOppSeed;
        private Label SortOpponent;
        private Label SortOppPoints;
        private Label SortYear;
        private Label SortRegion;
        private Label SortRound;
        private Label SortLocation;
        private Label SortPointDiff1;
        private Label SortPointDiff2;
        private ListView listView;

        /// <summary>
        /// Assigns the sort label fields and listView, which stay null until this runs.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();

            var labelStyle = new Style(typeof(Label));
            labelStyle.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = new DynamicResource("LabelFontRes") });
            labelStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.NoWrap });
            resources.Add(labelStyle);

            var stackLayoutStyle = new Style(typeof(StackLayout));
            stackLayoutStyle.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = new DynamicResource("StackLayoutRes") });
            resources.Add(stackLayoutStyle);

            var listViewStyle = new Style(typeof(ListView));
            listViewStyle.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = new DynamicResource("ListViewRes") });
            resources.Add(listViewStyle);

            var boxViewStyle = new Style(typeof(BoxView));
            boxViewStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.DarkGray });
            boxViewStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Fill });
            boxViewStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Fill });
            resources.Add(boxViewStyle);

            resources.Add("AdvertView", new AdvertView());
            resources.Add("RoundNameConverter", new RoundNameConverter());
            resources.Add("GameView", new GameView());
            Resources = resources;

            SetBinding(Page.TitleProperty, new Binding("Title"));

            var helpItem = new ToolbarItem
            {
                Text = "Help",
                Icon = Device.RuntimePlatform == Device.UWP ? "Images/ic_help_white_24.png" : "ic_help_white_24.png"
            };
            helpItem.Clicked += ToolbarItemHelp_Clicked;
            ToolbarItems.Add(helpItem);

            var mainLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0, 0, 0, 0),
                Orientation = StackOrientation.Vertical
            };

            var descriptionLabel = new Label
            {
                Padding = new Thickness(5, 2, 2, 2),
                FontSize = 12,
                LineBreakMode = LineBreakMode.WordWrap
            };
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("SearchDescription"));
            mainLayout.Children.Add(descriptionLabel);

            mainLayout.Children.Add(new BoxView
            {
                BackgroundColor = Color.FromHex("#101010"),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill
            });

            var scrollView = new ScrollView { Orientation = ScrollOrientation.Both };
            scrollView.SetBinding(VisualElement.IsVisibleProperty, new Binding("ResultsAvailable"));

            var resultsLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(5, 2, 0, 0),
                Orientation = StackOrientation.Vertical
            };

            var headerGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 2,
                Padding = new Thickness(0, 0, 0, 2),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = Color.White
            };
            foreach (var width in new double[] { 1, 50, 1, 62, 1, 58, 1, 3, 46, 1, 98, 1, 40, 1 })
            {
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width) });
            }
            foreach (var height in new double[] { 1, 21, 1, 21, 1, 21, 1 })
            {
                headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(height) });
            }

            AddLine(headerGrid, 0, 0, 1, 14);
            AddLine(headerGrid, 1, 0, 5, 1);
            SortTeamSeed = AddSortLabel(headerGrid, "SortTeamSeed", "Seed", 1, 1, 1);
            AddLine(headerGrid, 1, 2, 1, 1);
            SortTeam = AddSortLabel(headerGrid, "SortTeam", "Team", 1, 3, 1);
            AddLine(headerGrid, 1, 4, 1, 1);
            SortTeamPoints = AddSortLabel(headerGrid, "SortTeamPoints", "Points", 1, 5, 1);
            AddLine(headerGrid, 2, 0, 1, 12);
            AddLine(headerGrid, 4, 0, 1, 12);
            SortOppSeed = AddSortLabel(headerGrid, "SortOppSeed", "Seed", 5, 1, 1);
            AddLine(headerGrid, 5, 2, 1, 1);
            SortOpponent = AddSortLabel(headerGrid, "SortOpponent", "Oppo.", 5, 3, 1);
            AddLine(headerGrid, 5, 4, 1, 1);
            SortOppPoints = AddSortLabel(headerGrid, "SortOppPoints", "Points", 5, 5, 1);
            AddLine(headerGrid, 1, 6, 5, 1);
            SortYear = AddSortLabel(headerGrid, "SortYear", "Year", 1, 8, 1);
            AddLine(headerGrid, 1, 9, 1, 1);
            SortRegion = AddSortLabel(headerGrid, "SortRegion", "Region", 1, 10, 1);
            SortRound = AddSortLabel(headerGrid, "SortRound", "Round", 3, 8, 3);
            AddLine(headerGrid, 4, 7, 1, 4);
            SortLocation = AddSortLabel(headerGrid, "SortLocation", "Location", 5, 8, 3);
            AddLine(headerGrid, 1, 11, 5, 1);
            SortPointDiff1 = AddSortLabel(headerGrid, "SortPointDiff1", "Point", 1, 12, 1);
            SortPointDiff2 = AddSortLabel(headerGrid, "SortPointDiff2", "Diff", 3, 12, 1);
            AddLine(headerGrid, 1, 13, 5, 1);
            AddLine(headerGrid, 6, 0, 1, 14);
            resultsLayout.Children.Add(headerGrid);

            listView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                StyleId = "listView",
                SeparatorVisibility = SeparatorVisibility.Default,
                SeparatorColor = Color.DarkGray
            };
            listView.SetBinding(ListView.ItemsSourceProperty, new Binding("Games"));
            listView.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
            listView.ItemTemplate = new DataTemplate(CreateGameResultCell);
            resultsLayout.Children.Add(listView);

            resultsLayout.Children.Add(new BoxView
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                HeightRequest = Device.RuntimePlatform == Device.UWP ? 25 : 0
            });

            scrollView.Content = resultsLayout;
            mainLayout.Children.Add(scrollView);

            var adView = new MTAdView();
            adView.SetBinding(MTAdView.AdsIdProperty, new Binding("AdUnitId"));
            adView.SetDynamicResource(VisualElement.StyleProperty, "AdvertVisibility");
            mainLayout.Children.Add(adView);

            Content = mainLayout;
        }

        /// <summary>
        /// Sets no color, so each line takes its DarkGray fill from the implicit BoxView style in
        /// the page resources.
        /// </summary>
        private static void AddLine(Grid grid, int row, int column, int rowSpan, int columnSpan)
        {
            var line = new BoxView();
            Grid.SetRow(line, row);
            Grid.SetColumn(line, column);
            Grid.SetRowSpan(line, rowSpan);
            Grid.SetColumnSpan(line, columnSpan);
            grid.Children.Add(line);
        }

        /// <summary>
        /// Labels always span one row; for example, "Round" at column 8 with span 3 covers the 46,
        /// 1 and 98 wide columns.
        /// </summary>
        private Label AddSortLabel(Grid grid, string name, string text, int row, int column, int columnSpan)
        {
            var label = new Label
            {
                StyleId = name,
                Text = text,
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, column);
            Grid.SetColumnSpan(label, columnSpan);
            var tap = new TapGestureRecognizer();
            tap.Tapped += OnSortTapped;
            label.GestureRecognizers.Add(tap);
            grid.Children.Add(label);
            return label;
        }
    }
}
