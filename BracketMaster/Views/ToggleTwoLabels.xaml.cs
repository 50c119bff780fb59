/*
 * Implements a two-button on/off switch whose state is the bindable IsToggled property.
 * leftButton_Clicked sets it true and rightButton_Clicked sets it false, each raising Toggled only
 * when the value actually changes. IsToggled's change callback restyles the buttons: the active
 * one gets a dark green border at full opacity, and the other gets a black border at 0.4 opacity.
 * Changing either caption gives both buttons one shared width, based on the longer caption.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BracketMaster.Views
{
  [XamlCompilation (XamlCompilationOptions.Compile)]
  public partial class ToggleTwoLabels : ContentView
  {
    public ToggleTwoLabels()
    {
      // Must run first, because it creates onButton and offButton, which SetButtonState uses.
      InitializeComponent();
      // Seeds both captions with empty strings, so a caption change can read the other
      // caption's Length.
      SetValue (IsToggledProperty, true);
      SetValue (TextOnProperty, string.Empty);
      SetValue (TextOffProperty, string.Empty);
      // Setting IsToggled to its default of true raises no change callback, so the buttons are
      // styled explicitly here. The empty captions match their defaults too, so the width stays at
      // 112 until a caption changes.
      SetButtonState ();
    }

    void leftButton_Clicked (object sender, EventArgs e)
    {
      // Tapping the side that is already active does nothing and raises no event.
      if (!(bool)GetValue (IsToggledProperty))
      {
        SetValue (IsToggledProperty, true);
        // Raised after the state and, through its change handler, the visuals are updated, so
        // handlers see the new IsToggled.
        Toggled?.Invoke (this, EventArgs.Empty);
      }
    }

    void rightButton_Clicked (object sender, EventArgs e)
    {
      if ((bool)GetValue (IsToggledProperty))
      {
        SetValue (IsToggledProperty, false);
        Toggled?.Invoke (this, EventArgs.Empty);
      }
    }

    void SetButtonState ()
    {
      if ((bool)GetValue (IsToggledProperty))
      {
        onButton.BorderColor = onColor;
        onButton.Opacity = onOpacity;
        offButton.BorderColor = offColor;
        offButton.Opacity = offOpacity;
      }
      else
      {
        onButton.BorderColor = offColor;
        onButton.Opacity = offOpacity;
        offButton.BorderColor = onColor;
        offButton.Opacity = onOpacity;
      }
    }

    public event EventHandler Toggled;

    /// <summary>
    /// The starting width, which equals the formula's result for a 14-character caption.
    /// </summary>
    double ButtonWidth = 112;

    void SetButtonWidth (double newMaxLen)
    {
      // Allows 8 units per character, for example 7 characters gives 7 * 16 / 2 = 56.
      double newWidth = (newMaxLen * 16) / 2;

      // Writes WidthRequest only on a real change.
      if (newWidth != ButtonWidth)
      {
        ButtonWidth = newWidth;
        onButton.WidthRequest = ButtonWidth;
        offButton.WidthRequest = ButtonWidth;
      }
    }

    public bool IsToggled
    {
      get { return (bool) GetValue (IsToggledProperty); }
      set {SetValue (IsToggledProperty, value);}
    }

    public string TextOn
    {
      get { return (string) GetValue (TextOnProperty); }
      set { SetValue (TextOnProperty, value); }
    }

    public string TextOff
    {
      get { return (string) GetValue (TextOffProperty); }
      set { SetValue (TextOffProperty, value); }
    }

    static void OnTextChanged (BindableObject bindable, object oldValue, object newValue)
    {
      var toggle = (ToggleTwoLabels) bindable;
      // Either caption's callback reads both captions, so the buttons always fit the longer one.
      double max_len = Math.Max (toggle.TextOn.Length, toggle.TextOff.Length);
      toggle.SetButtonWidth (max_len);
    }

    /// <summary>
    /// TwoWay, so taps flow back to a bound source. Any change, by code, XAML or a binding, updates
    /// the buttons.
    /// </summary>
    public static readonly BindableProperty IsToggledProperty 
      = BindableProperty.Create ("IsToggled", typeof (bool), typeof (ToggleTwoLabels), true, BindingMode.TwoWay,
          propertyChanged: (bindable, oldValue, newValue) => ((ToggleTwoLabels) bindable).SetButtonState ());

    public static readonly BindableProperty TextOnProperty 
      = BindableProperty.Create ("TextOn", typeof (string), typeof (ToggleTwoLabels), string.Empty, propertyChanged: OnTextChanged);

    public static readonly BindableProperty TextOffProperty 
      = BindableProperty.Create ("TextOff", typeof (string), typeof (ToggleTwoLabels), string.Empty, propertyChanged: OnTextChanged);

    /// <summary>
    /// These are static, so every instance shares the same styling values.
    /// </summary>
    static Color onColor = Color.DarkGreen;
    static Color offColor = Color.Black;
    static double onOpacity = 1.0, offOpacity = 0.4;
  }
}
