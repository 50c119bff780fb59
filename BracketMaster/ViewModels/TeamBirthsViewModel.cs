/*
 * Shows a team's tournament appearances with summary values: championships, an adjusted appearance
 * count, the all-time tourney record, and whether an alternate name exists. When the Team passed
 * in already holds births, the constructor fills everything at once and creates no load command.
 * Otherwise the collection starts empty, and LoadTeamBirthsCommand fetches births from Repository
 * and runs the same summary steps. Both paths read the counts from Team.TeamBirths and the record
 * from the Team's win and loss totals.
 */
using System;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using BracketMaster.Models;

namespace BracketMaster.ViewModels
{
    public class TeamBirthsViewModel : BaseViewModel
    {
        public Team Team { get; set; }
        public ObservableCollection<TeamBirth> TeamBirths { get; set; }
        public bool AltNameEnabled
        {
            get => altNameEnabled;
            set => SetProperty(ref altNameEnabled, value);
        }
        private bool altNameEnabled;
        public int Championships
        {
            get => championships;
            set => SetProperty(ref championships, value);
        }
        private int championships;
        public string AllTimeBirths
        {
            get => allTimeBirths;
            set => SetProperty(ref allTimeBirths, value);
        }
        private string allTimeBirths = string.Empty;
        public string AllTimeRecord
        {
            get => allTimeRecord;
            set => SetProperty(ref allTimeRecord, value);
        }
        private string allTimeRecord = string.Empty;
        public Command LoadTeamBirthsCommand { get; set; }

        public TeamBirthsViewModel(Team team)
        {
            Title = team.Name;
            Team = team;

            // Defaults are set through the properties, so bindings start from known values even
            // when the team has no births.
            AltNameEnabled = false;
            Championships = 0;
            AllTimeBirths = string.Empty;
            AllTimeRecord = string.Empty;

            // Through the null-conditional, a null TeamBirths list takes the else branch just like
            // an empty one.
            if (Team?.TeamBirths?.Count > 0)
            {
                TeamBirths = new ObservableCollection<TeamBirth>(Team.TeamBirths);
                // True only for a non-empty NameAlt; both null and an empty string give false.
                if (Team.NameAlt?.Length > 0)
                {
                    AltNameEnabled = true;
                }
                else
                {
                    AltNameEnabled = false;
                }
                Championships = Team.Championships;

                int count = Team.TeamBirths.Count;
                int excludeYearsCount = 0;
                // When BracketInfo.CurrentYearOfficial is false, entries for
                // BracketInfo.CurrentYear are also left out of the count.
                if (BracketInfo.CurrentYearOfficial)
                {
                    excludeYearsCount = Team.TeamBirths.Where(b => b.BirthType == 1 || b.Year == 2020).Count();
                }
                else
                {
                    excludeYearsCount = Team.TeamBirths.Where(b => b.BirthType == 1 || b.Year == 2020 || b.Year == BracketInfo.CurrentYear).Count();
                }
                // Example: 10 births, with one of BirthType 1, one for 2020, and one for the
                // current year while it is not official, leaves 7. Where counts each entry once,
                // so an entry that meets several conditions is subtracted only once.
                count -= excludeYearsCount;

                AllTimeBirths = count.ToString();

                // Example: 12 wins and 8 losses give "All-Time Tourney Record: 12-8".
                AllTimeRecord = string.Format("All-Time Tourney Record: {0}-{1}", Team.TourneyWins, Team.TourneyLosses);
            }
            else
            {
                TeamBirths = new ObservableCollection<TeamBirth>();

                // Created only here, so LoadTeamBirthsCommand stays null when births were
                // preloaded.
                LoadTeamBirthsCommand = new Command(async () => await ExecuteLoadTeamBirthsCommand());
            }
        }

        private async Task ExecuteLoadTeamBirthsCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                TeamBirths.Clear();

                // The returned births are copied into the bound collection, while the summary
                // below reads Team.TeamBirths instead.
                var tbList = await Repository.GetTeamBirths(Team);

                foreach (var tb in tbList)
                {
                    TeamBirths.Add(tb);
                }

                if (Team.NameAlt?.Length > 0)
                {
                    AltNameEnabled = true;
                }
                else
                {
                    AltNameEnabled = false;
                }
                Championships = Team.Championships;

                // Same adjustment as in the constructor: BirthType 1 and 2020 entries are always
                // excluded, and current-year entries are excluded too while that year is not
                // official.
                int count = Team.TeamBirths.Count;
                int excludeYearsCount = 0;
                if (BracketInfo.CurrentYearOfficial)
                {
                    excludeYearsCount = Team.TeamBirths.Where(b => b.BirthType == 1 || b.Year == 2020).Count();
                }
                else
                {
                    excludeYearsCount = Team.TeamBirths.Where(b => b.BirthType == 1 || b.Year == 2020 || b.Year == BracketInfo.CurrentYear).Count();
                }
                count -= excludeYearsCount;

                AllTimeBirths = count.ToString();

                AllTimeRecord = string.Format("All-Time Tourney Record: {0}-{1}", Team.TourneyWins, Team.TourneyLosses);
            }
            catch (Exception ex)
            {
                // On failure only a debug line is written, and the summary properties keep their
                // previous values.
                Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
