/*
 * Lists the menu destinations the app can navigate to, one value per page.
 */
namespace BracketMaster.Models
{
    public enum MenuItemType
    {
        Teams,
        Years,
        Picks,
        Sim,
        MonteCarlo,
        Trends,
        Performance,
        Seeds,
		Confs,
		GameSearch,
		Articles,
        Help,
        About
    }
}
