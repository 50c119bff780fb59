using BracketMaster.Models;
using Xamarin.Forms;

namespace BracketMaster.Views
{
    public partial class TrendsPage : SytelinContentPage
    {
        /// <summary>
        /// Builds the row template for one team's trend entry; each row binds to an
        /// EntityEvaluation and lays out rank, icon, name, score, championships and final fours
        /// left to right.
        /// </summary>
        private static DataTemplate CreateEvaluationTemplate()
        {
            // The factory runs once per realized row, so every row gets its own controls and
            // bindings rather than sharing one set.
            return new DataTemplate(() =>
            {
                var rankLabel = new Label { VerticalOptions = LayoutOptions.Center };
                rankLabel.SetBinding(Label.TextProperty, nameof(EntityEvaluation.Rank));

                var icon = new Image { WidthRequest = 32, HeightRequest = 32, VerticalOptions = LayoutOptions.Center };
                icon.SetBinding(Image.SourceProperty, nameof(EntityEvaluation.IconSource));

                var nameLabel = new Label { VerticalOptions = LayoutOptions.Center };
                nameLabel.SetBinding(Label.TextProperty, nameof(EntityEvaluation.Name));

                var scoreLabel = new Label { VerticalOptions = LayoutOptions.Center };
                scoreLabel.SetBinding(Label.TextProperty, nameof(EntityEvaluation.Score));

                var championshipsLabel = new Label { VerticalOptions = LayoutOptions.Center };
                championshipsLabel.SetBinding(Label.TextProperty, nameof(EntityEvaluation.Championships));

                var finalFoursLabel = new Label { VerticalOptions = LayoutOptions.Center };
                finalFoursLabel.SetBinding(Label.TextProperty, nameof(EntityEvaluation.FinalFours));

                // Only the name column is Star, so it takes the leftover width and long names
                // squeeze there while the numeric columns keep their natural size.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };

                // Column indexes must match the ColumnDefinitions order above; all cells sit in
                // row 0.
                grid.Children.Add(rankLabel, 0, 0);
                grid.Children.Add(icon, 1, 0);
                grid.Children.Add(nameLabel, 2, 0);
                grid.Children.Add(scoreLabel, 3, 0);
                grid.Children.Add(championshipsLabel, 4, 0);
                grid.Children.Add(finalFoursLabel, 5, 0);

                return grid;
            });
        }
    }
}
