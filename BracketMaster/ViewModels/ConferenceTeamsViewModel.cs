/*
 * Builds the grouped team list and tournament summary for one conference. When the conference
 * already carries current or previous teams, the constructor fills the two groups, championship
 * count and record text straight from it. Otherwise it only creates LoadConferenceTeamsCommand,
 * and running that command fetches the current teams from Repository and builds the same groups,
 * yearly records and summary. Both paths add the Current Teams group to TeamGroups before Previous
 * Teams.
 */
using BracketMaster.Models;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace BracketMaster.ViewModels
{    
    public class ConferenceTeamsViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing fields set through SetProperty so bound views refresh when Championships or
        /// AllTimeRecord change.
        /// </summary>
        private int championships;
        private string allTimeRecord = string.Empty;

        public Conference Conference { get; set; }
        /// <summary>
        /// Working lists handed to the ListViewGroup objects; the load command clears and refills
        /// these same instances rather than replacing them.
        /// </summary>
        private List<Team> TeamsActive { get; set; }
        private List<Team> TeamsPrevious { get; set; }
        public ObservableCollection<ListViewGroup<string, Team>> TeamGroups { get; set; }
        public ObservableCollection<Conference.YearlyRecord> YearlyRecords { get; set; }
        public int Championships
        {
            get { return championships; }
            set { SetProperty(ref championships, value); }
        }
        public string AllTimeRecord
        {
            get { return allTimeRecord; }
            set { SetProperty(ref allTimeRecord, value); }
        }

        public Command LoadConferenceTeamsCommand { get; set; }

        public ConferenceTeamsViewModel(Conference conference)
        {
            Title = conference.Name;

            Conference = conference;

            TeamGroups = new ObservableCollection<ListViewGroup<string, Team>>();
            TeamsActive = new List<Team>();
            TeamsPrevious = new List<Team>();

            YearlyRecords = new ObservableCollection<Conference.YearlyRecord>();
            AllTimeRecord = string.Empty;

            // Either list being non-empty counts as preloaded data; e.g. a conference with 0
            // current teams but 3 previous ones still takes this branch, giving an empty Current
            // Teams group.
            if((conference?.Teams?.Count > 0) || (conference?.TeamsPrevious?.Count > 0))
            {
                TeamsActive = new List<Team>(conference.Teams);
                TeamsPrevious = new List<Team>(conference.TeamsPrevious);
                ListViewGroup<string, Team> active = new ListViewGroup<string, Team>("Current Teams", TeamsActive);
                ListViewGroup<string, Team> previous = new ListViewGroup<string, Team>("Previous Teams", TeamsPrevious);
                TeamGroups.Add(active); TeamGroups.Add(previous);
                Championships = Conference.Championships;
                // Formats as e.g. "All-Time Tourney Record: 12-9" for Wins 12 and Losses 9.
                AllTimeRecord = $"All-Time Tourney Record: {Conference.Wins}-{Conference.Losses}";

                if (conference?.YearlyRecords?.Count > 0)
                    YearlyRecords = new ObservableCollection<Conference.YearlyRecord>(conference.YearlyRecords);
            }
            else
            {
                // Only the branch without preloaded teams gets a load command; in the other branch
                // this property stays unset.
                LoadConferenceTeamsCommand = new Command(async () => await ExecuteLoadConferenceTeamsCommand());
            }

        }


        async Task ExecuteLoadConferenceTeamsCommand()
        {
            // Keeps a second run from overlapping one still awaiting the repository; the finally
            // block clears IsBusy even when the fetch throws.
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // Clearing first means a repeated run rebuilds from scratch instead of appending
                // duplicates.
                TeamsActive.Clear();
                TeamsPrevious.Clear();
                TeamGroups.Clear();
                YearlyRecords.Clear();

                foreach (var team in await Repository.GetConferenceTeams(this.Conference))
                {
                    TeamsActive.Add(team);
                }

                // Previous teams come from the conference object itself, not from the repository
                // call.
                foreach (var team in Conference.TeamsPrevious)
                    TeamsPrevious.Add(team);

                ListViewGroup<string, Team> active = new ListViewGroup<string, Team>("Current Teams", TeamsActive);
                ListViewGroup<string, Team> previous = new ListViewGroup<string, Team>("Previous Teams", TeamsPrevious);
                TeamGroups.Add(active); TeamGroups.Add(previous);

                foreach (var year in Conference.YearlyRecords)
                {
                    // Record is written with a leading space, e.g. " 3-2" for 3 wins and 2 losses,
                    // before the year is added to the bound collection.
                    year.Record = $" {year.Wins}-{year.Losses}";
                    YearlyRecords.Add(year);
                }

                Championships = Conference.Championships;
                AllTimeRecord = $"All-Time Tourney Record: {Conference.Wins}-{Conference.Losses}";
            }
            catch (Exception ex)
            {
                // Failures go only to debug output; whatever was filled before the exception stays
                // as it is.
                Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }     
    }
}
