/*
 * Displays one bracket game as a Xamarin.Forms content view whose bindable properties carry the
 * game, bracket row height, team name width and a visibility flag. Assigning a Game whose Id is
 * above zero makes the view visible by setting Opacity to 1. Taps on either seed are re-raised as
 * public events with this view as sender.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BracketMaster.ViewModels;
using BracketMaster.Models;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GameView : ContentView
    {
        /// <summary>
        /// Binds two-way by default, and every change runs OnGameChanged below.
        /// </summary>
        public static readonly BindableProperty GameProperty = BindableProperty.Create("Game", typeof(Game), typeof(GameView), new Game(), defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnGameChanged);
        public static readonly BindableProperty BracketHeightProperty = BindableProperty.Create("BracketHeight", typeof(double), typeof(GameView), 24.0, propertyChanged: null);
        public static readonly BindableProperty TeamNameWidthProperty = BindableProperty.Create("TeamNameWidth", typeof(double), typeof(GameView), 88.0, propertyChanged: null);
        public static readonly BindableProperty ShowGameProperty = BindableProperty.Create("ShowGame", typeof(bool), typeof(GameView), false, defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);

        public Game Game { get { return (Game)GetValue(GameProperty); } set { SetValue(GameProperty, value); } }

         

        public double BracketHeight { get { return (double)GetValue(BracketHeightProperty); }  set { SetValue(BracketHeightProperty, value); } }

        public double TeamNameWidth { get { return (double)GetValue(TeamNameWidthProperty); } set { SetValue(TeamNameWidthProperty, value); } }

        /// <summary>
        /// Visibility is done with Opacity, so a hidden view still takes up its layout space.
        /// </summary>
        public bool ShowGame { get { return (bool)GetValue(ShowGameProperty); } set { if (value == true) {Opacity = 1.0;} else { Opacity = 0.0; } SetValue(ShowGameProperty, value); } }

        public GameView()
        {
            InitializeComponent();

            SetValue(MinimumHeightRequestProperty, 80.0);
            SetValue(MinimumWidthRequestProperty, 168.0);
            // The CLR setter is also called because only it sets Opacity to 0.
            SetValue(ShowGameProperty, false);
            ShowGame = false;
        }

        static void OnGameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var thisBindable = (GameView)bindable;
            thisBindable.OnGameChanged((Game)oldValue,(Game)newValue);
        }

        void OnGameChanged(Game oldValue, Game newValue)
        {
           //update my value of Game
            Game = newValue;
            // if newValue.id >0, show it
            if(newValue?.Id > 0)
            {
                ShowGame = true;
                SetValue(ShowGameProperty, true);
            }
            //set this value
            SetValue(GameProperty, newValue);
        }

        /// <summary>
        /// Both events pass this view as sender, so handlers can read its Game to tell which
        /// matchup was tapped.
        /// </summary>
        public event EventHandler Seed1Tapped;
        public event EventHandler Seed2Tapped;

        private void OnSeed1Tapped(Object sender, EventArgs e)
        {

            Seed1Tapped?.Invoke(this, EventArgs.Empty);
        }

        private void OnSeed2Tapped(Object sender, EventArgs e)
        {

            Seed2Tapped?.Invoke(this, EventArgs.Empty);
        }
    }
}
