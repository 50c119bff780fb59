using Xamarin.Forms;
using Plugin.MtAdmob;
using Xamarin.Forms.Xaml;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MonteCarloPage : SytelinContentPage
    {
        public MonteCarloPage()
        {
            // Builds the page from the compiled XAML; named elements are null before this call.
            InitializeComponent();
        }
    }
}
