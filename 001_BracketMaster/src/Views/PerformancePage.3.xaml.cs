namespace BracketMaster.Views
{
    using BracketMaster.Data.Database;
    using BracketMaster.ViewModels;
    using BracketMaster.Utility.Base;
    using Xamarin.Forms;

    /// <summary>
    /// Class defining the performance content page.
    /// </summary>
    public partial class PerformancePage : SytelinContentPage
    {
        /// <summary>
        /// Static, so the count is shared by every instance of this page and survives recreating
        /// it.
        /// </summary>
        static int pageAppearing = 0;
        static int showAdAfterViews = 7;

     }
}
