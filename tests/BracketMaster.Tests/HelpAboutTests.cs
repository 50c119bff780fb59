/*
 * Checks help, About, Articles, and page loading after sleep and resume, mostly through the
 * screen. One test instead reads the app's source files and checks that every help page they name
 * is embedded in the app assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BracketMaster.ViewModels;
using BracketMaster.Views;
using Xunit;

namespace BracketMaster.Tests
{
    public class HelpAboutTests
    {
        [Fact]
        public void HelpOnAPageOpensItsTextAndTheMenuHelpTheGeneralOne()
        {
            var screen = AppStart.Start();
            // Help on a page's toolbar opens that page's own help. Help in the menu opens the
            // general help.
            string shown = screen.Run("Years", "Help");
            Assert.Contains("== Years Help ==", shown);
            Assert.Contains("Years lists every tournament year", shown);

            shown = screen.Run("menu", "Help");
            Assert.Contains("== Help ==", shown);
            Assert.Contains("BracketMaster Help", shown);
        }

        [Fact]
        public void EveryHelpPageTheCodeOpensShips()
        {
            string dir = AppContext.BaseDirectory;
            // Walks up from the test output folder until it finds a folder that contains a
            // BracketMaster directory, and uses that as the source root.
            while (!Directory.Exists(Path.Combine(dir, "BracketMaster")))
                dir = Path.GetDirectoryName(dir);
            // Collects every quoted Help*.html name from all .cs files. Each one must exist as a
            // resource named "BracketMaster.HelpFiles." plus the name. The count check stops the
            // test from passing when the search finds nothing.
            var names = Directory.GetFiles(Path.Combine(dir, "BracketMaster"), "*.cs", SearchOption.AllDirectories)
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), "\"(Help\\w*\\.html)\"").Select(m => m.Groups[1].Value))
                .Distinct().ToList();
            var shipped = typeof(App).Assembly.GetManifestResourceNames();

            Assert.True(names.Count > 20);
            Assert.DoesNotContain(names, n => !shipped.Contains("BracketMaster.HelpFiles." + n));
        }

        [Fact]
        public void AboutShowsVersionAndBuildDateAndItsLinksOpen()
        {
            var screen = AppStart.Start();
            var output = new StringWriter();
            var console = Console.Out;
            // Launcher.OpenAsync writes each opened address to Console.Out, so the output is
            // captured around the taps. It is restored in finally even if an action fails.
            Console.SetOut(output);
            try
            {
                screen.Run("About", "fenbevel.net", "Rate this App");
            }
            finally
            {
                Console.SetOut(console);
            }
            var vm = (AboutViewModel)screen.TopPage.BindingContext;
            Assert.NotEqual(string.Empty, vm.VersionNumber);
            Assert.Equal(new DateTime(2023, 4, 4).ToShortDateString(), vm.BuildDate);
            Assert.Contains("[opens https://fenbevel.net]", output.ToString());
            Assert.Contains("[opens market://details?id=net.fenbevel.BracketMaster]", output.ToString());

            Assert.Contains("== Privacy Policy ==", screen.Run("Privacy Policy"));
            Assert.Contains("saved brackets only on this device", screen.Render());
        }

        [Fact]
        public void ArticlesShowsTheArticlesSite()
        {
            var screen = AppStart.Start();
            Assert.Contains("(web page: https://articles.example/content-page/)", screen.Run("Articles"));
            Assert.IsType<ArticlesPage>(screen.TopPage);
        }

        [Fact]
        public void AfterSleepAndResumeAPageStillLoadsItsData()
        {
            var screen = AppStart.Start();
            // Sleep and resume before the first page load must still leave Years able to load its
            // data, shown by both finalists appearing.
            string shown = screen.Run("sleep", "resume", "Years");
            Assert.Contains("Kansas State", shown);
            Assert.Contains("Baylor", shown);
        }
    }
}
