/*
 * Checks the picks page: filling a bracket by hand, by rating or by simulation, scoring it against
 * the real results, and saving, loading and deleting pick files. It also covers the pages the
 * games link to. Games reads the bracket by reflection from properties named R{round}G{n}. Round 1
 * has one game and round 6 has 32, so round 1 is the final and round 6 is the first round.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BracketMaster.Models;
using BracketMaster.ViewModels;
using BracketMaster.Views;
using Xunit;

namespace BracketMaster.Tests
{
    public class PicksTests
    {
        const string Left = "Arrow_Left_Black_32.png";

        static PicksViewModel ViewModel(Host.Screen screen) => (PicksViewModel)screen.TopPage.BindingContext;

        /// <summary>
        /// Reads properties R{round}G1 upward. For round 3 that is 1 &lt;&lt; 2 = 4 games, R3G1 to
        /// R3G4.
        /// </summary>
        static List<Game> Games(PicksViewModel viewModel, int round) =>
            Enumerable.Range(1, 1 << (round - 1))
                .Select(n => (Game)typeof(PicksViewModel).GetProperty($"R{round}G{n}").GetValue(viewModel)).ToList();

        /// <summary>
        /// A six-character slice of a new GUID keeps saved names apart. This matters because every
        /// test in the run shares one data folder.
        /// </summary>
        static string UniqueName(string prefix) => prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 6);

        [Fact]
        public void PicksOpensEmptyAndAutoPickFillsEveryGame()
        {
            var screen = AppStart.Start();
            screen.Run("Picks");
            var viewModel = ViewModel(screen);
            Assert.Equal("2023 Picks", viewModel.Title);
            // Before any pick, every first-round game shows equal scores on both sides, and the
            // final's first slot has no team (id 0).
            Assert.All(Games(viewModel, 6), g => Assert.Equal(g.Seed1Score, g.Seed2Score));
            Assert.Equal(0, Games(viewModel, 1)[0].Seed1Id);

            screen.Run("Display=KenPom", "AutoPick by KenPom");
            for (int round = 1; round <= 6; round++)
                Assert.All(Games(viewModel, round), g => Assert.NotEqual(g.Seed1Score, g.Seed2Score));
            Assert.Equal("Houston", viewModel.Champion);
        }

        [Fact]
        public void CheckingATeamAdvancesItAndReplacesTheLoserLater()
        {
            var screen = AppStart.Start();
            screen.Run("Picks", "Display=KenPom", "AutoPick by KenPom", "Display=Name/Seed", Left, Left, Left, Left);
            var viewModel = ViewModel(screen);
            Game first = Games(viewModel, 6)[0];
            // AutoPick by KenPom carries the top team of the first game all the way to the final,
            // so its id sits in round 1's first slot.
            int alabama = first.Seed1Id;
            Assert.Equal(alabama, Games(viewModel, 1)[0].Seed1Id);

            // Checking the opponent in the first game makes that team the winner, and it takes the
            // game's slot in round 5. The old winner is removed from every round from 5 down to 1,
            // while the champion, picked elsewhere, stays Houston.
            screen.Run("Texas/SE Mis [ ]");
            Assert.Equal(first.Seed2Id, Games(viewModel, 5)[0].Seed1Id);
            for (int round = 1; round <= 5; round++)
                Assert.All(Games(viewModel, round), g => Assert.True(g.Seed1Id != alabama && g.Seed2Id != alabama));
            Assert.Equal("Houston", viewModel.Champion);
        }

        [Fact]
        public void ScoreAgainstTheRealResultsFollowsTheScoringSystem()
        {
            var screen = AppStart.Start();
            // The score depends on the scoring system. The same KenPom picks score 73 under the
            // system the page opens with and 38 when every round is worth one point.
            Assert.Contains("Score:  73", screen.Run("Picks", "Display=KenPom", "AutoPick by KenPom"));
            Assert.Contains("Score:  38", screen.Run("Scoring System=1-1-1-1-1-1"));
        }

        [Fact]
        public void Year2022ShowsItsBracket()
        {
            var screen = AppStart.Start();
            string shown = screen.Run("Picks", "Year=2022");
            Assert.Contains("== 2022 Picks ==", shown);
            Assert.Contains("West", shown);
            Assert.Contains("[Gonzaga]", shown);
        }

        [Fact]
        public void PickFileIsSavedListedLoadedAfterRestartAndDeleted()
        {
            string name = UniqueName("Picks test");
            var screen = AppStart.Start();
            // Save stores the picks under the typed name. A second AppStart.Start over the same
            // data folder must find the file and reload its champion and score. Del must then
            // remove it from the list.
            screen.Run("Picks", "Display=KenPom", "AutoPick by KenPom", $"PicksName={name}", "Save");
            Assert.Contains(name, ViewModel(screen).PickFileNames);

            var restarted = AppStart.Start();
            restarted.Run("Picks", $"Saved Brackets={name}");
            var viewModel = ViewModel(restarted);
            Assert.Equal(name, viewModel.NewPickFileName);
            Assert.Equal("Houston", viewModel.Champion);
            Assert.Equal(73, viewModel.Score);

            restarted.Run("Del");
            Assert.DoesNotContain(name, viewModel.PickFileNames);
        }

        [Fact]
        public void SaveWithAnEmptyNameStoresNothing()
        {
            var screen = AppStart.Start();
            screen.Run("Picks");
            var viewModel = ViewModel(screen);
            int files = viewModel.PickFileNames.Count;
            // An empty name must add nothing to the saved list, neither a new entry nor an empty
            // one.
            screen.Run("PicksName=", "Save");
            Assert.Equal(files, viewModel.PickFileNames.Count);
            Assert.DoesNotContain("", viewModel.PickFileNames);
        }

        [Fact]
        public void RatingsInfoShowsEachYearsScoresWithTheBestMarked()
        {
            var screen = AppStart.Start();
            string shown = screen.Run("Picks", "ic_info_black_24.png");
            Assert.IsType<RatingScoresPage>(screen.TopPage);
            // Each row gives one year's score for each rating. For 2023 the SRS score is marked
            // best and the top-seed score is not.
            Assert.Contains("2023  113  95  73  115  76  83  125  119", shown);
            var rows = ((RatingScoresViewModel)screen.TopPage.BindingContext).RatingScoresCollection;
            Assert.Equal(2, rows.Count);
            Assert.True(rows.Single(r => r.Year == 2023).SrsScoreIsBest);
            Assert.False(rows.Single(r => r.Year == 2023).TopSeedScoreIsBest);
        }

        [Fact]
        public void GameWithBothTeamsOpensTheComparisonAndItsLinks()
        {
            var screen = AppStart.Start();
            // A game with both teams set opens the comparison page. From there the team,
            // conference and seed labels each open their own page.
            string shown = screen.Run("Picks", "Alabama");
            Assert.IsType<TeamComparisonPage>(screen.TopPage);
            Assert.Contains("#1 vs #16:", shown);
            Assert.Contains("Distance to Birmingham, AL", shown);
            Assert.True(((TeamComparisonViewModel)screen.TopPage.BindingContext).Seed1PomeroyIsBetter);

            screen.Run("Alabama");
            Assert.IsType<TeamBirthsPage>(screen.TopPage);
            screen.Run("back", "SEC");
            Assert.IsType<ConferenceTeamsPage>(screen.TopPage);
            screen.Run("back", "#16 Seed");
            Assert.IsType<SeedVersusPage>(screen.TopPage);
        }

        [Fact]
        public void SimulateRoundAllThenSaveAndLoad()
        {
            string name = UniqueName("Sim test");
            var screen = AppStart.Start();
            // Sim Round plays only the first round. All 32 games get nonzero, unequal scores, and
            // each round-5 game gets both of its teams but no score yet. Sim All then plays the
            // rest down to the final.
            screen.Run("Simulate", "Sim Round");
            var viewModel = ViewModel(screen);
            Assert.All(Games(viewModel, 6), g => Assert.True(g.Seed1Score > 0 && g.Seed1Score != g.Seed2Score));
            Assert.All(Games(viewModel, 5), g => Assert.True(g.Seed1Id > 0 && g.Seed2Id > 0 && g.Seed1Score == 0));

            screen.Run("Sim All");
            Game final = Games(viewModel, 1)[0];
            Assert.NotEqual(final.Seed1Score, final.Seed2Score);
            string champion = viewModel.Champion;
            // The champion text can be either finalist's name or short original name, so any of
            // the four forms passes.
            Assert.Contains(champion, new[] { final.Team1.Name, final.Team2.Name, final.Seed1NameShortOrig, final.Seed2NameShortOrig });

            // New clears the bracket before the load, so a matching champion afterwards shows it
            // came from the saved file.
            screen.Run($"PicksName={name}", "Save", "New", $"Saved Brackets={name}");
            Assert.Equal(champion, viewModel.Champion);
            screen.Run("Del");
            Assert.DoesNotContain(name, viewModel.PickFileNames);
        }
    }
}
