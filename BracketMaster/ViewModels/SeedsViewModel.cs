/*
 * Lists seeds 1 through 16. The constructor adds bare Seed objects so the list is never empty, and
 * the load command rebuilds the list with each seed's stats fetched from Repository.
 */
using System;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

using BracketMaster.Models;

namespace BracketMaster.ViewModels
{
    public class SeedsViewModel : BaseViewModel
    {
        public ObservableCollection<Seed> Seeds { get; set; }
        public Command LoadSeedsCommand { get; set; }

        public SeedsViewModel()
        {
            Title = "Seeds";

            Seeds = new ObservableCollection<Seed>();

            // The upper bound 17 is exclusive, which gives sixteen seeds numbered 1 to 16.
            for (var i = 1; i < 17; i++)
            {
                Seeds.Add(new Seed(i));
            }

            LoadSeedsCommand = new Command(async () => await ExecuteLoadSeedsCommand());
        }

        private async Task ExecuteLoadSeedsCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Seeds.Clear();

                int seedNum = 1;
                while (seedNum < 17)
                {
                    Seed seed = new Seed(seedNum);

                    // Seeds are fetched one after another, and each is added only after its await
                    // finishes; a throw stops the loop, leaving only the seeds added before it.
                    await Repository.GetSeedStats(seed);

                    Seeds.Add(seed);

                    seedNum++;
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
