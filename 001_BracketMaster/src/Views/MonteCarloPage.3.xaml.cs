using System;
using System.Linq;
using System.Runtime.CompilerServices;
using BracketMaster.Models;
using BracketMaster.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MonteCarloPage : SytelinContentPage
    {
        private static int pageAppearing = 0;
        private static int showAdAfterViews = 4;

        private async void OpenTeamBracket(MonteCarloResult monteCarloResult)
        {
            Team team = monteCarloResult.Team.Team;
            // Loads only when the list exists and is empty; if TeamBirths is null, the lifted
            // comparison is false and nothing is loaded.
            if (team != null && team.TeamBirths?.Count <= 0)
            {
                await viewModel.LoadTeamBirth(monteCarloResult.Team.Team);
            }

            // Matches by the result's own entry Id, so the page opens the same season the
            // simulation used.
            TeamBirth teamBirth = monteCarloResult.Team.Team.TeamBirths
                .Where(x => x.Id == monteCarloResult.Team.Id)
                .FirstOrDefault();
            // Swaps in the matching entry from the team's list, so the year and team below come
            // from it.
            monteCarloResult.Team = teamBirth;

            TourneyYear tourneyYear = new TourneyYear
            {
                Year = monteCarloResult.Team.Year,
                Team = monteCarloResult.Team.Team,
                TeamBirth = monteCarloResult.Team
            };
            await Navigation.PushAsync(new TeamBracketPage(tourneyYear));
        }
    }
}
