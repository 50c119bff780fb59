/*
 * Holds one team's simulation tallies: tournament wins, final-four count, region and odds text.
 * Team stays null until a caller assigns it.
 */
using BracketMaster.Models;

namespace BracketMaster.Models {
	public class MonteCarloResult {

		public TeamBirth Team { get; set; }
		public string Region { get; set; }
		public int TourneyWins { get; set; }
		public int FinalFours { get; set; }
		public string Odds { get; set; }

		public MonteCarloResult() {
			Team = null;
			Region = string.Empty;
			TourneyWins = 0;
			FinalFours = 0;
			Odds = string.Empty;
		}
	}
}
