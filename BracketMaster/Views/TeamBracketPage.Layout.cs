/*
 * Builds the team bracket page entirely in code, with no XAML. InitializeComponent registers
 * styles and converters, then assembles a header (year, logo, links, records), a bracket games
 * list and a scrollable rating-metrics column above an ad view. Every label binds to a path on the
 * page's BindingContext, so nothing shows until that context is set. The three helper methods
 * build the repeated pieces: tappable links, "wins-losses" pairs and metric rows.
 */
using MarcTron.Plugin.Controls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using BracketMaster.Models;
using BracketMaster.Services;
using BracketMaster.Views.Helpers;
using SQLite;
using Xamarin.Essentials;

namespace BracketMaster.Views
{
	public partial class TeamBracketPage : SytelinContentPage
	{
		/// <summary>
		/// Assigned only inside InitializeComponent, so this field stays null until that method
		/// runs.
		/// </summary>
		Label TheTourneyYear;
		StackLayout BracketStack;
		Label SeedHeaderLabel;

        void InitializeComponent()
        {
            Resources = new ResourceDictionary();

            var labelStyle = new Style(typeof(Label));
            labelStyle.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = new DynamicResource("LabelFontRes") });
            labelStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.End });
            labelStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.WordWrap });
            Resources.Add(labelStyle);

            var stackLayoutStyle = new Style(typeof(StackLayout));
            stackLayoutStyle.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = new DynamicResource("StackLayoutRes") });
            Resources.Add(stackLayoutStyle);

            var listViewStyle = new Style(typeof(ListView));
            listViewStyle.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = new DynamicResource("ListViewRes") });
            Resources.Add(listViewStyle);

            var ordinalConverter = new OrdinalConverter();
            Resources.Add("AdvertView", new AdvertView());
            Resources.Add("OrdinalConverter", ordinalConverter);
            Resources.Add("RoundNameConverter", new RoundNameConverter());
            Resources.Add("GameView", new GameView());

            this.SetBinding(TitleProperty, "Title");

            var helpItem = new ToolbarItem
            {
                Text = "Help",
                Icon = Device.RuntimePlatform == Device.UWP ? "Images/ic_help_white_24.png" : "ic_help_white_24.png"
            };
            helpItem.Clicked += ToolbarItemHelp_Clicked;
            ToolbarItems.Add(helpItem);

            // Year and team logo
            TheTourneyYear = new Label { FontSize = 20, HorizontalTextAlignment = TextAlignment.Center };
            TheTourneyYear.SetBinding(Label.TextProperty, "TourneyYear.Year");

            var teamIcon = new Image
            {
                WidthRequest = 100,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                BackgroundColor = Color.White
            };
            teamIcon.SetBinding(Image.SourceProperty, "TourneyYear.Team.IconSource");

            var yearStack = new StackLayout { Spacing = 12, Padding = new Thickness(0, 2, 0, 0), Orientation = StackOrientation.Vertical, WidthRequest = 100 };
            yearStack.Children.Add(TheTourneyYear);
            yearStack.Children.Add(teamIcon);

            // Links
            var fullBracketLabel = CreateLinkLabel(FullBracketClicked);
            fullBracketLabel.Text = "Full Bracket";
            fullBracketLabel.SetBinding(VisualElement.IsVisibleProperty, "TourneyYear.TeamBirth.TourneySeason");

            var teamHistoryLabel = CreateLinkLabel(TeamHistoryClicked);
            teamHistoryLabel.Text = "Team History";

            var linkStack = new StackLayout { Spacing = 16, Orientation = StackOrientation.Horizontal };
            linkStack.Children.Add(fullBracketLabel);
            linkStack.Children.Add(teamHistoryLabel);

            var teamNameLabel = new Label
            {
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromRgb(16, 16, 16),
                VerticalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                HeightRequest = 56
            };
            teamNameLabel.SetBinding(Label.TextProperty, "TourneyYear.Team.NameFull");
            teamNameLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelFontBoldRes");

            // Tournament appearance
            var appearanceLabel = new Label();
            appearanceLabel.SetBinding(Label.TextProperty, new Binding("TourneyYear.TeamBirth.TourneyAppearance", converter: ordinalConverter));

            var appearanceStack = new StackLayout { Spacing = 3, Padding = new Thickness(0), Orientation = StackOrientation.Horizontal };
            appearanceStack.SetBinding(VisualElement.IsVisibleProperty, "TourneyYear.TeamBirth.TourneySeason");
            appearanceStack.Children.Add(appearanceLabel);
            appearanceStack.Children.Add(new Label { Text = "Tourney Appearance" });

            // Tournament record
            var recordYearLabel = new Label();
            recordYearLabel.SetBinding(Label.TextProperty, "TourneyYear.Year");

            var tourneyRecordStack = new StackLayout { Spacing = 4, Padding = new Thickness(0), Orientation = StackOrientation.Horizontal };
            tourneyRecordStack.SetBinding(VisualElement.IsVisibleProperty, "TourneyYear.TeamBirth.TourneySeason");
            tourneyRecordStack.Children.Add(recordYearLabel);
            tourneyRecordStack.Children.Add(new Label { Text = "Tourney Record:" });
            tourneyRecordStack.Children.Add(CreateWinLossStack("TourneyYear.TeamBirth.TourneyWins", "TourneyYear.TeamBirth.TourneyLosses"));

            // Season record
            var seasonRecordStack = new StackLayout { Spacing = 4, Padding = new Thickness(0), Orientation = StackOrientation.Horizontal };
            seasonRecordStack.Children.Add(new Label { Text = "Season Record: " });
            seasonRecordStack.Children.Add(CreateWinLossStack("TourneyYear.TeamBirth.SeasonWins", "TourneyYear.TeamBirth.SeasonLosses"));

            var conferenceLabel = CreateLinkLabel(ConferenceClicked);
            conferenceLabel.LineBreakMode = LineBreakMode.TailTruncation;
            conferenceLabel.SetBinding(Label.TextProperty, "TourneyYear.TeamBirth.Conference.NameLong");

            var teamInfoStack = new StackLayout { Padding = new Thickness(10, 0, 0, 12), Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.StartAndExpand };
            teamInfoStack.Children.Add(linkStack);
            teamInfoStack.Children.Add(teamNameLabel);
            teamInfoStack.Children.Add(appearanceStack);
            teamInfoStack.Children.Add(tourneyRecordStack);
            teamInfoStack.Children.Add(seasonRecordStack);
            teamInfoStack.Children.Add(conferenceLabel);

            var headerStack = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 0, 0, 4) };
            headerStack.Children.Add(yearStack);
            headerStack.Children.Add(teamInfoStack);

            var separator = new BoxView { BackgroundColor = Color.Black, HeightRequest = 3 };

            // Bracket games
            SeedHeaderLabel = new Label { HorizontalTextAlignment = TextAlignment.Center, FontSize = 18, LineBreakMode = LineBreakMode.WordWrap };
            SeedHeaderLabel.SetBinding(Label.TextProperty, "TourneyYear.TeamBirth.RegionAndSeedText");

            var gamesList = new ListView(ListViewCachingStrategy.RecycleElement);
            gamesList.SetBinding(ListView.ItemsSourceProperty, "Games");
            gamesList.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
            gamesList.ItemTemplate = CreateGameTemplate();

            BracketStack = new StackLayout { Spacing = 3, Padding = new Thickness(0), Orientation = StackOrientation.Vertical, MinimumWidthRequest = 194 };
            BracketStack.SetBinding(VisualElement.IsVisibleProperty, "TourneyYear.TeamBirth.TourneySeason");
            BracketStack.Children.Add(SeedHeaderLabel);
            BracketStack.Children.Add(gamesList);

            // Rating metrics
            var metricRows = new StackLayout { Spacing = 5, Padding = new Thickness(2, 0, 0, 0), Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand };
            metricRows.Children.Add(CreateRatingRow("RatingMetricAvailable.RpiNetAvailable", "NET/RPI: ", "TourneyYear.TeamBirth.RpiNet", null, "TourneyYear.TeamBirth.RpiNetRankText"));
            metricRows.Children.Add(CreateRatingRow("RatingMetricAvailable.SrsAvailable", "SRS: ", "TourneyYear.TeamBirth.Srs", "{0:F2}", "TourneyYear.TeamBirth.SrsRankText"));
            metricRows.Children.Add(CreateRatingRow("RatingMetricAvailable.SosAvailable", "SoS: ", "TourneyYear.TeamBirth.Sos", "{0:F2}", "TourneyYear.TeamBirth.SosRankText"));
            metricRows.Children.Add(CreateRatingRow("RatingMetricAvailable.SagarinAvailable", "Sagarin: ", "TourneyYear.TeamBirth.Sagarin", "{0:F2}", "TourneyYear.TeamBirth.SagarinRankText"));
            metricRows.Children.Add(CreateRatingRow("RatingMetricAvailable.PomeroyAvailable", "KenPom: ", "TourneyYear.TeamBirth.Pomeroy", "{0:F2}", "TourneyYear.TeamBirth.PomeroyRankText"));
            metricRows.Children.Add(CreateRatingRow("RatingMetricAvailable.TorvikAvailable", "Torvik: ", "TourneyYear.TeamBirth.Torvik", "{0:F3}", "TourneyYear.TeamBirth.TorvikRankText"));
            metricRows.Children.Add(CreateRatingRow("RatingMetricAvailable.NetRtgAvailable", "NetRtg: ", "TourneyYear.TeamBirth.NetRtg", "{0:F2}", "TourneyYear.TeamBirth.NetRtgRankText"));
            metricRows.Children.Add(CreateRatingRow("RatingMetricAvailable.NetRtgAvailable", "ORtg: ", "TourneyYear.TeamBirth.ORtg", "{0:F2}", "TourneyYear.TeamBirth.ORtgRankText"));
            metricRows.Children.Add(CreateRatingRow("RatingMetricAvailable.NetRtgAvailable", "DRtg: ", "TourneyYear.TeamBirth.DRtg", "{0:F2}", "TourneyYear.TeamBirth.DRtgRankText"));

            var metricsStack = new StackLayout { Spacing = 5, Padding = new Thickness(0), Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand };
            metricsStack.Children.Add(new Label { Text = "Rating Metrics", FontSize = 18, HorizontalOptions = LayoutOptions.StartAndExpand });
            metricsStack.Children.Add(metricRows);

            var metricsScroll = new ScrollView { Orientation = ScrollOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand, Content = metricsStack };
            metricsScroll.SetBinding(VisualElement.IsVisibleProperty, "RatingMetricAvailable.AnyMetricAvailable");

            var bodyStack = new StackLayout { Spacing = 8, Padding = new Thickness(4, 4, 0, 0), Orientation = StackOrientation.Horizontal };
            bodyStack.Children.Add(BracketStack);
            bodyStack.Children.Add(metricsScroll);

            var pageStack = new StackLayout { Padding = new Thickness(5, 2, 0, 0), Spacing = 0, Orientation = StackOrientation.Vertical };
            pageStack.Children.Add(headerStack);
            pageStack.Children.Add(separator);
            pageStack.Children.Add(bodyStack);

            var adView = new MTAdView();
            adView.SetBinding(MTAdView.AdsIdProperty, "AdUnitId");
            adView.SetDynamicResource(VisualElement.StyleProperty, "AdvertVisibility");

            var rootStack = new StackLayout { Padding = new Thickness(0), Spacing = 0, Orientation = StackOrientation.Vertical };
            rootStack.Children.Add(pageStack);
            rootStack.Children.Add(adView);

            Content = rootStack;
        }

        /// <summary>
        /// The given handler runs when the label is tapped; the blue underline only makes it look
        /// like a link.
        /// </summary>
        Label CreateLinkLabel(EventHandler tapped)
        {
            var label = new Label { TextColor = Color.Blue, TextDecorations = TextDecorations.Underline };
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            label.GestureRecognizers.Add(tap);
            return label;
        }

        StackLayout CreateWinLossStack(string winsPath, string lossesPath)
        {
            var winsLabel = new Label();
            winsLabel.SetBinding(Label.TextProperty, winsPath);

            var lossesLabel = new Label();
            lossesLabel.SetBinding(Label.TextProperty, lossesPath);

            // Tight spacing makes the pair read as one "W-L" token, e.g. "25-8".
            var stack = new StackLayout { Spacing = 1, Padding = new Thickness(0), Orientation = StackOrientation.Horizontal };
            stack.Children.Add(winsLabel);
            stack.Children.Add(new Label { Text = "-" });
            stack.Children.Add(lossesLabel);
            return stack;
        }

        /// <summary>
        /// A null valueFormat shows the raw bound value; "{0:F2}" shows 3.14159 as "3.14". Wrap
        /// lets the rank drop to a new line when space is narrow.
        /// </summary>
        FlexLayout CreateRatingRow(string availablePath, string caption, string valuePath, string valueFormat, string rankPath)
        {
            var row = new FlexLayout
            {
                Direction = FlexDirection.Row,
                Wrap = FlexWrap.Wrap,
                AlignItems = FlexAlignItems.Start,
                AlignContent = FlexAlignContent.Start
            };
            // The NetRtg, ORtg and DRtg rows all pass the same availability path, so they show or
            // hide together.
            row.SetBinding(VisualElement.IsVisibleProperty, availablePath);

            var captionStack = new StackLayout { Padding = new Thickness(0) };
            captionStack.Children.Add(new Label { Text = caption });
            row.Children.Add(captionStack);

            var valueLabel = new Label();
            valueLabel.SetBinding(Label.TextProperty, new Binding(valuePath, stringFormat: valueFormat));
            var valueStack = new StackLayout { Padding = new Thickness(4, 0, 0, 0) };
            valueStack.Children.Add(valueLabel);
            row.Children.Add(valueStack);

            var rankLabel = new Label();
            rankLabel.SetBinding(Label.TextProperty, rankPath);
            var rankStack = new StackLayout { Padding = new Thickness(10, 0, 0, 0) };
            rankStack.Children.Add(rankLabel);
            row.Children.Add(rankStack);

            return row;
        }
    }

}
