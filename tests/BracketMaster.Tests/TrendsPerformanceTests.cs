/*
 * Drives the Trends and Performance screens end to end: each test starts a fresh app, sends it
 * commands through Run and checks the rendered text, the type of the top page or its bound view
 * model. The chosen years, the teams or conferences mode, the sort column and the search text
 * carry over only between the Run calls within one test, in the order given. Headers mark the
 * sorted column with ▼ or ▲, and Rows pulls out the ranked list so rows can be compared by
 * position.
 */
using System.Linq;
using BracketMaster.ViewModels;
using BracketMaster.Views;
using Xunit;

namespace BracketMaster.Tests
{
    public class TrendsPerformanceTests
    {
        /// <summary>
        /// Keeps only lines that start with two spaces and a bullet, then trims them, so each row
        /// starts with "•" and header and year lines are dropped. Columns within a row are
        /// separated by two spaces; tests split on that, and index 2 is the bracketed name.
        /// </summary>
        static string[] Rows(string screen) =>
            screen.Split('\n').Where(l => l.StartsWith("  • ")).Select(l => l.Trim()).ToArray();

        [Fact]
        public void TrendsOpensOnTheDefaultYearsWithTeamsRankedByBest()
        {
            var app = AppStart.Start();
            string screen = app.Run("Trends");
            Assert.IsType<TrendsPage>(app.TopPage);
            // This is the default range when the page opens; later tests change it with the
            // YearsStart= and YearsEnd= commands.
            Assert.Contains("(YearsEnd: 2018)  (YearsStart: 2023)", screen);
            Assert.Contains("[Rank]  [Teams]  [BEST©▼]", screen);
            string[] rows = Rows(screen);
            Assert.Equal("• 1  [kansas.png]  [Kansas]  29  1  1", rows[0]);
            Assert.Equal("• 2  [arizona.png]  [Arizona]  26  1  1", rows[1]);
            // Equal scores share a rank and the next score skips it.
            Assert.Contains("• 7  [wisconsin.png]  [Wisconsin]  11  0  1", rows);
            // The tenth row still carries rank 10, so the numbering is back in step with position
            // after the tie.
            Assert.Equal("• 10  [memphis.png]  [Memphis]  9  0  0", rows[9]);
        }

        [Fact]
        public void TrendsSwitchesToConferences()
        {
            string screen = AppStart.Start().Run("Trends", "Conferences");
            Assert.Contains("[Rank]  [Conferences]  [BEST©▼]", screen);
            Assert.Equal("• 1  [big12.png]  [Big 12]  105  1  4", Rows(screen)[0]);
        }

        [Fact]
        public void TrendsChangingTheYearsReranks()
        {
            // This holds the app rather than text; Render returns the current screen without
            // sending a command, which shows the state left by an earlier Run.
            var screen = AppStart.Start();
            Assert.Equal("• 1  [arizona.png]  [Arizona]  22  1  1", Rows(screen.Run("Trends", "YearsStart=2022"))[0]);
            Assert.Contains("(YearsEnd: 2018)  (YearsStart: 2022)", screen.Render());
            // The early year can't pass the late one: picking a later one drags the late year along.
            Assert.Contains("(YearsEnd: 2023)  (YearsStart: 2023)", screen.Run("YearsEnd=2023"));
            Assert.Equal("• 1  [kansas.png]  [Kansas]  22  1  1", Rows(screen.Render())[0]);
        }

        [Fact]
        public void TrendsWeightingCheckBoxReranks()
        {
            var screen = AppStart.Start();
            screen.Run("Trends", "Final Fours");
            string shown = screen.Run("[x]");
            // Clicking "[x]" leaves TimeDecline false on the view model bound to the top page, so
            // the box starts out ticked.
            Assert.False(((EvaluationViewModel)screen.TopPage.BindingContext).TimeDecline);
            Assert.Contains("[ ]  Reduce older years weight", shown);
            Assert.Contains("[Cham- pions]  [Final Fours]", shown);
            Assert.Equal("• 1  [kansas.png]  [Kansas]  29  1  1", Rows(shown)[0]);
        }

        [Fact]
        public void TrendsHeaderSortsAndAgainReverses()
        {
            var screen = AppStart.Start();
            string shown = screen.Run("Trends", "Conferences", "Cham- pions");
            Assert.Contains("[Cham- pions▼]  [Final Fours]", shown);
            Assert.Contains("[BEST©]", shown);
            // Takes the name column of the first two rows and strips its brackets.
            Assert.Equal(new[] { "Big 12", "Pac-12" }, Rows(shown).Take(2).Select(r => r.Split("  ")[2].Trim('[', ']')));
            shown = screen.Run("Cham- pions▼");
            Assert.Contains("[Cham- pions▲]", shown);
            // After the reverse, Big 12 is last but keeps rank 1, so the rank follows the score
            // and not the row's position.
            Assert.StartsWith("• 1  [big12.png]  [Big 12]", Rows(shown).Last());
            // Clicking Rank brings back the opening order.
            Assert.Equal("• 1  [big12.png]  [Big 12]  105  1  4", Rows(screen.Run("Rank"))[0]);
        }

