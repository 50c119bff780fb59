using BracketMaster.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GameSearchResultPage : SytelinContentPage
    {
    }
}
