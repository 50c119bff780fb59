/*
 * Builds the row cell for the evaluation list: a single 28-unit-high grid whose labels and image
 * bind to the row item's Rank, IconSource, Name, Score and AvgSeed properties, plus whatever
 * BerthsLabel binds. Column widths depend on the platform, and taps on the icon or the name go to
 * the page's OnImageTapped and OnNameTapped handlers.
 */
using MarcTron.Plugin.Controls;
using BracketMaster.Models;
using BracketMaster.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BracketMaster.Views
{
    public partial class PerformancePage : SytelinContentPage
    {
        /// <summary>
        /// Each call creates a new grid, labels and tap recognizers, so rows never share views; the
        /// finished ViewCell is returned as object.
        /// </summary>
        private object LoadEvaluationTemplate()
        {
            // Android gets wider fixed columns than other platforms; the name column, for example,
            // is 172 units on Android and 166 elsewhere.
            bool isAndroid = Device.RuntimePlatform == Device.Android;

            var grid = new Grid
            {
                Padding = new Thickness(5, 2, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                RowSpacing = 0,
                ColumnSpacing = 4,
                BackgroundColor = Color.White
            };

            // Columns have absolute widths, in this order: rank, icon, name, score, berths,
            // average seed. Reordering them means changing every SetColumn index below.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = isAndroid ? 42 : 38 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 24 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = isAndroid ? 172 : 166 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = isAndroid ? 68 : 56 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = isAndroid ? 72 : 62 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = isAndroid ? 92 : 82 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 10 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 10 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 28 });

            var rankLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(rankLabel, 0);
            Grid.SetColumn(rankLabel, 0);
            rankLabel.SetBinding(Label.TextProperty, "Rank");
            grid.Children.Add(rankLabel);

            var icon = new Image();
            Grid.SetRow(icon, 0);
            Grid.SetColumn(icon, 1);
            icon.SetBinding(Image.SourceProperty, "IconSource");
            // The recognizer belongs to this one image, so the handler's sender is the image, and
            // its BindingContext is the row item inherited from the cell.
            var iconTap = new TapGestureRecognizer();
            iconTap.Tapped += OnImageTapped;
            icon.GestureRecognizers.Add(iconTap);
            grid.Children.Add(icon);

            var nameLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(nameLabel, 0);
            Grid.SetColumn(nameLabel, 2);
            nameLabel.SetBinding(Label.TextProperty, "Name");
            var nameTap = new TapGestureRecognizer();
            nameTap.Tapped += OnNameTapped;
            nameLabel.GestureRecognizers.Add(nameTap);
            grid.Children.Add(nameLabel);

            var scoreLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(scoreLabel, 0);
            Grid.SetColumn(scoreLabel, 3);
            // The format has positive, negative and zero sections, so 5 shows as "+5", -3 as "-3"
            // and 0 as "0".
            scoreLabel.SetBinding(Label.TextProperty, new Binding("Score", stringFormat: "{0:+#;-#;0}"));
            grid.Children.Add(scoreLabel);

            var berthsLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(berthsLabel, 0);
            Grid.SetColumn(berthsLabel, 4);
            // BerthsLabel supplies the binding itself here rather than a property path string.
            berthsLabel.SetBinding(Label.TextProperty, BerthsLabel);
            grid.Children.Add(berthsLabel);

            var avgSeedLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(avgSeedLabel, 0);
            Grid.SetColumn(avgSeedLabel, 5);
            // F1 rounds to one decimal place, so an average seed of 3.46 shows as "3.5".
            avgSeedLabel.SetBinding(Label.TextProperty, new Binding("AvgSeed", stringFormat: "{0:F1}"));
            grid.Children.Add(avgSeedLabel);

            return new ViewCell { View = grid };
        }
    }
}
