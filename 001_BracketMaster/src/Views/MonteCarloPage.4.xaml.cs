using Xamarin.Forms;

namespace BracketMaster.Views
{
    public partial class MonteCarloPage : SytelinContentPage
    {
        private sealed partial class MonteCarloResultTemplate
        {
            /// <summary>
            /// Builds one list row as a ViewCell, so the list gets a cell rather than a bare view.
            /// The seven data columns match the order seed, logo, name, odds, region, wins, final
            /// fours.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    Padding = new Thickness(5, 2, 0, 0),
                    HorizontalOptions = LayoutOptions.Start,
                    RowSpacing = 0,
                    ColumnSpacing = 4,
                    BackgroundColor = Color.White
                };

                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = PlatformWidth(22, 26) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(24) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = PlatformWidth(166, 172) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = PlatformWidth(82, 88) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = PlatformWidth(82, 84) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = PlatformWidth(44, 48) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = PlatformWidth(62, 66) });
                // The trailing 10-unit column holds no view. It only pads the right edge of the
                // row.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
                // A single auto-height row lets the row grow to fit the tallest label or image.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var seedLabel = new Label();
                Grid.SetRow(seedLabel, 0);
                Grid.SetColumn(seedLabel, 0);
                // Binding paths start from the row's binding context. Team.Team reaches through
                // the row's Team to the inner team object that holds the icon and name.
                seedLabel.SetBinding(Label.TextProperty, "Team.SeedNum");
                grid.Children.Add(seedLabel);

                var teamImage = new Image();
                Grid.SetRow(teamImage, 0);
                Grid.SetColumn(teamImage, 1);
                teamImage.SetBinding(Image.SourceProperty, "Team.Team.IconSource");
                var imageTap = new TapGestureRecognizer();
                // Tap handlers are wired on the page instance held in root, so every row reports
                // back to the same page.
                imageTap.Tapped += root.OnTeamImageTapped;
                teamImage.GestureRecognizers.Add(imageTap);
                grid.Children.Add(teamImage);

                var nameLabel = new Label();
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 2);
                nameLabel.SetBinding(Label.TextProperty, "Team.Team.Name");
                var nameTap = new TapGestureRecognizer();
                nameTap.Tapped += root.OnTeamNameTapped;
                nameLabel.GestureRecognizers.Add(nameTap);
                grid.Children.Add(nameLabel);

                var oddsLabel = new Label();
                Grid.SetRow(oddsLabel, 0);
                Grid.SetColumn(oddsLabel, 3);
                oddsLabel.SetBinding(Label.TextProperty, "Odds");
                // End alignment right-aligns the numeric columns so their digits line up from row
                // to row.
                oddsLabel.HorizontalOptions = LayoutOptions.End;
                grid.Children.Add(oddsLabel);

                var regionLabel = new Label();
                Grid.SetRow(regionLabel, 0);
                Grid.SetColumn(regionLabel, 4);
                regionLabel.SetBinding(Label.TextProperty, "Region");
                regionLabel.HorizontalOptions = LayoutOptions.Center;
                grid.Children.Add(regionLabel);

                var winsLabel = new Label();
                Grid.SetRow(winsLabel, 0);
                Grid.SetColumn(winsLabel, 5);
                winsLabel.SetBinding(Label.TextProperty, "TourneyWins");
                winsLabel.HorizontalOptions = LayoutOptions.End;
                grid.Children.Add(winsLabel);

                var finalFoursLabel = new Label();
                Grid.SetRow(finalFoursLabel, 0);
                Grid.SetColumn(finalFoursLabel, 6);
                finalFoursLabel.SetBinding(Label.TextProperty, "FinalFours");
                finalFoursLabel.HorizontalOptions = LayoutOptions.End;
                grid.Children.Add(finalFoursLabel);

                var cell = new ViewCell();
                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Returns a fixed width in device-independent units. Android gets the second argument
            /// and every other platform the first. For example, PlatformWidth(82, 88) gives 88 on
            /// Android and 82 elsewhere.
            /// </summary>
            private static GridLength PlatformWidth(double defaultWidth, double androidWidth)
            {
                return new GridLength(Device.RuntimePlatform == Device.Android ? androidWidth : defaultWidth);
            }
        }
    }
}
