/*
 * Backs a team list page with a searchable collection and a second collection of selected teams.
 * LoadTeamsCommand fetches every team from Repository into AllTeams. It then rebuilds Teams
 * through FilterTeams using the current search text and fills TopTeams from a fixed id list.
 * Setting SearchText reruns FilterTeams, so Teams shows AllTeams narrowed by the latest text.
 */
using BracketMaster.Models;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BracketMaster.ViewModels
{
    public class TeamsViewModel : BaseViewModel
    {
        public ObservableCollection<Team> Teams { get; set; }

        public ObservableCollection<Team> TopTeams { get; set; }

        public string SearchText
        {
            get { return searchText; }
            // Filtering runs before the backing field is stored, taking the new value directly;
            // FilterTeams clears and refills Teams each time.
            set { FilterTeams(value); SetProperty(ref searchText, value); }
        }

        public Command LoadTeamsCommand { get; set; }

        List<Team> AllTeams = new List<Team>();
        string searchText = string.Empty;

        public TeamsViewModel()
        {
            Title = "Teams";
            Teams = new ObservableCollection<Team>();
            TopTeams = new ObservableCollection<Team>();

            LoadTeamsCommand = new Command(async () => await ExecuteLoadTeamsCommand());
        }

        async Task ExecuteLoadTeamsCommand()
        {
            // The IsBusy guard makes a second run during a load return at once instead of
            // interleaving clears and adds on the same collections.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Both lists are cleared before the fetch, so if GetTeams throws, the exception is
                // written to the debug output and the page shows empty lists.
                Teams.Clear();
                TopTeams.Clear();
                AllTeams = await Repository.GetTeams();

                // A search already typed narrows the reloaded list too.
                FilterTeams(searchText);

                List<int> topTeamIds = new List<int>() { 4, 12, 14, 73, 76, 87, 101, 116, 127, 136, 146, 147, 150, 184, 186, 187, 223, 260, 285, 315, 318, 322, 340, 349, 375 };
                // Teams are added in AllTeams order, not in the order of the id list, and ids with
                // no matching team are skipped.
                foreach (Team team in AllTeams.Where(e => topTeamIds.Contains(e.Id)))
                {
                    TopTeams.Add(team);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        void FilterTeams(string filterText)
        {
            // Provide All Teams List
            if (string.IsNullOrWhiteSpace(filterText))
            {
                Teams.Clear();
                foreach (Team team in AllTeams)
                {
                    Teams.Add(team);
                }
            }
            // Provide Filtered List of Matching Teams
            else
            {
                Teams.Clear();
                string searchTerm = filterText;
                // The term and all four name fields are lowercased, giving a case-insensitive
                // substring match against any of them.
                searchTerm = searchTerm.ToLower();
                List<Team> filteredList = AllTeams
                    .Where(x => x.Name.ToLower().Contains(searchTerm)
                        || x.NameShort.ToLower().Contains(searchTerm)
                        || x.Nickname.ToLower().Contains(searchTerm)
                        || x.NameAlt.ToLower().Contains(searchTerm)
                        )
                    .ToList();
                if (filteredList.Count > 0)
                {
                    foreach (Team team in filteredList)
                    {
                        Teams.Add(team);
                    }
                }
                else
                {
                    // A placeholder Team stands in for an empty result, so the list shows a
                    // message instead of nothing.
                    Teams.Add(new Team { Name = "No Team Found", IconFile = "null_conf.png" });
                }
            }
        }
    }
}
