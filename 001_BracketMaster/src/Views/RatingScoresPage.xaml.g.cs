#pragma warning disable 1591

namespace BracketMaster.Views {
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\RatingScoresPage.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class RatingScoresPage : BracketMaster.SytelinContentPage {
        
        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(RatingScoresPage));
        }
    }
}

#pragma warning restore 1591
