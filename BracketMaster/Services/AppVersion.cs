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
            string version2 = VersionTracking.CurrentVersion;

            int countDecimals = version2.Where(ch => ch == '.').Count();
            if (countDecimals > 2)
            {
                version2 = version2.Substring(0, version2.LastIndexOf("."));
            }

            return version2;
        }
    }
}
