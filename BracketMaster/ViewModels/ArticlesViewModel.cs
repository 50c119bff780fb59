/*
 * Gives the Articles page its title and holds no other state or commands.
 */
using Xamarin.Forms;

namespace BracketMaster.ViewModels
{
    public class ArticlesViewModel : BaseViewModel
    {
        public ArticlesViewModel()
        {
            Title = "Articles";
        }
    }
}
