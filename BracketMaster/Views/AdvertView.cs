/*
 * Defines a content-less Xamarin.Forms view whose only state is a bindable ad unit id string,
 * defaulting to empty.
 */
using Xamarin.Forms;

namespace BracketMaster.Views
{
    public class AdvertView : View
    {
        /// <summary>
        /// OneTime mode applies a bound source value once and ignores its later changes.
        /// </summary>
        public static readonly BindableProperty AdUnitIdProperty = 
            BindableProperty.Create ("AdUnitId",
                                     typeof (string),
                                     typeof (AdvertView),
                                     string.Empty,
                                     BindingMode.OneTime);

        public string AdUnitId
        {
            set { SetValue(AdUnitIdProperty, value); }
            get { return (string)GetValue(AdUnitIdProperty); }
        }
    }
}
