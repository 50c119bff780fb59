/*
 * Shows one seed's results against its opponents and its per-round stats. When the passed Seed
 * already has games, the constructor copies its data; otherwise the load command fetches through
 * Repository.GetSeedStats. After the fetch, the command refills Opponents, RoundStats and
 * TeamStats from that same Seed instance. The collections are created once and afterwards only
 * cleared and refilled, so bound views keep the same objects.
 */
using System;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

using BracketMaster.Models;

namespace BracketMaster.ViewModels
{
    public class SeedVersusViewModel : BaseViewModel
    {
        public Command LoadSeedVersusCommand { get; set; }

        public ObservableCollection<Seed.Opponent> Opponents { get; set; }
        public ObservableCollection<TeamStats> RoundStats { get; set; }

        public TeamStats TeamStats
        {
            get => teamStats;
            set
            {
                SetProperty(ref teamStats, value);
            }
        }
        private TeamStats teamStats = new TeamStats(0);

        public bool VsSeedOrRound
        {
            get => vsSeedOrRound;
            set
            {
                SetProperty(ref vsSeedOrRound, value);
            }
        }
        private bool vsSeedOrRound = true;

        /// <summary>
        /// The constructor replaces this with the seed passed in, and every load reads and fills
        /// that instance.
        /// </summary>
        public Seed Seed = new Seed(1);


        public SeedVersusViewModel(Seed seed)
        {
            // Example: a seed whose TeamStats.SeedNum is 5 gets the title "# 5 Seeds".
            Title = "# " + seed.TeamStats.SeedNum + " Seeds";

            Seed = seed;

            // Through the null-conditional, a null Games list is treated like an empty one and
            // leads to empty collections.
            if (Seed.Games?.Count > 0)
            {
                Opponents = new ObservableCollection<Seed.Opponent>(Seed.Opponents);
                RoundStats = new ObservableCollection<TeamStats>(Seed.RoundStats);
            }
            else
            {
                Opponents = new ObservableCollection<Seed.Opponent>();
                RoundStats = new ObservableCollection<TeamStats>();
            }

            TeamStats = Seed.TeamStats;

            LoadSeedVersusCommand = new Command(async () => await ExecuteLoadSeedVersusCommand());
        }

        private async Task ExecuteLoadSeedVersusCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Shown while the fetch runs, then replaced by Seed.TeamStats once the rows have
                // been copied.
                TeamStats = new TeamStats(1);

                // The return value is not used; the lines below read Seed.Opponents,
                // Seed.RoundStats and Seed.TeamStats from the instance passed in.
                await Repository.GetSeedStats(Seed);

                // Cleared first, so running the command again on a loaded seed does not add the
                // rows twice.
                Opponents.Clear();
                RoundStats.Clear();
                foreach (Seed.Opponent opp in Seed.Opponents)
                {
                    Opponents.Add(opp);
                }

                foreach (TeamStats ts in Seed.RoundStats)
                {
                    RoundStats.Add(ts);
                }

                TeamStats = Seed.TeamStats;
            }
            catch (Exception ex)
            {
                // Failures are only written to debug output, and the collections keep whatever was
                // added before the throw.
                Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
