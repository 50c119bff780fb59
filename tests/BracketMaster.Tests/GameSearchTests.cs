/*
 * Checks the game search form and its results page. An action of the form "Label=value" sets a
 * filter, Search runs the query, and the tests check the results page's summary line, count, row
 * text and sorting. The Search helper waits for the query, which finishes off the main thread,
 * before any test reads the results view model.
 */
using BracketMaster.Models;
using BracketMaster.ViewModels;
using BracketMaster.Views;
using Xunit;

namespace BracketMaster.Tests
{
    public class GameSearchTests
    {
        /// <summary>
        /// Casts the binding context of whichever page is on top. It is only meaningful once Search
        /// has brought the results page up.
        /// </summary>
        static GameSearchResultViewModel Results(Host.Screen screen) =>
            (GameSearchResultViewModel)screen.TopPage.BindingContext;

        /// <summary>
        /// Taps Search. The query runs off the main thread and nothing marks the page busy, so on
        /// a loaded machine the screen is settled again until the results page is on top.
        /// </summary>
        static string Search(Host.Screen screen)
        {
            screen.Run("Search");
            // Each empty action lets the screen settle once more. After 40 rounds without the
            // results page the loop stops, and the caller's checks then fail instead of the test
            // waiting forever.
            for (int i = 0; i < 40 && !(screen.TopPage is GameSearchResultPage); i++)
                screen.Do("");
            return screen.Render();
        }

        [Fact]
        public void OpensAtItsWidestAndSearchListsEveryGame()
        {
            var screen = AppStart.Start();
            string page = screen.Run("Game Search");
            Assert.IsType<GameSearchPage>(screen.TopPage);
            // With no filter set, the form opens at its full range: 1939 to 2023, First Four® to
            // Final, and any team and location.
            Assert.Contains("(Early Year: 1939)  to  (Late Year: 2023)", page);
            Assert.Contains("(Team: Any)", page);
            Assert.Contains("(Early Round: First Four®)", page);
            Assert.Contains("(Late Round: Final)", page);
            Assert.Contains("(Location: Any)", page);

            string results = Search(screen);
            Assert.IsType<GameSearchResultPage>(screen.TopPage);
            Assert.Contains("134 Results. Single games, from 1939 to 2023.", results);
            Assert.Equal(134, Results(screen).Games.Count);
            Assert.Contains("• 3  [kansasstate.png]  [Kansas St.]  74  1  [kansas.png]  [Kansas]  80  2023  :  Final Four  Final  -6  Houston, TX", results);
        }

        [Fact]
        public void MoreThan250MatchesShowOnlyTheMessage()
        {
            var screen = AppStart.Start();
            screen.Run("Game Search");
            // The view model is built directly with a count of 251, one more than 250. The page
            // must then show only the message, with no result rows or headers.
            screen.TopPage.Navigation.PushAsync(new GameSearchResultPage(
                new GameSearchResultViewModel(new GameSearchResults { ResultCount = 251 })));

            string results = screen.Render();
            Assert.Contains("251 Results. Apply filter criteria to reduce the result set.", results);
            Assert.DoesNotContain("[Seed]", results);
        }

        [Fact]
        public void TeamAndOpponentNarrowTheSearch()
        {
            var screen = AppStart.Start();
            // Search Teams takes a partial name, and the form shows the team it chose: "kansas st"
            // becomes Kansas State.
            Assert.Contains("(Team: Kansas State)", screen.Run("Game Search", "Search Teams=kansas st"));

            screen.Run("Opponent=Kansas");
            string results = Search(screen);
            Assert.Contains("1 Results. Single games, from 1939 to 2023, team is Kansas State, opposed by Kansas.", results);
            Assert.Single(Results(screen).Games);
        }

        [Fact]
        public void SeedRoundResultMarginAndLocationNarrowTheSearch()
        {
            var screen = AppStart.Start();
            // The range words turn each seed into a bound, and the summary line repeats both
            // bounds in words.
            screen.Run("Game Search", "Team Seed=3", "Team Seed Range=or better",
                "Opponent Seed=10", "Opponent Seed Range=or worse");
            string seeds = Search(screen);
            Assert.Contains("35 Results. Single games, from 1939 to 2023, any team as a 3 seed or better, opposed by any team as a 10 seed or worse.", seeds);

            // Reset comes before each new set of filters so that earlier filters do not carry
            // over. The round and margin filters are then checked on every row: PointDiff at most
            // -3 and Round between 3 and 4.
            screen.Run("back", "Reset", "Early Year=2023", "Early Round=Sweet Sixteen®",
                "Late Round=Elite Eight®", "Result=Loss", "Point Diff=3", "Point Diff Range=or more");
            string rounds = Search(screen);
            Assert.Contains("9 Results. Single games, from 2023, in rounds Sweet Sixteen® to Elite Eight®, losses by more than 3 points.", rounds);
            Assert.All(Results(screen).Games, g => Assert.True(g.PointDiff <= -3 && g.Round >= 3 && g.Round <= 4));

            screen.Run("back", "Reset", "Location=Houston, TX");
            Assert.Contains("3 Results.", Search(screen));
            // There is no Reset here, so Team=Purdue is added to the Houston location filter.
            // Together the two filters match no game.
            screen.Run("back", "Team=Purdue");
            Assert.Contains("No Results, change criteria and try again.", Search(screen));
        }

        [Fact]
        public void ResetPutsEveryFilterBack()
        {
            var screen = AppStart.Start();
            string widest = screen.Run("Game Search");
            // Every filter is moved away from its default, so the comparison after Reset covers
            // each control rather than a few.
            screen.Run("Early Year=2022", "Late Year=2022", "Search Teams=duke", "Search Opponents=state",
                "Team Conference=ACC", "Opponent Conference=Big 12", "Team Seed=2", "Team Seed Range=or worse",
                "Opponent Seed=4", "Opponent Seed Range=or better", "Early Round=Round of 32", "Late Round=Final Four®",
                "Result=Win", "Point Diff=5", "Point Diff Range=or fewer", "Location=Portland, OR");

            // Reset must bring back the form text exactly as it was first rendered.
            Assert.Equal(widest, screen.Run("Reset"));
        }

        [Fact]
        public void HeaderTapSortsAndTapAgainReverses()
        {
            var screen = AppStart.Start();
            screen.Run("Game Search", "Search Teams=kansas st");
            Search(screen);

            // Tapping an unsorted header sorts that column descending (▼), and the first row's
            // score is 93. Tapping the same header, now labeled "Points ▼", reverses it to
            // ascending, giving 71. Sorting by another header clears the arrow from Points.
            Assert.Contains("[Points ▼]", screen.Run("Points"));
            Assert.Equal(93, Results(screen).Games[0].Seed1Score);
            Assert.Contains("[Points ▲]", screen.Run("Points ▼"));
            Assert.Equal(71, Results(screen).Games[0].Seed1Score);
            Assert.Contains("[Year ▼]", screen.Run("Year"));
            Assert.Contains("[Points]", screen.Render());
        }

        [Fact]
        public void TeamInAResultOpensItsBracket()
        {
            var screen = AppStart.Start();
            screen.Run("Game Search", "Search Teams=kansas st");
            Search(screen);

            // A team label in a result row opens that team's bracket for the row's year, here 2023
            // Kansas.
            Assert.StartsWith("== 2023 Kansas ==", screen.Run("Kansas"));
            Assert.IsType<TeamBracketPage>(screen.TopPage);
        }
    }
}
