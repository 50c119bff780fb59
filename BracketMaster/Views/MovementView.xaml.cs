using System;

using Xamarin.Essentials;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MovementView : ContentView
    {
        /// <summary>
        /// Each direction starts enabled, and the two-way binding lets a bound source see values
        /// set on the view. A change by code or by a binding dims a disabled arrow to 0.5.
        /// </summary>
        public static readonly BindableProperty UpIsEnabledProperty = BindableProperty.Create(
            propertyName: "UpIsEnabled",
            returnType: typeof(bool),
            declaringType: typeof(MovementView),
            defaultValue: true,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((MovementView)bindable).upImage.Opacity = (bool)newValue ? 1.0 : 0.5);

        public static readonly BindableProperty DownIsEnabledProperty = BindableProperty.Create(
            propertyName: "DownIsEnabled",
            returnType: typeof(bool),
            declaringType: typeof(MovementView),
            defaultValue: true,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((MovementView)bindable).downImage.Opacity = (bool)newValue ? 1.0 : 0.5);

        public static readonly BindableProperty LeftIsEnabledProperty = BindableProperty.Create(
            propertyName: "LeftIsEnabled",
            returnType: typeof(bool),
            declaringType: typeof(MovementView),
            defaultValue: true,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((MovementView)bindable).leftImage.Opacity = (bool)newValue ? 1.0 : 0.5);

        public static readonly BindableProperty RightIsEnabledProperty = BindableProperty.Create(
            propertyName: "RightIsEnabled",
            returnType: typeof(bool),
            declaringType: typeof(MovementView),
            defaultValue: true,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((MovementView)bindable).rightImage.Opacity = (bool)newValue ? 1.0 : 0.5);

        /// <summary>
        /// Raised with this view as sender and EventArgs.Empty, only for a tap on an enabled arrow.
        /// </summary>
        public event EventHandler UpClicked;
        public event EventHandler DownClicked;
        public event EventHandler LeftClicked;
        public event EventHandler RightClicked;

        public MovementView()
        {
            InitializeComponent();
        }

        public bool UpIsEnabled
        {
            get { return (bool)GetValue(UpIsEnabledProperty); }
            // Enabled shows at opacity 1.0 and disabled at 0.5 (set when the property changes).
            // FlashImage restores these same two values, so change both places together.
            set
            {
                SetValue(UpIsEnabledProperty, value);
            }
        }

        public bool DownIsEnabled
        {
            get { return (bool)GetValue(DownIsEnabledProperty); }
            set
            {
                SetValue(DownIsEnabledProperty, value);
            }
        }

        public bool LeftIsEnabled
        {
            get { return (bool)GetValue(LeftIsEnabledProperty); }
            set
            {
                SetValue(LeftIsEnabledProperty, value);
            }
        }

        public bool RightIsEnabled
        {
            get { return (bool)GetValue(RightIsEnabledProperty); }
            set
            {
                SetValue(RightIsEnabledProperty, value);
            }
        }

        void OnUpClicked(object sender, EventArgs e)
        {
            // A tap on a disabled arrow does nothing: no flash and no event. On an enabled arrow
            // the flash starts before listeners run.
            if (UpIsEnabled)
            {
                //… Flash the image.
                FlashImage(sender, this.GetType().GetProperty("UpIsEnabled"));
                //… If someone is listening, raise this event.
                UpClicked?.Invoke(this, EventArgs.Empty);
            }
        }

        void OnDownClicked(object sender, EventArgs e)
        {
            if (DownIsEnabled)
            {
                //… Flash the image.
                FlashImage(sender, this.GetType().GetProperty("DownIsEnabled"));
                //… If someone is listening, raise this event.
                DownClicked?.Invoke(this, EventArgs.Empty);
            }
        }

        void OnLeftClicked(object sender, EventArgs e)
        {
            if (LeftIsEnabled)
            {
                //… Flash the image.
                FlashImage(sender, this.GetType().GetProperty("LeftIsEnabled"));
                //… If someone is listening, raise this event.
                LeftClicked?.Invoke(this, EventArgs.Empty);
            }
        }

        void OnRightClicked(object sender, EventArgs e)
        {
            if (RightIsEnabled)
            {
                //… Flash the image.
                FlashImage(sender, this.GetType().GetProperty("RightIsEnabled"));
                //… If someone is listening, raise this event.
                RightClicked?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// propertyInfo must name one of the four bool IsEnabled properties. It is read only when
        /// the timer fires, not at the tap.
        /// </summary>
        void FlashImage(object sender, System.Reflection.PropertyInfo propertyInfo)
        {
            if (sender != null)
            {
                // The tap recognizer passes the tapped Image as sender. Any other type throws
                // here.
                var image = (Image)sender;
                //… Flash the image briefly.
                image.Opacity = 0.75;
                // The flash is 75% opacity at 90% scale. The timer callback resets both.
                image.Scale = 0.9;
                // Runs once, 250 ms after the tap. Returning false stops the timer.
                Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
                {
                    //… Restore the image to its original state.
                    bool isEnabled = (bool)propertyInfo.GetValue(this);
                    // Uses the enabled state at restore time, so an arrow disabled during the 250
                    // ms ends dimmed at 0.5.
                    if (isEnabled)
                        image.Opacity = 1.0;
                    else
                        image.Opacity = 0.5;
                    image.Scale = 1.0;
                    //… Must return false for the timer to stop and the image to remain as is.
                    return false;
                });
            }
        }
    }
}
