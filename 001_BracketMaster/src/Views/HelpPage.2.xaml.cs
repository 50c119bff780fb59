using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BracketMaster.Models;
using BracketMaster.Views.Helpers;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : SytelinContentPage
    {
        public HelpPage()
        {
            // Builds the page from its compiled XAML and wires the Help toolbar Clicked handler.
            InitializeComponent();
        }
    }
}
