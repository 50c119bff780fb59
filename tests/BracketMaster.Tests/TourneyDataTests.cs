/*
 * Checks the Teams, Years, Conferences and Seeds pages against the databases built for the run.
 * One test also checks that the repository saves tourney results into the tourney database file.
 * Most tests go through the screen. The save test instead calls BaseViewModel.Repository after
 * AppStart.Start has set the app up, then reads the rows back over its own SQLite connection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BracketMaster.Models;
using BracketMaster.Services;
using BracketMaster.ViewModels;
using BracketMaster.Views;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace BracketMaster.Tests
{
    public class TourneyDataTests
    {
        [Fact]
        public void TeamsListsEveryTeamAndTheTopTeams()
        {
            var screen = AppStart.Start();
            var viewModel = (TeamsViewModel)screen.TopPage.BindingContext;
            Assert.True(viewModel.Teams.Count > 100);
            // The top-teams list must include team id 147 and leave out Akron, so it is not simply
            // every team.
            Assert.Contains(viewModel.TopTeams, t => t.Id == 147);
            Assert.DoesNotContain(viewModel.TopTeams, t => t.Name == "Akron");
        }

        [Fact]
        public void TeamSearchMatchesLocationAndNicknameAndShowsNothingForNoMatch()
        {
            var screen = AppStart.Start();
            string byLocation = screen.Run("Search=lawrence");
            // Kansas is looked for only after the All Teams heading, so a match in another list
            // above it does not count. A search with no match leaves nothing between All Teams and
            // the toolbar.
            Assert.Contains("Kansas", byLocation.Substring(byLocation.IndexOf("All Teams")));
            string byNickname = screen.Run("Search=wildcats");
            Assert.Contains("Kentucky", byNickname);
            Assert.Contains("Kansas State", byNickname);
            string none = screen.Run("Search=zzzq");
            Assert.EndsWith("All Teams", none.Substring(0, none.IndexOf("toolbar:")).TrimEnd());
        }

        [Fact]
        public void ATeamOpensItsHistory()
        {
            var screen = AppStart.Start();
            string history = screen.Run("Search=kansas", "Kansas");
            var viewModel = (TeamBirthsViewModel)screen.TopPage.BindingContext;
            Assert.IsType<TeamBirthsPage>(screen.TopPage);
            Assert.Contains("Won Championship", history);
            Assert.Contains("Championships:  1", history);
            // History rows run newest first, and the appearance count on the latest row is 2.
            Assert.Equal(new[] { 2023, 2022 }, viewModel.TeamBirths.Select(b => b.Year));
            Assert.Equal(2, viewModel.TeamBirths[0].TourneyAppearance);
        }

        [Fact]
        public async Task TourneyResultsAreSavedIntoTheTourneyDatabase()
        {
            AppStart.Start();
            var results = await BaseViewModel.Repository.GetTourneyResults(2023, 2022);
            var histories = new Dictionary<int, EntityHistory<Team>>();
            // Results are grouped into one EntityHistory per team, keyed by year, and teams are
            // added by descending id. Even so, the checks below expect the lowest team id, at its
            // latest year, in the first saved row.
            foreach (TourneyResult result in results.OrderBy(r => -r.TeamId))
            {
                if (!histories.ContainsKey(result.TeamId))
                    histories[result.TeamId] = new EntityHistory<Team>(new Team { Id = result.TeamId });
                histories[result.TeamId].TeamTourneyResults[result.Year] = result;
            }

            // Save must report success, and the table must then hold exactly as many rows as were
            // read.
            Assert.True(await BaseViewModel.Repository.SaveTourneyResults(histories));
            // A separate connection on the same file reads back what the repository wrote.
            using (var db = new SQLiteConnection(TourneyRepository.TourneyDbPath))
            {
                var saved = db.Table<TourneyResult>().OrderBy(r => r.Id).ToList();
                Assert.Equal(results.Count, saved.Count);
                int firstTeam = results.Min(r => r.TeamId);
                Assert.Equal(firstTeam, saved[0].TeamId);
                Assert.Equal(results.Where(r => r.TeamId == firstTeam).Max(r => r.Year), saved[0].Year);
            }
        }

        [Fact]
        public void YearsShowEachChampionAndRunnerUp()
        {
            var screen = AppStart.Start();
            screen.Run("Years");
            var years = ((YearsViewModel)screen.TopPage.BindingContext).TourneyYears;
            // Years run newest first, and each carries its champion and runner-up.
            Assert.Equal(new[] { 2023, 2022 }, years.Select(y => y.Year));
            Assert.Equal("Kansas", years[0].Team.Name);
            Assert.Equal("Kansas State", years[0].TeamRunnerUp.Name);
            Assert.Equal("Arizona", years[1].Team.Name);
            Assert.Equal("Baylor", years[1].TeamRunnerUp.Name);
        }

        [Fact]
        public void AConferenceOpensItsTeamsAndATeamItsHistory()
        {
            var screen = AppStart.Start();
            string conferences = screen.Run("Conferences");
            Assert.Contains("Defunct Conferences", conferences);
            Assert.Contains("Pac-12", conferences);

            string big12 = screen.Run("Big 12");
            Assert.Contains("Current Teams", big12);
            Assert.Contains("Previous Teams", big12);
            Assert.Contains("Record By Year", big12);
            var conference = ((ConferenceTeamsViewModel)screen.TopPage.BindingContext).Conference;
            // Former members are kept: Texas appears among the Big 12's previous teams.
            Assert.Contains(conference.TeamsPrevious, t => t.Name == "Texas");

            screen.Run("Baylor");
            Assert.Equal("Baylor", ((TeamBirthsViewModel)screen.TopPage.BindingContext).Team.Name);
        }

        [Fact]
        public void SeedsShowRecordsAndASeedItsRecordAgainstEachSeed()
        {
            var screen = AppStart.Start();
            screen.Run("Seeds");
            var seeds = ((SeedsViewModel)screen.TopPage.BindingContext).Seeds;
            // There are 16 seed lines. Every game gives one win and one loss, so wins and losses
            // summed over all seeds must match.
            Assert.Equal(16, seeds.Count);
            Assert.Equal(2, seeds[0].TeamStats.Championships);
            Assert.Equal(seeds.Sum(s => s.TeamStats.Wins), seeds.Sum(s => s.TeamStats.Losses));

            screen.Run("seed1.png");
            var versus = (SeedVersusViewModel)screen.TopPage.BindingContext;
            Assert.IsType<SeedVersusPage>(screen.TopPage);
            // seed1.png opens the 1 seed's record against each seed, and the sixteenth entry of
            // that list shows 7 wins.
            Assert.Equal(7, versus.Seed.Opponents[15].TeamStats.Wins);
            // Both toggle buttons take the width of the longer caption, "Record by Round".
            var toggle = screen.TopPage.FindByName<ToggleTwoLabels>("ToggleTwoLabels");
            Assert.Equal(120, toggle.FindByName<Button>("onButton").WidthRequest);
            Assert.Equal(120, toggle.FindByName<Button>("offButton").WidthRequest);
        }
    }
}
