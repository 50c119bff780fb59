/*
 * Builds the side-by-side comparison for one game. The constructor works out each team's distance
 * to the venue when all three locations are known, then assigns Game, whose setter sets a pair of
 * arrow flags for each rating metric and for distance. The load command fetches the record of
 * Seed1's seed number against Seed2's, mirrors it for Seed2, and sets the percentage arrows and
 * heading texts. Order matters: distances before Game, and Game before the command, since each
 * step reads what the one before it left.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;

using BracketMaster.Models;
using BracketMaster.Services;

namespace BracketMaster.ViewModels
{
    /// <summary>
    /// Compares the two teams of one game by ratings, distance to the venue and the seeds' record
    /// against each other.
    /// </summary>
    public class TeamComparisonViewModel : BaseViewModel
    {
        /// <summary>
        /// Created in the constructor after Game is set, because the load reads Game's seed
        /// numbers.
        /// </summary>
        public Command LoadSeedVersusCommand { get; set; }

        public Game Game
        {
            get => game;
            set
            {
                // Runs every time Game is assigned and assumes both Seed1 and Seed2 are set.
                SetProperty(ref game, value);

                // assign comparison arrows
                if (game.Seed1.RpiNetRank <= game.Seed2.RpiNetRank)
                {
                    // A lower rank wins the arrow; equal ranks, e.g. both 12, give it to Seed1
                    // because the test is <=.
                    Seed1RpiNetIsBetter = true;
                    Seed2RpiNetIsBetter = false;
                }
                else
                {
                    Seed1RpiNetIsBetter = false;
                    Seed2RpiNetIsBetter = true;
                }
                // Every metric below follows the same if/else, so exactly one flag of each pair is
                // true once the setter finishes.
                if (game.Seed1.PomeroyRank <= game.Seed2.PomeroyRank)
                {
                    Seed1PomeroyIsBetter = true;
                    Seed2PomeroyIsBetter = false;
                }
                else
                {
                    Seed1PomeroyIsBetter = false;
                    Seed2PomeroyIsBetter = true;
                }
                if (game.Seed1.SagarinRank <= game.Seed2.SagarinRank)
                {
                    Seed1SagarinIsBetter = true;
                    Seed2SagarinIsBetter = false;
                }
                else
                {
                    Seed1SagarinIsBetter = false;
                    Seed2SagarinIsBetter = true;
                }
                if (game.Seed1.TorvikRank <= game.Seed2.TorvikRank)
                {
                    Seed1TorvikIsBetter = true;
                    Seed2TorvikIsBetter = false;
                }
                else
                {
                    Seed1TorvikIsBetter = false;
                    Seed2TorvikIsBetter = true;
                }
                if (game.Seed1.NetRtgRank <= game.Seed2.NetRtgRank)
                {
                    Seed1NetRtgIsBetter = true;
                    Seed2NetRtgIsBetter = false;
                }
                else
                {
                    Seed1NetRtgIsBetter = false;
                    Seed2NetRtgIsBetter = true;
                }
                // Offensive and defensive ratings are compared by rank too, so lower is better
                // here whatever the raw ratings are.
                if (game.Seed1.ORtgRank <= game.Seed2.ORtgRank)
                {
                    Seed1ORtgIsBetter = true;
                    Seed2ORtgIsBetter = false;
                }
                else
                {
                    Seed1ORtgIsBetter = false;
                    Seed2ORtgIsBetter = true;
                }
                if (game.Seed1.DRtgRank <= game.Seed2.DRtgRank)
                {
                    Seed1DRtgIsBetter = true;
                    Seed2DRtgIsBetter = false;
                }
                else
                {
                    Seed1DRtgIsBetter = false;
                    Seed2DRtgIsBetter = true;
                }
                if (game.Seed1.SrsRank <= game.Seed2.SrsRank)
                {
                    Seed1SrsIsBetter = true;
                    Seed2SrsIsBetter = false;
                }
                else
                {
                    Seed1SrsIsBetter = false;
                    Seed2SrsIsBetter = true;
                }
                if (game.Seed1.SosRank <= game.Seed2.SosRank)
                {
                    Seed1SosIsBetter = true;
                    Seed2SosIsBetter = false;
                }
                else
                {
                    Seed1SosIsBetter = false;
                    Seed2SosIsBetter = true;
                }
                // Uses distances already set, so they must be computed before Game is assigned;
                // with no location both stay 0 and Seed1 gets the arrow.
                if (Seed1Distance <= Seed2Distance)
                {
                    // The closer team gets the arrow, e.g. 120 against 450 marks Seed1; equal
                    // distances also mark Seed1.
                    Seed1DistIsBetter = true;
                    Seed2DistIsBetter = false;
                }
                else
                {
                    Seed1DistIsBetter = false;
                    Seed2DistIsBetter = true;
                }
            }
        }
        /// <summary>
        /// The field starts as a new Game without passing through the setter, so every arrow flag
        /// stays false until Game is first assigned.
        /// </summary>
        private Game game = new Game();

        /// <summary>
        /// These flags raise no change notice, so they must be set before the view binds; they are
        /// only set in the Game setter.
        /// </summary>
        public bool Seed1RpiNetIsBetter { get; set; }
        public bool Seed1PomeroyIsBetter { get; set; }
        public bool Seed1SagarinIsBetter { get; set; }
        public bool Seed1TorvikIsBetter { get; set; }
        public bool Seed1NetRtgIsBetter { get; set; }
        public bool Seed1ORtgIsBetter { get; set; }
        public bool Seed1DRtgIsBetter { get; set; }
        public bool Seed1SrsIsBetter { get; set; }
        public bool Seed1SosIsBetter { get; set; }
        public bool Seed1DistIsBetter { get; set; }

        public bool Seed2RpiNetIsBetter { get; set; }
        public bool Seed2PomeroyIsBetter { get; set; }
        public bool Seed2SagarinIsBetter { get; set; }
        public bool Seed2TorvikIsBetter { get; set; }
        public bool Seed2NetRtgIsBetter { get; set; }
        public bool Seed2ORtgIsBetter { get; set; }
        public bool Seed2DRtgIsBetter { get; set; }
        public bool Seed2SrsIsBetter { get; set; }
        public bool Seed2SosIsBetter { get; set; }
        public bool Seed2DistIsBetter { get; set; }

        /// <summary>
        /// Replaced as a whole object by the load, so a single change notice updates every bound
        /// value.
        /// </summary>
        public TeamStats Seed1VsSeedStats
        {
            get => seed1VsSeedStats;
            set
            {
                SetProperty(ref seed1VsSeedStats, value);
            }
        }
        /// <summary>
        /// Placeholders so the comparison rows bind before the head-to-head stats load.
        /// </summary>
        private TeamStats seed1VsSeedStats = new TeamStats(1);

        public TeamStats Seed2VsSeedStats
        {
            get => seed2VsSeedStats;
            set
            {
                SetProperty(ref seed2VsSeedStats, value);
            }
        }
        /// <summary>
        /// Also replaced as a whole by the load, once the mirrored record is complete.
        /// </summary>
        private TeamStats seed2VsSeedStats = new TeamStats(1);

        public string Seed1VsText
        {
            get => seed1VsText;
            set
            {
                SetProperty(ref seed1VsText, value);
            }
        }
        /// <summary>
        /// Stays empty until a load succeeds, so the heading lines show nothing before then.
        /// </summary>
        private string seed1VsText = string.Empty;

        public string Seed2VsText
        {
            get => seed2VsText;
            set
            {
                SetProperty(ref seed2VsText, value);
            }
        }
        private string seed2VsText = string.Empty;

        public bool Seed1PctIsBetter
        {
            get => seed1PctIsBetter;
            set
            {
                SetProperty(ref seed1PctIsBetter, value);
            }
        }
        /// <summary>
        /// Both pct flags false means no arrow is shown on either side, which is also the state
        /// before any load.
        /// </summary>
        private bool seed1PctIsBetter = false;

        public bool Seed2PctIsBetter
        {
            get => seed2PctIsBetter;
            set
            {
                SetProperty(ref seed2PctIsBetter, value);
            }
        }
        private bool seed2PctIsBetter = false;

        /// <summary>
        /// A plain property with no change notice; it is only set in the constructor, before the
        /// page can bind to it.
        /// </summary>
        public bool DistanceAvailable { get; set; }

        public string GameLocation
        {
            get => gameLocation;
            set
            {
                SetProperty(ref gameLocation, value);
            }
        }
        /// <summary>
        /// Stays empty when any location is missing, since it is only set on the distance path.
        /// </summary>
        private string gameLocation = string.Empty;

        public double Seed1Distance
        {
            get => seed1Distance;
            set
            {
                SetProperty(ref seed1Distance, value);
            }
        }
        /// <summary>
        /// Stays 0 when the distance row is hidden, which makes the later distance comparison a
        /// tie.
        /// </summary>
        private double seed1Distance = 0;

        public double Seed2Distance
        {
            get => seed2Distance;
            set
            {
                SetProperty(ref seed2Distance, value);
            }
        }
        private double seed2Distance = 0;

        public RatingMetricAvailable RatingMetricAvailable
        {
            get => ratingMetricAvailable;
            set
            {
                SetProperty(ref ratingMetricAvailable, value);
            }
        }
        private RatingMetricAvailable ratingMetricAvailable = new RatingMetricAvailable();

        public TeamComparisonViewModel(Game aGame)
        {
            Title = "Team Comparison";

            // Records whether any location is missing so the distance work can be skipped as a
            // block.
            var noDistance = false;

            // Distance needs the venue and both teams' locations; missing any of them hides the
            // distance row.
            if (aGame.Geolocation == null || aGame.Team1.Geolocation == null || aGame.Team2.Geolocation == null)
            {
                noDistance = true;
                // Already false by default; set here so the no-distance case is stated outright.
                DistanceAvailable = false;
            }

            if (!noDistance)
            {
                DistanceAvailable = true;
                // The venue name shown beside the distances.
                GameLocation = aGame.Geolocation.Name;
                // Haversine distance from each team's home to the game site, in whatever unit
                // CalculateWinPct returns.
                Seed1Distance = CalculateWinPct.Haversine(aGame.Team1.Geolocation.Latitude, aGame.Team1.Geolocation.Longitude,
                    aGame.Geolocation.Latitude, aGame.Geolocation.Longitude);
                // Computed the same way as Seed1, so the two values share a unit and can be
                // compared.
                Seed2Distance = CalculateWinPct.Haversine(aGame.Team2.Geolocation.Latitude, aGame.Team2.Geolocation.Longitude,
                    aGame.Geolocation.Latitude, aGame.Geolocation.Longitude);
            }

            // Game is assigned after the distances so its setter can compare them.
            Game = aGame;

            // Only creates the command; the head-to-head stats are not fetched until it runs.
            LoadSeedVersusCommand = new Command(async () => await ExecuteLoadSeedVersusCommand());

            // Read after Game is set, using the game's year.
            RatingMetricAvailable = BracketInfo.RatingMetricAvailability(Game.Year);
    }

        private async Task ExecuteLoadSeedVersusCommand()
        {
            // Stops a second tap from starting an overlapping load while the first is still
            // waiting on the repository.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // The query uses seed numbers, not teams, so this is the record of all games
                // between those two seeds.
                Seed1VsSeedStats = await Repository.GetSeedVersusSeedStats(Game.Seed1Num, Game.Seed2Num);

                // Seed2's record is Seed1's mirrored, so one query serves both sides: Seed1 at
                // 30-10 makes Seed2 10-30.
                TeamStats seed2Stats = new TeamStats(Game.Seed2Num);

                // Wins and losses swap sides: Seed1's losses are Seed2's wins.
                seed2Stats.Wins = Seed1VsSeedStats.Losses;
                seed2Stats.Losses = Seed1VsSeedStats.Wins;
                // With no games played there is no percentage to invert, so Seed2 shows a dash
                // instead of 100%.
                if (seed2Stats.Wins + seed2Stats.Losses > 0)
                {
                    // The complement of Seed1's share, e.g. 0.75 gives 0.25, shown as 25.0%.
                    seed2Stats.Percent = (1.00 - Seed1VsSeedStats.Percent);
                    // Formatted as a percent with one decimal place, so 0.25 reads as 25.0% in the
                    // current culture.
                    seed2Stats.PercentStr = ((1.00 - Seed1VsSeedStats.Percent)).ToString("P1");
                }
                else
                {
                    // If Seed1's percent is also 0 in this case, the equality test below leaves
                    // both arrows off.
                    seed2Stats.Percent = 0;
                    seed2Stats.PercentStr = "-";
                }

                // Equal shares, such as 50% each, show no arrow on either side.
                if (Seed1VsSeedStats.Percent == seed2Stats.Percent)
                {
                    // Both flags are cleared so an arrow from an earlier load does not linger on a
                    // tie.
                    Seed1PctIsBetter = false;
                    Seed2PctIsBetter = false;
                }
                else if (Seed1VsSeedStats.Percent > seed2Stats.Percent)
                {
                    Seed1PctIsBetter = true;
                    Seed2PctIsBetter = false;
                }
                else // less than
                {
                    Seed1PctIsBetter = false;
                    Seed2PctIsBetter = true;
                }

                // Assigned only after every field is set, so the bound row never shows a
                // half-filled record.
                Seed2VsSeedStats = seed2Stats;

                // Each side lists its own seed first, so the two lines read as mirror images.
                Seed1VsText = string.Format("#{0} vs #{1}:", Game.Seed1NumString, Game.Seed2NumString);
                // Seed2's line swaps the order of the two seed strings used in Seed1's line.
                Seed2VsText = string.Format("#{0} vs #{1}:", Game.Seed2NumString, Game.Seed1NumString);
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the stats and texts keep whatever values they had
                // before this load.
                Debug.WriteLine(ex);
            }
            finally
            {
                // Reset in finally so a failed load does not block every later run of the command.
                IsBusy = false;
            }
        }
    }
}
