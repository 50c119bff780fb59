/*
 * Builds the template cell for the game search results: a grid of fixed column widths whose child
 * views bind to the cell's data item. The left column holds a bracket view spanning all three
 * rows, with its seed taps routed to the page's handlers. The middle column stacks year and
 * region, round name and venue, and the narrow right column shows the point difference in the
 * middle row.
 */
using BracketMaster.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BracketMaster.Views
{
	public partial class GameSearchResultPage : SytelinContentPage
	{
		private ViewCell CreateGameResultCell ()
		{
			var grid = new Grid
			{
				RowSpacing = 0,
				ColumnSpacing = 8,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				BackgroundColor = Color.White
			};
			// Fixed widths: 182 + 152 + 40 plus two 8-unit gaps make the row 390 units wide.
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (182) });
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (152) });
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (40) });
			grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });

			// Bracket view of the game, spanning all three rows
			var gameView = new GameView ();
			Grid.SetRow (gameView, 0);
			Grid.SetColumn (gameView, 0);
			Grid.SetRowSpan (gameView, 3);
			// The "." path binds the whole data item, the game, rather than one of its properties.
			gameView.SetBinding (GameView.GameProperty, ".");
			gameView.SetValue (GameView.BracketHeightProperty, 30d);
			gameView.SetValue (GameView.TeamNameWidthProperty, 94d);
			// The page's handlers are subscribed on each cell this method creates.
			gameView.Seed1Tapped += GameView_Seed1Tapped;
			gameView.Seed2Tapped += GameView_Seed2Tapped;
			grid.Children.Add (gameView);

			// Year and region
			var yearRegionLayout = new StackLayout
			{
				Spacing = 3,
				Padding = new Thickness (0),
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Start
			};
			Grid.SetRow (yearRegionLayout, 0);
			Grid.SetColumn (yearRegionLayout, 1);

			// Kept in a variable because the round binding below passes this label as its
			// converter parameter.
			var tourneyYearLabel = new Label { StyleId = "TheTourneyYear" };
			tourneyYearLabel.SetBinding (Label.TextProperty, "Year");
			yearRegionLayout.Children.Add (tourneyYearLabel);
			yearRegionLayout.Children.Add (new Label { Text = ": " });
			var regionLabel = new Label ();
			regionLabel.SetBinding (Label.TextProperty, "Region");
			yearRegionLayout.Children.Add (regionLabel);
			grid.Children.Add (yearRegionLayout);

			// Round name
			object roundNameConverter;
			// Page resources are checked first, then application resources; if neither has the
			// key, or the value is not an IValueConverter, the round binding gets a null
			// converter.
			if (!Resources.TryGetValue ("RoundNameConverter", out roundNameConverter))
				Application.Current.Resources.TryGetValue ("RoundNameConverter", out roundNameConverter);

			var roundLabel = new Label { HorizontalTextAlignment = TextAlignment.Start };
			Grid.SetRow (roundLabel, 1);
			Grid.SetColumn (roundLabel, 1);
			// The parameter is the year label control itself, not its text.
			roundLabel.SetBinding (Label.TextProperty, new Binding ("Round", converter: roundNameConverter as IValueConverter, converterParameter: tourneyYearLabel));
			grid.Children.Add (roundLabel);

			// Venue
			var locationLabel = new Label ();
			Grid.SetRow (locationLabel, 2);
			Grid.SetColumn (locationLabel, 1);
			locationLabel.SetBinding (Label.TextProperty, "Geolocation.Name");
			grid.Children.Add (locationLabel);

			// Point difference
			var pointDiffLabel = new Label ();
			// The point difference sits in the middle row of the 40-unit right column.
			Grid.SetRow (pointDiffLabel, 1);
			Grid.SetColumn (pointDiffLabel, 2);
			pointDiffLabel.SetBinding (Label.TextProperty, "PointDiff");
			grid.Children.Add (pointDiffLabel);

			return new ViewCell { View = grid };
		}
	}
}
