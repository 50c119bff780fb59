/*
 * Gathers statistics for one seed number: its overall stats, its game list, stats against each of
 * the 16 opposing seeds, and stats for each of rounds 1 through 7.
 */
using XF = Xamarin.Forms;
using System.Collections.Generic;

namespace BracketMaster.Models {

	public class Seed {

		public TeamStats TeamStats { get; set; }
		public List<Game> Games { get; set; }
		public List<Opponent> Opponents { get; set; }
		public List<TeamStats> RoundStats { get; set; }

		public Seed(int seedNum) {
			TeamStats = new TeamStats(seedNum);
			Games = new List<Game>();
			Opponents = new List<Opponent>();
			RoundStats = new List<TeamStats>();

			// Opponents[i - 1] holds the record against seed i, for seeds 1 to 16.
			for (int i = 1; i <= 16; i++) {
				Opponents.Add(new Opponent(i));
			}
			// RoundStats[r - 1] holds round r, for r from 1 to 7; its SeedNum field stores the
			// round number rather than a seed.
			for (int i = 1; i <= 7; i++) {
				RoundStats.Add(new TeamStats(i));
			}
		}

		public class Opponent {
			public TeamStats TeamStats { get; set; }

			public Opponent(int seedNum) {
				TeamStats = new TeamStats(seedNum);
			}
		}
	}
}
