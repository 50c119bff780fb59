/*
 * Builds the About screen: the constructor makes one AboutViewModel that serves as both binding
 * source and handler state. Each time the page appears it loads the about data only if it is still
 * unset. Tap handlers open the website, push a bundled privacy-policy help page, or open the app's
 * store review page, each chosen by runtime platform.
 */
using BracketMaster.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : SytelinContentPage
    {
        /// <summary>
        /// Held as a field so the tap handlers read the same instance that the page is bound to.
        /// </summary>
        readonly AboutViewModel viewModel;

        public AboutPage()
        {
            InitializeComponent();

            BindingContext = viewModel = new AboutViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // if the number, etc has not been loaded, call the load function from viewmodel
            if ( viewModel.VersionNumber == String.Empty )
            {
                // Runs only while VersionNumber is still empty, so returning to the page does not
                // reload data already filled in.
                viewModel.LoadAboutCommand.Execute(null);
            }
        }

        async void WebSite_Tapped(object sender, EventArgs e)
        {
            await Launcher.OpenAsync(new System.Uri("https://fenbevel.net"));
        }

        void Privacy_Tapped(object sender, EventArgs e)
        {
            // On a platform other than Android, iOS or UWP, no branch matches and HelpPage
            // receives this empty name.
            string helpPage = string.Empty;

            // Open Privacy policy here
            if (Device.RuntimePlatform == Device.Android)
            {
                // On Android the amazonStore flag chooses between two policy pages.
                if (viewModel.amazonStore == true)
                {
                    helpPage = "HelpPrivacyPolicyAmazon.html";
                }
                else
                {
                    helpPage = "HelpPrivacyPolicyAndroid.html";
                }
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                helpPage = "HelpPrivacyPolicyIOS.html";
            }
            else if (Device.RuntimePlatform == Device.UWP)
            {
                helpPage = "HelpPrivacyPolicyWindows.html";
            }

            Navigation.PushAsync(new HelpPage(helpPage));
        }

        async void RateApp_Tapped(object sender, EventArgs e)
        {
            string url;

            if (Device.RuntimePlatform == Device.Android)
            {
                // The same flag chooses which store URI scheme opens on Android.
                if (viewModel.amazonStore == true)
                {
                    url = "amzn://apps/android?p=net.fenbevel.BracketMasterAmz";
                }
                else
                {
                    url = "market://details?id=net.fenbevel.BracketMaster";
                }

                await Launcher.OpenAsync(new System.Uri(url));
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                string AppID = "YOUR_APP_STORE_ID";
                url = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=" + AppID + "&onlyLatestVersion=true&pageNumber=0&sortOrdering=1&type=Purple+Software";
                await Launcher.OpenAsync(new System.Uri(url));
            }
            else if (Device.RuntimePlatform == Device.UWP)
            {
                // UWP gets no URI; a platform service registered with DependencyService opens the
                // store instead.
                await DependencyService.Get<IOpenStore>().OpenStore();
            }
        }


    }
}
