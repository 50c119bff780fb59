/*
 * Builds the row template for the rating scores list. Each row is a one-row grid of fixed-width
 * columns that alternate thin separator boxes with bound labels: the year first, then eight score
 * labels. Each score label's background is bound to a matching flag through a converter looked up
 * in the page's resources.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BracketMaster.Models;

namespace BracketMaster.Views
{
	public partial class RatingScoresPage : SytelinContentPage
	{
		/// <summary>
		/// Nineteen widths, one per column the template fills: separator, year, separator, then an
		/// 84-wide score and separator seven times, then the last score and a closing separator; it
		/// must stay in step with the score names.
		/// </summary>
		private static readonly double[] RatingScoresColumnWidths =
		{
			3, 60, 3,
			84, 2, 84, 2, 84, 2, 84, 2, 84, 2, 84, 2, 84, 2,
			84, 3
		};

		private static readonly string[] RatingScoresScoreNames =
		{
			"ScrutinousScore",
			"RpiNetScore",
			"PomeroyScore",
			"SagarinScore",
			"TorvikScore",
			"NetRtgScore",
			"SrsScore",
			"TopSeedScore"
		};

		private DataTemplate CreateRatingScoresTemplate()
		{
			return new DataTemplate(() =>
			{
				var grid = new Grid
				{
					RowSpacing = 0,
					ColumnSpacing = 0,
					HorizontalOptions = LayoutOptions.Start
				};

				foreach (double width in RatingScoresColumnWidths)
					grid.ColumnDefinitions.Add(new ColumnDefinition { Width = width });
				grid.RowDefinitions.Add(new RowDefinition { Height = 24 });

				int column = 0;
				AddSeparator(grid, column++);

				var yearLabel = new Label();
				yearLabel.SetBinding(Label.TextProperty, "Year");
				AddCell(grid, yearLabel, column++);

				IValueConverter boolToColorConverter = FindBoolToColorConverter();

				foreach (string scoreName in RatingScoresScoreNames)
				{
					AddSeparator(grid, column++);

					var scoreLabel = new Label();
					scoreLabel.SetBinding(Label.TextProperty, scoreName);
					// The color flag path is the score name plus "IsBest", so "SrsScore" binds to
					// "SrsScoreIsBest".
					scoreLabel.SetBinding(VisualElement.BackgroundColorProperty,
						new Binding(scoreName + "IsBest", converter: boolToColorConverter));
					AddCell(grid, scoreLabel, column++);
				}

				// No increment here: after the eighth score this is index 18, the last width.
				AddSeparator(grid, column);

				return new ViewCell { View = grid };
			});
		}

		private static void AddSeparator(Grid grid, int column)
		{
			AddCell(grid, new BoxView(), column);
		}

		private static void AddCell(Grid grid, View view, int column)
		{
			Grid.SetRow(view, 0);
			Grid.SetColumn(view, column);
			grid.Children.Add(view);
		}

		/// <summary>
		/// Page resources win over application resources; a missing entry, or one that is not a
		/// converter, yields null.
		/// </summary>
		private IValueConverter FindBoolToColorConverter()
		{
			if (Resources != null && Resources.TryGetValue("BoolToColorConverter", out object value))
				return value as IValueConverter;

			if (Application.Current != null && Application.Current.Resources != null
				&& Application.Current.Resources.TryGetValue("BoolToColorConverter", out object appValue))
				return appValue as IValueConverter;

			return null;
		}
	}
}
