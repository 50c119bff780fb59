/*
 * Holds the filter settings for a game search, with readonly bounds and sentinel strings that the
 * constructor uses as defaults. By default every filter is as wide as possible: years 1939–2021,
 * all seeds, all rounds, "Any" for every name and for the result, and point differentials from
 * -200 to 200. An enum selects which side the point-differential filter is applied by.
 */
namespace BracketMaster.Models {
    public class GameSearch {
        public readonly int yearFirst = 1939;
        public readonly int yearLast  = 2021;
        /// <summary>
        /// "%" is the SQL LIKE character that matches any text.
        /// </summary>
        public readonly string wildcardQuery = "%";
        /// <summary>
        /// "Any" is the sentinel that string filters start with.
        /// </summary>
        public readonly string anyQuery = "Any";
        public readonly int pointDiffLow = -200;
        public readonly int pointDiffHigh = 200;
        public readonly string gameResultWin = "win";
        public readonly string gameResultLoss = "loss";

        public int YearEarly { get; set; }
        public int YearLate { get; set; }
        public string TeamName { get; set; }
        public string OpponentName { get; set; }
        public int TeamSeedWorst { get; set; }
        public int TeamSeedBetter { get; set; }
        public int OppSeedWorst { get; set; }
        public int OppSeedBetter { get; set; }
        public string ConfName { get; set; }
        public string OppConfName { get; set; }
        public int RoundEarly { get; set; }
        public int RoundLate { get; set; }
        public string Location { get; set; }
        public string GameResult { get; set; }
        public int PointDiffLow1 { get; set; }
        public int PointDiffHigh1 { get; set; }
        public int PointDiffLow2 { get; set; }
        public int PointDiffHigh2 { get; set; }
        public PointDifferentialPriority DifferentialPriority { get; set; }

        public GameSearch() {
            YearEarly = yearFirst;
            YearLate = yearLast;
            TeamName = anyQuery;
            OpponentName = anyQuery;
            // Seed bounds of 16 worst and 0 better cover every seed from 1 to 16.
            TeamSeedWorst = 16;
            TeamSeedBetter = 0;
            OppSeedWorst = 16;
            OppSeedBetter = 0;
            ConfName = anyQuery;
            OppConfName = anyQuery;
            // Rounds default from 7 down to 1, so RoundEarly starts higher than RoundLate.
            RoundEarly = 7;
            RoundLate = 1;
            Location = anyQuery;
            GameResult = anyQuery;
            // Two separate low/high pairs are kept, both starting at the full -200..200 range.
            PointDiffLow1 = pointDiffLow;
            PointDiffHigh1 = pointDiffHigh;
            PointDiffLow2 = pointDiffLow;
            PointDiffHigh2 = pointDiffHigh;
            DifferentialPriority = PointDifferentialPriority.PriorityDefault;
        }

		/// <summary>
		/// PriorityByNone is an alias of PriorityDefault, so both are 0, PriorityByLoser is 1 and
		/// PriorityByTeam is 8.
		/// </summary>
		public enum PointDifferentialPriority
		{
			PriorityDefault,
			PriorityByNone = PriorityDefault,
			PriorityByLoser,
			PriorityByWinner,
			PriorityByOppSeed,
			PriorityByOppConference,
			PriorityByOppTeam,
			PriorityBySeed,
			PriorityByConference,
			PriorityByTeam
		}
	}
}
