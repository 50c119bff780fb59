using System.Runtime.CompilerServices;
using BracketMaster.Helper;
using BracketMaster.Interfaces;
using BracketMaster.Models;
using BracketMaster.ViewModels;
using TheLightLibrary;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrendsPage : SytelinContentPage
    {
        /// <summary>
        /// Static, so the open count is shared by every TrendsPage instance and persists across
        /// page re-creation.
        /// </summary>
        private static int pageAppearing = 0;
        /// <summary>
        /// Number of page openings to count before an ad is due.
        /// </summary>
        private static int showAdAfterViews = 6;
    }
}
