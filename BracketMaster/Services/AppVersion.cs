/*
 * Reads the app's current version via Xamarin.Essentials version tracking and, when it has more
 * than two dots, drops the last dot-separated part.
 */
using System;
using System.Linq;
using Xamarin.Essentials;

namespace BracketMaster.Services
{
    public class AppVersion
    {
        public string GetVersion()
        {
            VersionTracking.Track();
            string version = VersionTracking.CurrentVersion;

            int countDecimals = version.Where(ch => ch == '.').Count();
            if (countDecimals > 2)
            {
                version = version.Substring(0, version.LastIndexOf("."));
            }

            return version;
        }
    }
}
