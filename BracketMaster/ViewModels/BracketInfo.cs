/*
 * Static lookups, keyed by tournament year, describe the bracket format: how many rounds a year
 * has, what they are called, how many regions it has and which rating metrics exist. Each method
 * tests a chain of year cutoffs from newest to oldest, and the first branch that matches wins. For
 * every year, the round count from DetermineMaxRoundNum equals the length of the name array from
 * GetRoundNames. RatingMetricAvailability starts from a RatingMetricAvailable with every flag true
 * and clears the flags for metrics that started after the given year.
 */
namespace BracketMaster.ViewModels
{
    /// <summary>
    /// A new instance reports every metric as available; callers clear individual flags for years
    /// that lack them.
    /// </summary>
    public class RatingMetricAvailable
    {
        public bool AnyMetricAvailable { get; set; }
        public bool RpiNetAvailable { get; set; }
        public bool PomeroyAvailable { get; set; }
        public bool SagarinAvailable { get; set; }
        public bool TorvikAvailable { get; set; }
        public bool NetRtgAvailable { get; set; }
        public bool SrsAvailable { get; set; }
        public bool SosAvailable { get; set; }
        public RatingMetricAvailable()
        {
            AnyMetricAvailable = true;
            RpiNetAvailable = true;
            PomeroyAvailable = true;
            SagarinAvailable = true;
            TorvikAvailable = true;
            NetRtgAvailable = true;
            SrsAvailable = true;
            SosAvailable = true;
        }
    }

    internal class BracketInfo
    {
        /// <summary>
        /// These are static readonly values, so changing the season or round means editing them and
        /// rebuilding.
        /// </summary>
        public static readonly int CurrentYear = 2023;
        public static readonly int CurrentRound = 1;
        public static readonly bool CurrentYearOfficial = true;

        /// <summary>
        /// Returns the total number of rounds for the year and, through the out parameters, the
        /// scoring round count and whether the earliest round is partial. The comparisons are
        /// strict, so a cutoff year falls into the next older branch. For example, 2023 gives 7, 6
        /// and true, 2000 gives 6, 6 and false, and 1983 gives 7, 5 and true.
        /// </summary>
        public static int DetermineMaxRoundNum(int year, out bool openingRoundPartial, out int maxScoringRound)
        {
            int result = 0;

            if (year > 2000)
            {
                result = 7;
                maxScoringRound = 6;
                openingRoundPartial = true;
            }
            else if (year > 1984)
            {
                result = 6;
                maxScoringRound = 6;
                openingRoundPartial = false;
            }
            else if (year > 1982)
            {
                result = 7;
                maxScoringRound = 5;
                openingRoundPartial = true;
            }
            else if (year > 1978)
            {
                result = 6;
                maxScoringRound = 5;
                openingRoundPartial = true;
            }
            else if (year > 1974)
            {
                result = 5;
                maxScoringRound = 5;
                openingRoundPartial = false;
            }
            else if (year > 1952)
            {
                result = 5;
                maxScoringRound = 4;
                openingRoundPartial = false;
            }
            else if (year > 1950)
            {
                result = 4;
                maxScoringRound = 4;
                openingRoundPartial = false;
            }
            else
            {
                result = 3;
                maxScoringRound = 3;
                openingRoundPartial = false;
            }

            return result;
        }

        /// <summary>
        /// Index 0 is the Final and later entries move back toward earlier rounds, which is why
        /// RoundNameConverter maps round 1 to the Final. For example, 2005 gives seven names ending
        /// in "Opening Round", and 2011 or later ends in "First Four®" instead.
        /// </summary>
        public static string[] GetRoundNames(int year)
        {
            if (year > 2010)
            {
                return new string[] { "Final", "Final Four®", "Elite Eight®", "Sweet Sixteen®", "Round of 32", "Round of 64", "First Four®" };
            }
            else if (year > 2000)
            {
                return new string[] { "Final", "Final Four®", "Elite Eight®", "Sweet Sixteen®", "Round of 32", "Round of 64", "Opening Round" };
            }
            else if (year > 1984)
            {
                return new string[] { "Final", "Final Four®", "Elite Eight®", "Sweet Sixteen®", "Round of 32", "Round of 64" };
            }
            else if (year > 1982)
            {
                return new string[] { "Final", "Final Four®", "Elite Eight®", "Sweet Sixteen®", "Round of 32", "First Round", "Opening Round" };
            }
            else if (year > 1978)
            {
                return new string[] { "Final", "Final Four®", "Elite Eight®", "Sweet Sixteen®", "Round of 32", "First Round" };
            }
            else if (year > 1974)
            {
                return new string[] { "Final", "Final Four®", "Elite Eight®", "Sweet Sixteen®", "Round of 32" };
            }
            else if (year > 1952)
            {
                return new string[] { "Final", "Final Four®", "Elite Eight®", "Sweet Sixteen®", "First Round" };
            }
            else if (year > 1950)
            {
                return new string[] { "Final", "Final Four®", "Elite Eight®", "Sweet Sixteen®" };
            }
            else
            {
                return new string[] { "Final", "Final Four®", "Elite Eight®" };
            }
        }

        /// <summary>
        /// The checks are cumulative, so an older year fails every newer cutoff as well. For
        /// example, 2005 clears only NetRtg and Torvik, while 1997 clears all eight flags,
        /// including AnyMetricAvailable.
        /// </summary>
        public static RatingMetricAvailable RatingMetricAvailability(int year)
        {
            RatingMetricAvailable availability = new RatingMetricAvailable();
            if (year < 2011)
            {
                availability.NetRtgAvailable = false;
            }
            if (year < 2008)
            {
                availability.TorvikAvailable = false;
            }
            if (year < 2002)
            {
                availability.PomeroyAvailable = false;
            }
            if (year < 2000)
            {
                availability.SagarinAvailable = false;
            }
            if (year < 1998)
            {
                availability.AnyMetricAvailable = false;
                availability.RpiNetAvailable = false;
                availability.SrsAvailable = false;
                availability.SosAvailable = false;
            }

            return availability;
        }

        /// <summary>
        /// Years after 1955 have four regions; 1955 and earlier have two.
        /// </summary>
        public static int GetNumberOfRegions(int year)
        {
            if (year > 1955)
            {
                return 4;
            }
            else
            {
                return 2;
            }
        }
    }
}
