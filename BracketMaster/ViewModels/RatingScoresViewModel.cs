/*
 * Loads every rating-score row from Repository, shows each row, and tallies how many rows flagged
 * each rating system as best. ExecuteLoadRatingScoresCommand calls MarkHighestScore on each row,
 * copies the row into RatingScoresCollection, and adds one to the matching counter of a separate
 * RatingScores object that serves as the tally. The tally then goes through MarkHighestScore
 * itself and is published as BestRatingCount.
 */
using System;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

using BracketMaster.Models;

namespace BracketMaster.ViewModels
{
    public class RatingScoresViewModel : BaseViewModel
    {
        public ObservableCollection<RatingScores> RatingScoresCollection { get; set; }
        public Command LoadRatingScoresCommand { get; set; }
        public RatingScores BestRatingCount
        {
            get => bestRatingCount;
            set
            {
                SetProperty(ref bestRatingCount, value);
            }
        }
        /// <summary>
        /// Starts as an empty RatingScores, so bindings have an object before the first load
        /// finishes.
        /// </summary>
        private RatingScores bestRatingCount = new RatingScores();

        public RatingScoresViewModel()
        {
            Title = "Rating Scores";

            RatingScoresCollection = new ObservableCollection<RatingScores>();

            LoadRatingScoresCommand = new Command(async () => await ExecuteLoadRatingScoresCommand());
        }

        private async Task ExecuteLoadRatingScoresCommand()
        {
            // If a load is still awaiting, a second run returns at once, so the collection is
            // never cleared and refilled by two runs at the same time.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                RatingScoresCollection.Clear();

                var tempBestRating = new RatingScores();

                var rsList = await Repository.GetRatingScores();

                foreach (var rs in rsList)
                {
                    // Runs before the flag checks below, which read the row's IsBest flags only
                    // after this call.
                    rs.MarkHighestScore();

                    RatingScoresCollection.Add(rs);

                    // Example: if Pomeroy is flagged in two rows and Sagarin in one, the tally
                    // ends with PomeroyScore 2 and SagarinScore 1; a row with no flags adds
                    // nothing.
                    if (rs.ScrutinousScoreIsBest)
                        tempBestRating.ScrutinousScore++;
                    if (rs.RpiNetScoreIsBest)
                        tempBestRating.RpiNetScore++;
                    if (rs.PomeroyScoreIsBest)
                        tempBestRating.PomeroyScore++;
                    if (rs.SagarinScoreIsBest)
                        tempBestRating.SagarinScore++;
                    if (rs.TorvikScoreIsBest)
                        tempBestRating.TorvikScore++;
                    if (rs.NetRtgScoreIsBest)
                        tempBestRating.NetRtgScore++;
                    if (rs.SrsScoreIsBest)
                        tempBestRating.SrsScore++;
                    if (rs.TopSeedScoreIsBest)
                        tempBestRating.TopSeedScore++;
                }

                tempBestRating.MarkHighestScore();

                // Assigned once, after the loop, so listeners see a single change carrying the
                // finished counts; if an exception is thrown, the previous BestRatingCount stays.
                BestRatingCount = tempBestRating;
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
