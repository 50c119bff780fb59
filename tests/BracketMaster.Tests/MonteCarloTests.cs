/*
 * Checks the Monte Carlo page. The tests cover each year's seeded field, runs of a chosen number
 * of simulated tournaments, the totals those runs must add up to, and links from a team to its
 * bracket.
 */
using System.Linq;
using BracketMaster.ViewModels;
using BracketMaster.Views;
using Xunit;

namespace BracketMaster.Tests
{
    public class MonteCarloTests
    {
        [Fact]
        public void SimulatesTheTimesChosenAndRanksByTitles()
        {
            var screen = AppStart.Start();
            string shown = screen.Run("Monte Carlo");
            Assert.IsType<MonteCarloPage>(screen.TopPage);
            Assert.Contains("(Year: 2023)", shown);
            var viewModel = (MonteCarloViewModel)screen.TopPage.BindingContext;
            // Before any run the list holds the 68 teams of the field, with a 1 seed first and a
            // 16 seed last.
            Assert.Equal(68, viewModel.MonteCarloResults.Count);
            Assert.Equal(1, viewModel.MonteCarloResults.First().Team.SeedNum);
            Assert.Equal(16, viewModel.MonteCarloResults.Last().Team.SeedNum);

            screen.Run("Times to Sim=1000", "Sim  X 1000");

            var results = viewModel.MonteCarloResults.ToList();
            Assert.Equal(68, results.Count);
            // Each of the 1000 runs crowns one champion and sends four teams to the Final Four, so
            // the totals must be 1000 and 4000. The list must come back sorted by titles, every
            // Odds string must start with "+", and progress must end at 1.
            Assert.Equal(1000, results.Sum(r => r.TourneyWins));
            Assert.Equal(4000, results.Sum(r => r.FinalFours));
            Assert.Equal(results.OrderByDescending(r => r.TourneyWins).Select(r => r.TourneyWins), results.Select(r => r.TourneyWins));
            Assert.All(results, r => Assert.StartsWith("+", r.Odds));
            Assert.Equal(1f, viewModel.SimProgress, 3);
        }

        [Fact]
        public void ListsAndSimulates2022()
        {
            var screen = AppStart.Start();
            string shown = screen.Run("Monte Carlo", "Year=2022");
            Assert.Contains("• 1  [baylor.png]  [Baylor]  East", shown);

            screen.Run("Times to Sim=100", "Sim  X 100");
            var results = ((MonteCarloViewModel)screen.TopPage.BindingContext).MonteCarloResults;
            Assert.Equal(68, results.Count);
            Assert.Equal(100, results.Sum(r => r.TourneyWins));
            // Every simulated team must come from the year that was chosen.
            Assert.All(results, r => Assert.Equal(2022, r.Team.Year));
        }

        [Fact]
        public void TeamNameOrLogoOpensItsBracketForThatSeason()
        {
            var screen = AppStart.Start();
            Assert.Contains("== 2022 Arizona ==", screen.Run("Monte Carlo", "Year=2022", "Arizona"));
            Assert.IsType<TeamBracketPage>(screen.TopPage);

            // Both a team's name and its logo image open that team's bracket for the season on
            // screen.
            Assert.Contains("== 2022 Baylor ==", screen.Run("back", "baylor.png"));
        }

        [Fact]
        public void CollapseButtonHidesAndShowsTheControls()
        {
            var screen = AppStart.Start();
            screen.Run("Monte Carlo");

            // The expand image collapses the controls, so the Times to Sim field disappears. The
            // other image brings it back.
            Assert.DoesNotContain("(Times to Sim:", screen.Run("ic_expand_more_black_36.png"));
            Assert.Contains("(Times to Sim:", screen.Run("ic_expand_less_black_36.png"));
        }
    }
}
