/*
 * Shows a help document embedded in this assembly in a web view: the constructor stores the
 * resource name and derives a title from it, and each time the page appears it reads that resource
 * as HTML into the view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : SytelinContentPage
    {
        private string PageName = string.Empty;

        public HelpPage(string pageName)
        {
            this.InitializeComponent();
            this.PageName = pageName;
            string title = pageName;
            // The privacy check matches anywhere in the name and takes priority over the Help
            // prefix.
            if (pageName.Contains("PrivacyPolicy"))
            {
                title = "Privacy Policy";
            }
            else if (pageName.StartsWith("Help"))
            {
                // Drops the four-letter Help prefix and cuts at the first dot, so HelpTeams.html
                // becomes Teams Help; if no dot follows the prefix, or it comes first, the title
                // falls back to Help.
                title = title.Substring(4);
                int i = title.IndexOf(".");
                if (i > 0)
                {
                    title = title.Remove(i);
                    title += " Help";
                }
                else
                {
                    title = "Help";
                }
            }
            else
            {
                title = "Help";
            }
            this.Title = title;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            string rscName = "BracketMaster.HelpFiles" + "." + this.PageName;
            string html = string.Empty;
            Stream strm = typeof(HelpPage).GetTypeInfo().Assembly.GetManifestResourceStream(rscName);
            // If no resource has this name, the HTML stays empty and the web view shows a blank
            // page.
            if (strm != null)
            {
                using (var reader = new System.IO.StreamReader(strm))
                {
                    html = reader.ReadToEnd();
                }
            }

            var source = new HtmlWebViewSource();
            source.Html = html;
            this.HelpPageWebView.Source = source;
        }
    }
}
