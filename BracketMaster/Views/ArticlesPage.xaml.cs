/*
 * Code-behind for the articles page: it binds a new ArticlesViewModel, keeps the help web view as
 * tall as the page, and opens a help page from the toolbar.
 */
using System;

using BracketMaster.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticlesPage : SytelinContentPage
    {
        public ArticlesPage()
        {

            InitializeComponent();

            // Create the ViewModel and  set it as the  BindingContext.
            BindingContext = new ArticlesViewModel();

            SizeChanged += OnPageSizeChanged;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void OnPageSizeChanged(object sender, EventArgs args)
        {
            // This runs on SizeChanged, after layout, so Height holds the page's real height
            // rather than its unset value.
            HelpPageWebView.HeightRequest = Height;
        }

        private async void ToolbarItemHelp_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new HelpPage("HelpArticles.html"));
        }
    }
}
