/*
 * Maps one row of the SQLite "tourney_results" table: one team's tournament outcome for a year,
 * linked by team, conference and birth ids. Properties marked Ignore are held only in memory for
 * derived or aggregated figures such as weighted BEST, championship counts and average seed.
 * LostInFirstRound gives a bool view over an integer column.
 */
using SQLite;

namespace BracketMaster.Models
{
	[Table("tourney_results")]
	public class TourneyResult
	{
		[PrimaryKey]
		[Column("id")]
		public int Id { get; set; }

		[Column("team_id")]
		public int TeamId { get; set; }

		[Column("conf_id")]
		public int ConfId { get; set; }

		[Column("birth_id")]
		public int BirthId { get; set; }

		[Column("year")]
		public int Year { get; set; }

		[Column("seed_num")]
		public int SeedNum { get; set; }

		[Column("wins")]
		public int Wins { get; set; }

		[Column("losses")]
		public int Losses { get; set; }

		/// <summary>
		/// Not stored; the constructor sizes it to six entries, and ToString joins them with
		/// commas.
		/// </summary>
		[Ignore]
		public int[] WinsByRound { get; set; }

		[Column("apex_round_win")]
		public int ApexRoundWin { get; set; }

		[Column("apex_round")]
		public int ApexRound { get; set; }

		[Column("apex_game_idx")]
		public int ApexGameIdx { get; set; }
		
		/// <summary>
		/// Stored as 0 or 1 because the bool view below is ignored by the mapping.
		/// </summary>
		[Column("lost_first_round")]
		public int LostInFirstRoundVal { get; set; }
		
		[Ignore]
		public bool LostInFirstRound 
		{ 
			// Only the value 1 reads as true; any other stored number reads as false.
			get { return LostInFirstRoundVal == 1; }
			set
            {
				LostInFirstRoundVal = value ? 1 : 0;
            }
		}

		[Column("best")]
		public int BEST { get; set; }

		[Ignore]
		public double BEST_Weighted { get; set; }

		[Ignore]
		public int BEST_wRounded { get; set; }

		[Column("ptp")]
		public int PTP { get; set; }

		[Ignore]
		public int Championships { get; set; }

		[Ignore]
		public int FinalFours { get; set; }

		[Ignore]
		public int Berths { get; set; }

		[Ignore]
		public int BerthsSeeded { get; set; }

		[Ignore]
		public double AvgSeed { get; set; }

		public TourneyResult()
        {
			Id = 0;
			TeamId = 0;
			ConfId = 0;
			Year = 0;
			SeedNum = 0;
			Wins = 0;
			Losses = 0;
			WinsByRound = new int[6];
			ApexRoundWin = 0;
			ApexRound = 0;
			ApexGameIdx = 0;
			LostInFirstRoundVal = 0;
			LostInFirstRound = false;
			BEST = 0;
			BEST_Weighted = 0.0;
			PTP = 0;
			Championships = 0;
			FinalFours = 0;
			Berths = 0;
			BerthsSeeded = 0;
			AvgSeed = 0.0;
		}

		/// <summary>
		/// Builds a single line such as "Team:5 Year:X  Seed:1  BEST:… PTP:…  WinsByRound:1, 1, 0,
		/// 0, 0, 0  1stRoundLoss:0".
		/// </summary>
		public override string ToString()
        {
			return string.Format("Team:{0} Year:{1}  Seed:{2}  ", TeamId, Year, SeedNum) +
				string.Format("BEST:{0}  PTP:{1}  ", BEST, PTP) +
				"WinsByRound:" + string.Join(", ", WinsByRound) + "  " + 
				string.Format("1stRoundLoss:{0}", LostInFirstRoundVal);
        }
	}
}
