// Stand-in for the device's build of Xamarin.Essentials (the package's netstandard build only
// throws): the members the app calls. The version is the entry assembly's; a launched address is
// written out, as there is no browser or store to open here.
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        public static void Track()
        {
        }

        public static string CurrentVersion =>
            (Assembly.GetEntryAssembly() ?? typeof(VersionTracking).Assembly).GetName().Version.ToString();
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine($"[opens {uri.OriginalString}]");
            return Task.CompletedTask;
        }
    }
}
