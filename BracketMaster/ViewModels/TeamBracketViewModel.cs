/*
 * Shows the tournament games a team played in one year, along with its season record. The
 * constructor that takes a TourneyYear copies any preloaded games from that year's TeamBirth and
 * looks up which rating metrics exist for that year. The load command fetches the team's
 * appearances when the Team has none and picks the one for TourneyYear.Year. It then publishes a
 * fresh TourneyYear holding that appearance, fills Games, and reads the season record from the
 * side of the first game that matches the team.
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
    public class TeamBracketViewModel : BaseViewModel
    {
        public Command LoadTeamBracketCommand { get; set; }
        public ObservableCollection<Game> Games { get; set; }
        public TourneyYear TourneyYear
        {
            get => tourneyYear;
            set
            {
                SetProperty(ref tourneyYear, value);
            }
        }
        private TourneyYear tourneyYear = new TourneyYear();
        public string SeasonRecord
        {
            get => seasonRecord;
            set
            {
                SetProperty(ref seasonRecord, value);
            }
        }
        private string seasonRecord = string.Empty;
        public RatingMetricAvailable RatingMetricAvailable
        {
            get => ratingMetricAvailable;
            set
            {
                SetProperty(ref ratingMetricAvailable, value);
            }
        }
        private RatingMetricAvailable ratingMetricAvailable = new RatingMetricAvailable();

        public TeamBracketViewModel()
        {
            Title = "Bracket";

            Games = new ObservableCollection<Game>();

            LoadTeamBracketCommand = new Command(async () => await ExecuteLoadBracketCommand());
        }

        public TeamBracketViewModel(TourneyYear tourneyYear)
        {
            // These fields are set directly, without change notification, before the properties
            // below receive the real values.
            this.tourneyYear = new TourneyYear();
            seasonRecord = string.Empty;
            ratingMetricAvailable = new RatingMetricAvailable();

            Title = tourneyYear.Year + " " + tourneyYear.Team.Name;
            TourneyYear = tourneyYear;
            // Depends on TourneyYear having been set on the line before.
            this.RatingMetricAvailable = BracketInfo.RatingMetricAvailability(TourneyYear.Year);

            if (TourneyYear?.TeamBirth?.Games?.Count > 0)
            {
                Games = new ObservableCollection<Game>(TourneyYear.TeamBirth.Games);
            }
            else
            {
                Games = new ObservableCollection<Game>();
            }

            LoadTeamBracketCommand = new Command(async () => await ExecuteLoadBracketCommand());
        }

        private async Task ExecuteLoadBracketCommand()
        {
            if (IsBusy)
                return;

            // Cleared before the fetch, so below this point Games is non-empty only when a
            // matching birth was found.
            Games.Clear();

            IsBusy = true;

            try
            {
                // load TeamBirth here if needed: the team's appearances have not been fetched yet
                if (TourneyYear.Team.TeamBirths == null || TourneyYear.Team.TeamBirths.Count == 0)
                {
                    // Runs only when the team has no births yet; a team whose births are already
                    // loaded is not fetched again.
                    await Repository.GetTeamBirths(TourneyYear.Team);
                }

                // SingleOrDefault returns null when no birth has this year and throws when more
                // than one does; the catch below only logs that throw.
                TeamBirth teamBirth = TourneyYear.Team.TeamBirths.SingleOrDefault(y => y.Year == TourneyYear.Year);
                if (teamBirth != null)
                {
                    // A new object is built instead of setting TeamBirth on the current one, so
                    // the TourneyYear setter raises a change and bindings see the birth.
                    TourneyYear newTourneyYear = new TourneyYear { Year = TourneyYear.Year, Team = TourneyYear.Team, TeamBirth = teamBirth };

                    TourneyYear = newTourneyYear;

                    foreach (Game game in teamBirth.Games)
                    {
                        Games.Add(game);

                    }
                }

                // Games is non-empty only if teamBirth was found, so TourneyYear.TeamBirth is set
                // here. Example: if Seed1Id equals the birth's Id and Seed1 has 25 wins and 7
                // losses, the record is "25-7". If neither side matches, SeasonRecord keeps its
                // previous value.
                if (Games.Count > 0 && Games[0]?.Seed1Id == TourneyYear.TeamBirth.Id)
                {
                    SeasonRecord = Games[0].Seed1.SeasonWins.ToString() + "-" + Games[0].Seed1.SeasonLosses.ToString();
                }
                else if (Games.Count > 0 && Games[0]?.Seed2Id == TourneyYear.TeamBirth.Id)
                {
                    SeasonRecord = Games[0].Seed2.SeasonWins.ToString() + "-" + Games[0].Seed2.SeasonLosses.ToString();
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
