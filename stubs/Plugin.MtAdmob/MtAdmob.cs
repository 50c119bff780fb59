// Stand-in for the MtAdmob ad plugin (not served). Ads are a service that is not rebuilt here:
// the banner view draws nothing and the test-device list is only kept.
using System.Collections.Generic;
using Xamarin.Forms;

namespace MarcTron.Plugin.Controls
{
    public class MTAdView : View
    {
        public static readonly BindableProperty AdsIdProperty =
            BindableProperty.Create(nameof(AdsId), typeof(string), typeof(MTAdView), string.Empty);

        public string AdsId
        {
            get { return (string)GetValue(AdsIdProperty); }
            set { SetValue(AdsIdProperty, value); }
        }
    }
}

namespace MarcTron.Plugin
{
    public class CrossMTAdmob
    {
        public static CrossMTAdmob Current { get; } = new CrossMTAdmob();

        public List<string> TestDevices { get; set; }
    }
}
