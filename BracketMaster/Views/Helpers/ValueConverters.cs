/*
 * These are Xamarin.Forms binding converters and a ListView behavior. They turn booleans into
 * highlight colors or captions, integers into ordinals or round names, result text into highlight
 * colors, and two-character win/loss codes into text colors. Each ConvertBack reverses its Convert
 * by comparing against the same fields or literals, so changing a color or string in one direction
 * needs the matching change in the other. RoundNameConverter gets its year from the Text of a
 * Label passed as the converter parameter. Most Convert methods cast value directly and expect a
 * non-null value of the right type.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

using BracketMaster.ViewModels;

namespace BracketMaster.Views.Helpers
{
    /// <summary>
    /// ConvertBack returns true only for the exact highlight color; white, any other color and null
    /// all give false.
    /// </summary>
    internal class BoolToHilightColorConverter : IValueConverter
    {
        private Color hilightColor = Color.FromHex("#FFFF88");
        private Color regularColor = Color.White;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((bool)value) ? hilightColor : regularColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((value != null) && ((Color)value) == hilightColor)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Captions are settable properties, so each use can supply its own pair. ConvertBack returns
    /// true only when the text equals TrueText, so FalseText or any other string gives false, and
    /// if TrueText is unset a null value matches it.
    /// </summary>
    internal class BoolToStringConverter : IValueConverter
    {
        public string TrueText { get; set; }
        public string FalseText { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!((bool)value))
            {
                return FalseText;
            }

            return TrueText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string text = (value != null) ? value.ToString() : null;
            if (text == TrueText)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Turns true into false and false into true, both ways.
    /// </summary>
    internal class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }
    }

    /// <summary>
    /// Clears the selection right after an item is picked, so the list shows no lasting selection
    /// and the same row can be picked again.
    /// </summary>
    public class ListViewDeselectItemBehavior : Behavior<ListView>
    {
        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.ItemSelected += BindableOnItemSelected;
        }

        /// <summary>
        /// Removes the handler added in OnAttachedTo so a detached ListView stops having its
        /// selection cleared.
        /// </summary>
        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.ItemSelected -= BindableOnItemSelected;
            base.OnDetachingFrom(bindable);
        }

        /// <summary>
        /// Setting SelectedItem to null raises ItemSelected again with a null item, so other
        /// handlers on the event may see that second call.
        /// </summary>
        void BindableOnItemSelected(object sender, SelectedItemChangedEventArgs selectedItemChangedEventArgs)
        {
            (sender as ListView).SelectedItem = null;
        }
    }

    /// <summary>
    /// Chooses the suffix from the last two digits: value % 100 is split into a tens digit
    /// (quotient) and a units digit (remainder). Teens always take "th", so 112 gives 12, quotient
    /// 1, "112th". Otherwise the units digit decides: 23 gives "23rd" and 101 gives "101st".
    /// Negative numbers get a negative remainder and fall to "th".
    /// </summary>
    internal class OrdinalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = string.Empty;

            // Zero is returned without any suffix.
            if ((int)value == 0)
            {
                return "0";
            }

            int remainder;
            int quotient = Math.DivRem((int)value % 100, 10, out remainder);

            if (quotient  == 1)
            {
                result = ((int)value).ToString() + "th";
            }
            else
            {
                switch (remainder)
                {
                    case 1:
                        result = ((int)value).ToString() + "st";
                        break;
                    case 2:
                        result = ((int)value).ToString() + "nd";
                        break;
                    case 3:
                        result = ((int)value).ToString() + "rd";
                        break;
                    default:
                        result = ((int)value).ToString() + "th";
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Expects a number followed by a two-letter suffix: "23rd" is cut to "23" and parsed to
        /// 23.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string text = (string)value;
            text = text.Substring(0, text.Length - 2);

            return int.Parse(text);
        }
    }

    /// <summary>
    /// Only four exact, case-sensitive result strings (including the ® sign) get a color; any other
    /// text and null stay white. ConvertBack maps those four colors back to their strings and turns
    /// every other color, and null, into "Lost in Opening Round".
    /// </summary>
    internal class ResultStringToHilightColorConverter : IValueConverter
    {
        private Color hilightColor1 = Color.FromHex("#FFDD55");
        private Color hilightColor2 = Color.FromHex("#FFFF77");
        private Color hilightColor3 = Color.FromHex("#96FF96");
        private Color hilightColor4 = Color.FromHex("#96E4FF");
        private Color regularColor = Color.White;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Color resultColor = regularColor;

            if (value != null)
            {
                string text = value as string;
                if (text.Equals("Won Championship"))
                {
                    resultColor = hilightColor1;
                }
                else if (text.Equals("Lost in Finals"))
                {
                    resultColor = hilightColor2;
                }
                else if (text.Equals("Lost in Final Four®"))
                {
                    resultColor = hilightColor3;
                }
                else if (text.Equals("Lost in Elite Eight®"))
                {
                    resultColor = hilightColor4;
                }
            }

            return resultColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = "Lost in Opening Round";
            if (value != null)
            {
                if (((Color)value) == hilightColor1)
                {
                    result = "Won Championship";
                }
                else if (((Color)value) == hilightColor2)
                {
                    result = "Lost in Finals";
                }
                else if (((Color)value) == hilightColor3)
                {
                    result = "Lost in Final Four®";
                }
                else if (((Color)value) == hilightColor4)
                {
                    result = "Lost in Elite Eight®";
                }
                else
                {
                    result = "Lost in Opening Round";
                }
            }

            return result;
        }
    }

    /// <summary>
    /// The parameter must be a Label whose Text parses as a year. Round 1 maps to names[0], the
    /// Final. For example, in 2023 value 2 gives "Final Four®", and value 8 runs past the seven
    /// names and gives "Round 8". ConvertBack returns the position plus one, so an unknown name
    /// gives 0.
    /// </summary>
    internal class RoundNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = string.Empty;

            string[] names = BracketInfo.GetRoundNames(int.Parse((parameter as Label).Text));
            int roundNum = (int)value;
            if (roundNum - 1 < names.Length)
            {
                result = names[roundNum - 1];
            }
            else
            {
                result = $"Round {roundNum}";
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Array.IndexOf(BracketInfo.GetRoundNames(int.Parse((parameter as Label).Text)), value as string) + 1;
        }
    }

    /// <summary>
    /// Expects a two-character code: the first digit selects a case and the second is compared with
    /// the parameter string. With "0" the text is black. With "1" it is green when the second digit
    /// matches and black otherwise. With "2" it is red when it matches and black otherwise. With
    /// "3" it is green when it matches and red otherwise. With "4" it is always red. Any other code
    /// or length gives black. For example, "31" gives green with parameter "1" and red with
    /// parameter "2".
    /// </summary>
    internal class WinLossColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Color resultTextColor = Color.Black;
            string text = value as string;
            if (text?.Length == 2)
            {
                string leftChar = text[0].ToString();
                string rightChar = text[1].ToString();
                string param = parameter as string;
                if (leftChar.Equals("0"))
                {
                    resultTextColor = Color.Black;
                }
                else if (leftChar.Equals("1"))
                {
                    if (rightChar.Equals(param))
                    {
                        resultTextColor = Color.DarkGreen;
                    }
                    else
                    {
                        resultTextColor = Color.Black;
                    }
                }
                else if (leftChar.Equals("2"))
                {
                    if (rightChar.Equals(param))
                    {
                        resultTextColor = Color.Red;
                    }
                    else
                    {
                        resultTextColor = Color.Black;
                    }
                }
                else if (leftChar.Equals("3"))
                {
                    if (rightChar.Equals(param))
                    {
                        resultTextColor = Color.DarkGreen;
                    }
                    else
                    {
                        resultTextColor = Color.Red;
                    }
                }
                else if (leftChar.Equals("4"))
                {
                    resultTextColor = Color.Red;
                }
                else
                {
                    resultTextColor = Color.Black;
                }
            }
            else
            {
                resultTextColor = Color.Black;
            }

            return resultTextColor;
        }

        /// <summary>
        /// Only the parameters "1" and "2" produce a code. Each color maps to a code that Convert
        /// turns back into that color for the same parameter. For example, with "1" green gives
        /// "11", red gives "21" and any other color gives "12". Any other parameter gives an empty
        /// string.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string param = parameter as string;
            if (param.Equals("1"))
            {
                if (value.Equals(Color.DarkGreen))
                {
                    return $"11";
                }
                else if (value.Equals(Color.Red))
                {
                    return $"21";
                }
                else
                {
                    return $"12";
                }
            }
            else if (param.Equals("2"))
            {
                if (value.Equals(Color.DarkGreen))
                {
                    return $"12";
                }
                else if (value.Equals(Color.Red))
                {
                    return $"22";
                }
                else
                {
                    return $"11";
                }
            }

            return string.Empty;
        }
    }
}
