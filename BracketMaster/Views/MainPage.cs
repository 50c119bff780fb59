/*
 * Builds the root page with the menu page as the flyout and the teams page inside a navigation
 * stack as the first detail, then swaps the detail each time the menu reports a choice through
 * NavigateFromMenu.
 */
using System.Threading.Tasks;
using BracketMaster.Models;
using Xamarin.Forms;

namespace BracketMaster.Views
{
    /// <summary>
    /// The app's root: the menu in the flyout and the chosen section as the detail page.
    /// </summary>
    public class MainPage : FlyoutPage
    {
        public MainPage()
        {
            Flyout = new MenuPage();
            Detail = new NavigationPage(new TeamsPage());
        }

        /// <summary>
        /// Opens the section for a MenuItemType value in a new navigation stack and closes the
        /// flyout.
        /// </summary>
        public Task NavigateFromMenu(int id)
        {
            Page page = null;
            // The int is cast to MenuItemType without a check; an id that matches no case leaves
            // page null, so the current detail stays while the flyout still closes.
            switch ((MenuItemType)id)
            {
                case MenuItemType.Teams:
                    page = new TeamsPage();
                    break;
                case MenuItemType.Years:
                    page = new YearsPage();
                    break;
                case MenuItemType.Picks:
                    page = new PicksPage();
                    break;
                case MenuItemType.Sim:
                    page = new SimPage();
                    break;
                case MenuItemType.MonteCarlo:
                    page = new MonteCarloPage();
                    break;
                case MenuItemType.Trends:
                    page = new TrendsPage();
                    break;
                case MenuItemType.Performance:
                    page = new PerformancePage();
                    break;
                case MenuItemType.Seeds:
                    page = new SeedsPage();
                    break;
                case MenuItemType.Confs:
                    page = new ConferencesPage();
                    break;
                case MenuItemType.GameSearch:
                    page = new GameSearchPage();
                    break;
                case MenuItemType.Articles:
                    page = new ArticlesPage();
                    break;
                case MenuItemType.Help:
                    page = new HelpPage("Help.html");
                    break;
                case MenuItemType.About:
                    page = new AboutPage();
                    break;
            }

            if (page != null)
            {
                // Each choice gets a fresh NavigationPage, so pages pushed within the previous
                // section are not kept on the new back stack.
                Detail = new NavigationPage(page);
            }

            // Runs whether or not a page was built, so choosing any entry hides the menu.
            IsPresented = false;
            // All the work is done synchronously, so a completed task is returned.
            return Task.CompletedTask;
        }
    }
}