        [Fact]
        public void TrendsSearchFiltersAndSaysWhenNothingMatches()
        {
            var screen = AppStart.Start();
            string[] rows = Rows(screen.Run("Trends", "Search=kansas"));
            Assert.Equal(new[] { "Kansas", "Kansas State", "Arkansas" }, rows.Select(r => r.Split("  ")[2].Trim('[', ']')));
            // Headers don't sort while a search is on.
            Assert.DoesNotContain("Final Fours▼", screen.Run("Final Fours"));
            // When nothing matches, the list shows a single placeholder row with rank 0 and zero
            // values.
            Assert.Equal(new[] { "• 0  [No Team Found]  0  0  0" }, Rows(screen.Run("Search=zzz")));
            // The placeholder wording follows the current teams or conferences mode.
            Assert.Contains("[No Conference Found]", screen.Run("Conferences", "Search=zzz"));
        }

        [Fact]
        public void TrendsRowOpensTheTeamOrTheConference()
        {
            var screen = AppStart.Start();
            Assert.Contains("2022  29-6  Won Championship", screen.Run("Trends", "Arizona"));
            Assert.IsType<TeamBirthsPage>(screen.TopPage);
            // "back" returns to Trends. In conference mode the logo opens the conference, and the
            // Performance test below opens it by its name instead.
            screen.Run("back", "Conferences", "big12.png");
            Assert.IsType<ConferenceTeamsPage>(screen.TopPage);
            Assert.StartsWith("== Big 12 ==", screen.Render());
        }

        [Fact]
        public void PerformanceOpensOnTheDefaultYearsWithTeamsRankedByPtp()
        {
            var app = AppStart.Start();
            string screen = app.Run("Performance");
            Assert.IsType<PerformancePage>(app.TopPage);
            Assert.Contains("(YearsEnd: 2018)  (YearsStart: 2023)", screen);
            Assert.Contains("[Rank]  [Teams]  [PTP©▼]  [Berths]  [Avg Seed]", screen);
            string[] rows = Rows(screen);
            // The columns are PTP with its sign, berths, and the average seed to one decimal.
            Assert.Equal("• 1  [kansasstate.png]  [Kansas State]  +32  1  3.0", rows[0]);
            Assert.Equal("• 4  [kansas.png]  [Kansas]  +24  2  1.0", rows[3]);
            // Negative PTP values are shown with a minus sign, just as positive ones carry a plus.
            Assert.EndsWith("-31  2  2.0", rows.Last(r => r.Contains("Gonzaga")));
        }

        [Fact]
        public void PerformanceSwitchesToConferences()
        {
            string screen = AppStart.Start().Run("Performance", "Conferences");
            Assert.Contains("[Rank]  [Conferences]  [PTP©▼]", screen);
            Assert.Equal("• 1  [big12.png]  [Big 12]  +142  13  4.7", Rows(screen)[0]);
        }

        [Fact]
        public void PerformanceChangingTheYearsReranks()
        {
            string screen = AppStart.Start().Run("Performance", "Conferences", "YearsStart=2022");
            Assert.Equal("• 2  [pac12.png]  [Pac-12]  +42  3  4.0", Rows(screen)[1]);
        }

        [Fact]
        public void PerformanceHeaderSortsAndAgainReverses()
        {
            var screen = AppStart.Start();
            string shown = screen.Run("Performance", "Avg Seed");
            Assert.Contains("[PTP©]  [Berths]  [Avg Seed▲]", shown);
            Assert.Equal("• 4  [kansas.png]  [Kansas]  +24  2  1.0", Rows(shown)[0]);
            // The header label to click includes its current arrow, and clicking it again reverses
            // the order.
            shown = screen.Run("Avg Seed▲");
            Assert.Contains("[Avg Seed▼]", shown);
            Assert.EndsWith("16.0", Rows(shown)[0]);
            // The first click on Berths sorts it descending and the second click turns it to
            // ascending.
            shown = screen.Run("Berths", "Berths▼");
            Assert.Contains("[Berths▲]", shown);
            // Index 4 of a split row is the berths column.
            Assert.Equal("1", Rows(shown)[0].Split("  ")[4]);
            Assert.Contains("[PTP©▼]", screen.Run("PTP©"));
        }

        [Fact]
        public void PerformanceSearchFiltersAndSaysWhenNothingMatches()
        {
            var screen = AppStart.Start();
            Assert.Equal(new[] { "• 3  [pac12.png]  [Pac-12]  +22  7  5.3" }, Rows(screen.Run("Performance", "Conferences", "Search=pac")));
            // On this page the placeholder row shows the average seed as 0.0.
            Assert.Equal(new[] { "• 0  [No Conference Found]  0  0  0.0" }, Rows(screen.Run("Search=zzz")));
        }

        [Fact]
        public void PerformanceRowOpensTheTeamOrTheConference()
        {
            var screen = AppStart.Start();
            screen.Run("Performance", "Kansas State");
            Assert.IsType<TeamBirthsPage>(screen.TopPage);
            screen.Run("back", "Conferences", "Pac-12");
            Assert.IsType<ConferenceTeamsPage>(screen.TopPage);
            Assert.StartsWith("== Pac-12 ==", screen.Render());
        }
    }
}
