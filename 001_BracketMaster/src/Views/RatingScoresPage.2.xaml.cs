using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BracketMaster.Models;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RatingScoresPage : SytelinContentPage
    {
        public RatingScoresPage()
        {
            // Builds the header grid, list and advert; their bindings resolve against whatever
            // BindingContext is assigned.
            InitializeComponent();
        }
    }
}
