/*
 * Stores the two database paths on the repository, registers ad test devices on Android and iOS,
 * shows the main page, and closes the repository whenever the app goes to sleep.
 */
using System.Collections.Generic;
using BracketMaster.Services;
using BracketMaster.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BracketMaster
{
    public partial class App : Application
    {
        public App(string tourneyDbPath, string picksDbPath)
        {
            InitializeComponent();
            // Both paths are set before MainPage is created below.
            TourneyRepository.TourneyDbPath = tourneyDbPath;
            TourneyRepository.PicksDbPath = picksDbPath;

            List<string> testDevices = new List<string>();
            if (Device.RuntimePlatform == Device.Android)
            {
                testDevices.Add("ANDROID_TEST_DEVICE_ID_1");
                testDevices.Add("ANDROID_TEST_DEVICE_ID_2");
                testDevices.Add("ANDROID_TEST_DEVICE_ID_3");
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                testDevices.Add("kGADSimulatorID");
                testDevices.Add("IOS_TEST_DEVICE_ID_1");
            }

            // UWP never touches the ad plugin, while any other platform besides Android and iOS
            // gets an empty list.
            if (Device.RuntimePlatform != Device.UWP)
            {
                MarcTron.Plugin.CrossMTAdmob.Current.TestDevices = testDevices;
            }

            MainPage = new MainPage();
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
            // OnResume is empty, so nothing in this class reopens the repository after sleep.
            TourneyRepository.CloseRepository();
        }

        protected override void OnResume()
        {
        }
    }
}
