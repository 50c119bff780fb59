/*
 * Builds in code the list cell for one row of the trends table: a one-row grid whose six views
 * bind to Rank, IconSource, Name, Score, Championships and FinalFours on the row's binding
 * context. Taps on the icon or the name go to handlers on the owning page held in root, so root
 * must be set before LoadDataTemplate is called. Column widths depend on the runtime platform, and
 * Android gets wider columns. The result is a ViewCell whose View is that grid.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BracketMaster.Views
{
    public partial class TrendsPage : SytelinContentPage
    {
        private sealed partial class RowCellBuilder
        {
            /// <summary>
            /// The page whose OnImageTapped and OnNameTapped handlers are subscribed in every built
            /// cell; a null value makes LoadDataTemplate throw at the first subscription.
            /// </summary>
            internal TrendsPage root;

            /// <summary>
            /// Each call makes a new set of views, recognizers and subscriptions, so no control is
            /// shared between rows; the return type is object although the value is always a
            /// ViewCell.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var rankLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(rankLabel, 0);
                Grid.SetColumn(rankLabel, 0);
                // Bindings use plain property paths, so each label shows the string form of the
                // row item's value and updates only if that item raises change notifications.
                rankLabel.SetBinding(Label.TextProperty, "Rank");

                var imageTap = new TapGestureRecognizer();
                // The Tapped sender is the tapped Image, whose BindingContext is this row's item,
                // so the page handler can tell which row was hit.
                imageTap.Tapped += root.OnImageTapped;
                var iconImage = new Image
                {
                    GestureRecognizers =
                    {
                        imageTap
                    }
                };
                Grid.SetRow(iconImage, 0);
                Grid.SetColumn(iconImage, 1);
                iconImage.SetBinding(Image.SourceProperty, "IconSource");

                var nameTap = new TapGestureRecognizer();
                // Same pattern as the icon: only the name label and the icon react to taps, while
                // the numeric columns do not.
                nameTap.Tapped += root.OnNameTapped;
                var nameLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    GestureRecognizers =
                    {
                        nameTap
                    }
                };
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 2);
                nameLabel.SetBinding(Label.TextProperty, "Name");

                var scoreLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(scoreLabel, 0);
                Grid.SetColumn(scoreLabel, 3);
                scoreLabel.SetBinding(Label.TextProperty, "Score");

                var championshipsLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(championshipsLabel, 0);
                Grid.SetColumn(championshipsLabel, 4);
                championshipsLabel.SetBinding(Label.TextProperty, "Championships");

                var finalFoursLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(finalFoursLabel, 0);
                Grid.SetColumn(finalFoursLabel, 5);
                finalFoursLabel.SetBinding(Label.TextProperty, "FinalFours");

                // Child column indices 0 to 5 map to the first six definitions; the seventh, 10
                // units wide, has no child and only adds trailing space. Total width is
                // 42+24+172+76+76+78+10 = 478 on Android and 38+24+166+66+66+68+10 = 438
                // elsewhere, plus spacing and padding.
                var view = new Grid
                {
                    Padding = new Thickness(5, 2, 0, 0),
                    HorizontalOptions = LayoutOptions.Start,
                    RowSpacing = 0,
                    ColumnSpacing = 4,
                    BackgroundColor = Color.White,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition
                        {
                            // A GridLength built from a number alone is an absolute size, so these
                            // columns never stretch with the screen.
                            Width = new GridLength(Device.RuntimePlatform == Device.Android ? 42 : 38)
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(24)
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(Device.RuntimePlatform == Device.Android ? 172 : 166)
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(Device.RuntimePlatform == Device.Android ? 76 : 66)
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(Device.RuntimePlatform == Device.Android ? 76 : 66)
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(Device.RuntimePlatform == Device.Android ? 78 : 68)
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(10)
                        }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition
                        {
                            // The single row is fixed at 28 units, and with the top padding of 2
                            // each cell's content is 30 units tall.
                            Height = new GridLength(28)
                        }
                    },
                    Children =
                    {
                        rankLabel,
                        iconImage,
                        nameLabel,
                        scoreLabel,
                        championshipsLabel,
                        finalFoursLabel
                    }
                };

                var cell = new ViewCell();
                {
                    // A separate name scope per cell keeps any names inside this row apart from
                    // other rows and from the page.
                    NameScope.SetNameScope(cell, new NameScope());
                    cell.View = view;
                }

                return cell;
            }
        }
    }
}
