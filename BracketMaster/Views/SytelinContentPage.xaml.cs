/*
 * Works out the page's orientation on each size allocation and calls a virtual hook only when it
 * changes; by default the hook turns on iOS safe-area insets or zeroes the padding elsewhere.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

using BracketMaster.Models;

namespace BracketMaster.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public class SytelinContentPage : ContentPage
    {
        protected enum MyAppOrientation { Unknown, Landscape, Portrait };
        protected MyAppOrientation Orientation;
        /// <summary>
        /// Starts as Unknown, the enum's default, so the first allocation with a positive size
        /// fires the hook.
        /// </summary>
        protected MyAppOrientation PrevOrientation;

        protected override void OnSizeAllocated(double width, double height)
        {
            // A zero or negative size counts as Unknown, and a square size counts as Portrait.
            if (width <= 0 || height <= 0)
                Orientation = MyAppOrientation.Unknown;
            else if (width > height)
                Orientation = MyAppOrientation.Landscape;
            else
                Orientation = MyAppOrientation.Portrait;

            if (Orientation != PrevOrientation)
            {
                OnOrientationChange(Orientation);
                // This is set after the hook runs, so an override can still read the old
                // orientation here.
                PrevOrientation = Orientation;
            }

            base.OnSizeAllocated(width, height);
        }

        protected virtual void OnOrientationChange(MyAppOrientation orientation)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            }
            else
            {
                Padding = new Thickness(0, 0, 0, 0);
            }
        }
    }
}
