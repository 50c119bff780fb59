/*
 * Checks the bracket pages by driving the app as a user would. Each test starts the app with
 * AppStart.Start and feeds Run a sequence of visible labels or "back". It then checks the rendered
 * text, the top page's type and title, or the page's binding context. Run fails the test at the
 * first action the screen cannot take, so a missing label shows up at that tap rather than as a
 * later mismatch.
 */
using System.Linq;
using BracketMaster.ViewModels;
using BracketMaster.Views;
using Xamarin.Forms;
using Xunit;

namespace BracketMaster.Tests
{
    public class BracketTests
    {
        [Fact]
        public void AChampionOpensItsTeamBracketAndItsLinks()
        {
            var screen = AppStart.Start();
            string bracket = screen.Run("Years", "Kansas");
            // Years then Kansas reaches the champion's team bracket. Its Games must hold one game
            // for each round from 1 to 6, which matches the 6-0 record asserted below.
            var viewModel = (TeamBracketViewModel)screen.TopPage.BindingContext;
            Assert.Equal("2023 Kansas", screen.TopPage.Title);
            Assert.Contains("West Region #1 Seed", bracket);
            Assert.Contains("Tourney Record:  6  -  0", bracket);
            Assert.Contains("[Big 12 Conference]", bracket);
            Assert.Contains("KenPom:  31.15  #2 of 363", bracket);
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, viewModel.Games.Select(g => g.Round));

            // Each link is followed from the team bracket, and "back" returns to it before the
            // next link, so every page checked is reached from the same bracket.
            screen.Run("Kansas St.");
            Assert.Equal("2023 Kansas State", screen.TopPage.Title);
            screen.Run("back", "Team History");
            Assert.IsType<TeamBirthsPage>(screen.TopPage);
            screen.Run("back", "Big 12 Conference");
            Assert.IsType<ConferenceTeamsPage>(screen.TopPage);
            screen.Run("back", "Full Bracket");
            Assert.IsType<BracketPage>(screen.TopPage);
            Assert.Equal("2023", screen.TopPage.Title);
        }

        [Fact]
        public void AChampionOpenedAgainLeavesItsTeamHistoryTotalsAsTheyWere()
        {
            var screen = AppStart.Start();
            // Opening the same team bracket twice before its history must not count the title or
            // the games a second time, so the totals stay at one championship and 9-1.
            string history = screen.Run("Years", "Kansas", "back", "Kansas", "Team History");
            Assert.Contains("Championships:  1", history);
            Assert.Contains("All-Time Tourney Record: 9-1", history);
        }

        [Fact]
        public void ABracketTooSmallToDrawIsDrawnAgainWhenTheScreenGrows()
        {
            var screen = AppStart.Start();
            screen.Run("Years", "2022");
            var gameGrid = screen.TopPage.FindByName<BracketView>("bracketView").FindByName<Grid>("gameGrid");
            // At 100 by 100 the grid keeps a single row definition. Laying the page out again at
            // the Host's full screen size must rebuild it to two rows and show the scores.
            screen.TopPage.Layout(new Rectangle(0, 0, 100, 100));
            Assert.Single(gameGrid.RowDefinitions);
            screen.TopPage.Layout(new Rectangle(0, 0, Host.Screen.Width, Host.Screen.Height));
            Assert.Equal(2, gameGrid.RowDefinitions.Count);
            Assert.Contains("[Arizona]  63", screen.Render());
        }

        [Fact]
        public void AYearOpensItsBracketWhoseArrowsMoveAndWhoseTeamsOpen()
        {
            var screen = AppStart.Start();
            string finalFour = screen.Run("Years", "2022");
            Assert.Contains("National Champion", finalFour);
            Assert.Contains("[Arizona]  63", finalFour);

            // The arrow images move the bracket between regions. Left shows an Elite Eight view
            // holding Kentucky, and Down moves on to one where Kentucky no longer appears.
            string east = screen.Run("Arrow_Left_Black_32.png");
            Assert.Contains("Elite Eight", east);
            Assert.Contains("[Kentucky]  76", east);
            string south = screen.Run("Arrow_Down_Black_32.png");
            Assert.Contains("[Michigan]  77", south);
            Assert.DoesNotContain("[Kentucky]", south);

            screen.Run("Michigan");
            Assert.Equal("2022 Michigan", screen.TopPage.Title);
        }

        [Fact]
        public void ASeasonAndAConferenceYearOpenTheirBrackets()
        {
            var screen = AppStart.Start();
            // Two different rows both open brackets. A season row in a team's history opens a team
            // bracket titled with year and team. A year row in a conference opens the full bracket
            // for that year.
            screen.Run("Search=kansas", "Kansas", "2022");
            Assert.Equal("2022 Kansas", screen.TopPage.Title);
            Assert.Contains("Lost in Elite Eight", ((TeamBracketViewModel)screen.TopPage.BindingContext).TourneyYear.TeamBirth.TourneyResult);

            screen.Run("Conferences", "Big 12", "2023");
            Assert.IsType<BracketPage>(screen.TopPage);
            Assert.Equal("2023", screen.TopPage.Title);
        }
    }
}
