/*
 * Builds the list cell for each game on the team bracket page. Each cell stacks a round label, a
 * location label and a GameView bound to the game item, and routes seed taps to the page's
 * handlers. The round label's converter is looked up first in the page's resources, then in the
 * application's.
 */
using BracketMaster.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;
namespace BracketMaster.Views
{
    public partial class TeamBracketPage : SytelinContentPage
    {
        private DataTemplate CreateGameTemplate()
        {
            // The factory runs for each cell the list creates, so every cell gets its own views
            // and handler subscriptions.
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();

                var stack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.Start
                };

                var roundLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Fill
                };
                // Round is converted with TheTourneyYear as the parameter; with a null converter
                // the binding shows Round unconverted.
                roundLabel.SetBinding(Label.TextProperty, new Binding("Round",
                    converter: FindRoundNameConverter(),
                    converterParameter: TheTourneyYear));
                stack.Children.Add(roundLabel);

                var locationLabel = new Label
                {
                    FontSize = 12,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                locationLabel.SetBinding(Label.TextProperty, new Binding("Geolocation.Name"));
                stack.Children.Add(locationLabel);

                var gameView = new GameView();
                // "." binds the whole game object rather than one of its properties.
                gameView.SetBinding(GameView.GameProperty, new Binding("."));
                gameView.SetValue(GameView.BracketHeightProperty, 30d);
                gameView.SetValue(GameView.TeamNameWidthProperty, 94d);
                gameView.Seed1Tapped += GameView_Seed1Tapped;
                gameView.Seed2Tapped += GameView_Seed2Tapped;
                stack.Children.Add(gameView);

                cell.View = stack;
                return cell;
            });
        }

        private IValueConverter FindRoundNameConverter()
        {
            object converter;
            // Page resources take precedence over application ones; an entry that isn't an
            // IValueConverter becomes null through "as".
            if (Resources != null && Resources.TryGetValue("RoundNameConverter", out converter))
                return converter as IValueConverter;
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue("RoundNameConverter", out converter))
                return converter as IValueConverter;
            return null;
        }
    }
}
