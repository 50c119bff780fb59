/*
 * Loads tournament years from Repository into an observable collection for display, rewriting
 * champion and runner-up labels before each year is added. For the year equal to
 * BracketInfo.CurrentYear, the labels reflect whether the bracket is official and the current
 * round. The 2020 entry is then overwritten unconditionally. These edits change the Team and
 * TeamRunnerUp objects returned by Repository.
 */
using BracketMaster.Models;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BracketMaster.ViewModels
{
    public class YearsViewModel : BaseViewModel
    {
        public ObservableCollection<TourneyYear> TourneyYears { get; set; }

        public Command LoadYearsCommand { get; set; }

        public YearsViewModel()
        {
            Title = "Years";
            TourneyYears = new ObservableCollection<TourneyYear>();

            LoadYearsCommand = new Command(async () => await ExecuteLoadYearsCommand());
        }

        async Task ExecuteLoadYearsCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Clearing comes before the fetch, so a failed GetTourneyYears leaves the list
                // empty after the exception is logged.
                TourneyYears.Clear();
                List<TourneyYear> tourneyYears = await Repository.GetTourneyYears();

                foreach (TourneyYear tourneyYear in tourneyYears)
                {
                    // An unofficial current year shows "Projected"; an official one keeps its
                    // champion only when CurrentRound is 1 and a champion name is present,
                    // otherwise it shows "In Progress".
                    if (tourneyYear.Year == BracketInfo.CurrentYear)
                    {
                        if (!BracketInfo.CurrentYearOfficial)
                        {
                            tourneyYear.Team.Name = "Projected";
                            tourneyYear.Team.IconFile = "null_conf.png";
                            tourneyYear.TeamRunnerUp.Name = string.Empty;
                            tourneyYear.TeamRunnerUp.IconFile = "null_conf.png";
                        }
                        else if (BracketInfo.CurrentYearOfficial)
                        {
                            if (BracketInfo.CurrentRound != 1 || string.IsNullOrEmpty(tourneyYear.Team.Name))
                            {
                                tourneyYear.Team.Name = "In Progress";
                                tourneyYear.Team.IconFile = "null_conf.png";
                                tourneyYear.TeamRunnerUp.Name = string.Empty;
                                tourneyYear.TeamRunnerUp.IconFile = "null_conf.png";
                            }
                        }
                    }
                    // This check runs after the current-year block, so its labels win if both
                    // apply.
                    if (tourneyYear.Year == 2020) // Covid-19 Cancellation
                    {
                        tourneyYear.Team.Name = "Not Contested";
                        tourneyYear.Team.IconFile = "null_conf.png";
                        tourneyYear.TeamRunnerUp.Name = string.Empty;
                        tourneyYear.TeamRunnerUp.IconFile = "null_conf.png";
                    }

                    // Each year is added after its labels are set, and the collection keeps the
                    // repository's order.
                    TourneyYears.Add(tourneyYear);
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
    }
}
