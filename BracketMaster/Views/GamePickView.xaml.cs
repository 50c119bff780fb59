/*
 * Shows one bracket game and lets the user pick its winner with two check boxes that act as a pair
 * of radio buttons. A new Game arriving through the two-way binding runs OnGameChanged, which
 * makes the view visible when the game has a positive Id, and the Game setter checks whichever
 * seed has the higher score. The check-box handlers keep exactly one seed selected, rewrite the
 * scores to 1–0 or 0–1, set Seed1Won and raise Seed1Picked or Seed2Picked. Taps on a seed are
 * forwarded as Seed1Tapped or Seed2Tapped.
 */
using BracketMaster.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GamePickView : ContentView
    {
        /// <summary>
        /// Two-way binding lets picks made here flow back to the bound source, and every change of
        /// the value is routed through OnGameChanged.
        /// </summary>
        public static readonly BindableProperty GameProperty = BindableProperty.Create("Game", typeof(Game),
            typeof(GamePickView), defaultValue: new Game(), defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnGameChanged);

        public static readonly BindableProperty BracketHeightProperty = BindableProperty.Create("BracketHeight",
            typeof(double), typeof(GamePickView), defaultValue: 24.0, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty TeamNameWidthProperty = BindableProperty.Create("TeamNameWidth",
            typeof(double), typeof(GamePickView), defaultValue: 88.0, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Visibility is applied as Opacity only inside the ShowGame setter, so a bare SetValue on
        /// this property leaves the opacity unchanged.
        /// </summary>
        public static readonly BindableProperty ShowGameProperty = BindableProperty.Create("ShowGame",
            typeof(bool), typeof(GamePickView), defaultValue: false, defaultBindingMode: BindingMode.TwoWay);

        public event EventHandler Seed1Tapped;
        public event EventHandler Seed2Tapped;

        public event EventHandler Seed1Picked;
        public event EventHandler Seed2Picked;

        public GamePickView()
        {
            InitializeComponent();

            // Minimum size request of 80 high by 168 wide.
            SetValue(MinimumHeightRequestProperty, 80.0);
            SetValue(MinimumWidthRequestProperty, 168.0);

            SetValue(ShowGameProperty, false);
            // Goes through the setter so the view actually starts at Opacity 0, which the SetValue
            // above does not do.
            ShowGame = false;
        }

        private static void OnGameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((GamePickView)bindable).OnGameChanged((Game)oldValue, (Game)newValue);
        }

        private void OnGameChanged(Game oldValue, Game newValue)
        {
            // Assigning through the setter syncs the check boxes to the new scores. A game with a
            // null or non-positive Id never hides the view; it only leaves ShowGame as it was.
            Game = newValue;

            if( newValue?.Id > 0 )
            {
                ShowGame = true;
                SetValue(ShowGameProperty, true);
            }

            SetValue(GameProperty, newValue);
        }

        public Game Game
        {
            get { return (Game)GetValue(GameProperty); }
            set {
                // The check boxes may not exist yet during XAML setup. Tied scores leave both
                // boxes as they are; for example 2–1 checks seed 1 and unchecks seed 2.
                if( checkSeed1 != null && value != null )
                {
                    if( value.Seed1Score > value.Seed2Score )
                    {
                        checkSeed1.IsChecked = true;
                        checkSeed2.IsChecked = false;
                    }
                    else if( value.Seed1Score < value.Seed2Score )
                    {
                        checkSeed2.IsChecked = true;
                        checkSeed1.IsChecked = false;
                    }
                }

                SetValue(GameProperty, value);
            }
        }

        public double BracketHeight
        {
            get { return (double)GetValue(BracketHeightProperty); }
            set { SetValue(BracketHeightProperty, value); }
        }

        public double TeamNameWidth
        {
            get { return (double)GetValue(TeamNameWidthProperty); }
            set { SetValue(TeamNameWidthProperty, value); }
        }

        public bool ShowGame
        {
            get { return (bool)GetValue(ShowGameProperty); }
            set {

                if( value == true)
                {
                    Opacity = 1.0;
                }
                else
                {
                    // Hides the view by transparency rather than removing it from layout, so it
                    // keeps its space.
                    Opacity = 0.0;
                }

                SetValue(ShowGameProperty, value);
            }
        }

        private void OnSeed1Tapped(object sender, EventArgs e)
        {
            // Sender is this view, so a listener can tell which game was tapped.
            Seed1Tapped?.Invoke(this, EventArgs.Empty);
        }

        private void OnSeed2Tapped(object sender, EventArgs e)
        {
            Seed2Tapped?.Invoke(this, EventArgs.Empty);
        }

        private void CheckSeed1_CheckBoxChanged(object sender, bool newValue)
        {
            // A Seed1Id of 0 marks a bye, which can never be picked as winner.
            if( Game.Seed1Id == 0 )
            {
                checkSeed1.IsChecked = false;   // cannot win a BYE
                return;
            }

            // because this is a radio button setup calling this when newvalue is false should not occur.
            if( newValue == true)
            {
                // Acts only when seed 1 is not already ahead, so re-checking an existing pick
                // raises no event. Example: 0–0 becomes 1–0 with Seed1Won true.
                if( Game.Seed1Score <= Game.Seed2Score )
                {
                    checkSeed2.IsChecked = false;

                    Game.Seed1Score = 1;
                    Game.Seed2Score = 0;

                    Game.Seed1Won = true;

                    Seed1Picked?.Invoke(this, EventArgs.Empty);
                }
            }
            else
            {
                // Unchecking seed 1 moves the pick to seed 2 rather than leaving no winner.
                checkSeed2.IsChecked = true;    // refuse to allow unselect only select
            }
        }

        private void CheckSeed2_CheckBoxChanged(object sender, bool newValue)
        {
            // Both 0 and -1 are treated as a bye for seed 2.
            if( Game.Seed2Id == 0 || Game.Seed2Id == -1 )
            {
                checkSeed2.IsChecked = false;   // cannot win a BYE
                return;
            }

            // because this is a radio button setup calling this when newvalue is false should not occur.
            if( newValue == true )
            {
                // Mirror of the seed 1 case: 0–0 becomes 0–1 and Seed1Won is cleared.
                if( Game.Seed2Score <= Game.Seed1Score  )
                {
                    checkSeed1.IsChecked = false;

                    Game.Seed1Score = 0;
                    Game.Seed2Score = 1;

                    Game.Seed1Won = false;

                    Seed2Picked?.Invoke(this, EventArgs.Empty);
                }
            }
            else
            {
                // Unchecking seed 2 moves the pick back to seed 1.
                checkSeed1.IsChecked = true;    // refuse to allow unselect only select
            }
        }
    }
}
