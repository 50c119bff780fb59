/*
 * Maps one row of the SQLite "births" table: a team's season with region, seed, record, rating
 * values and their ranks, keyed to a team and conference by id. Properties without a Column
 * attribute hold related objects and tournament figures, and the text properties build display
 * strings from the stored fields. The constructor fills every reference member, so the text
 * properties and related objects can be read before any data is loaded. ShallowCopy gives an
 * independent copy of the numbers that still shares those related objects.
 */
using SQLite;
using System.Collections.Generic;

namespace BracketMaster.Models
{
	[Table("births")]
	public class TeamBirth
	{
		[PrimaryKey]
		[Column("id")]
		public int Id { get; set; }

		[Column("year")]
		public int Year { get; set; }

		[Column("region")]
		[MaxLength(64)]
		public string Region { get; set; }

		[Column("seed_num")]
		public int SeedNum { get; set; }

		[Column("wins")]
		public int SeasonWins { get; set; }

		[Column("losses")]
		public int SeasonLosses { get; set; }

		[Column("birth_type")]
		public int BirthType { get; set; }

		[Column("srs")]
		public double Srs { get; set; }

		[Column("sos")]
		public double Sos { get; set; }

		[Column("ortg")]
		public double ORtg { get; set; }

		[Column("drtg")]
		public double DRtg { get; set; }

		[Column("netrtg")]
		public double NetRtg { get; set; }

		[Column("rpi_net")]
		public double RpiNet { get; set; }

		[Column("pomeroy")]
		public double Pomeroy { get; set; }

		[Column("sagarin")]
		public double Sagarin { get; set; }

		[Column("torvik")]
		public double Torvik { get; set; }

		[Column("srs_rank")]
		public int SrsRank { get; set; }

		[Column("sos_rank")]
		public int SosRank { get; set; }

		[Column("ortg_rank")]
		public int ORtgRank { get; set; }

		[Column("drtg_rank")]
		public int DRtgRank { get; set; }

		[Column("netrtg_rank")]
		public int NetRtgRank { get; set; }

		[Column("rpi_net_rank")]
		public int RpiNetRank { get; set; }

		[Column("pomeroy_rank")]
		public int PomeroyRank { get; set; }

		[Column("sagarin_rank")]
		public int SagarinRank { get; set; }

		[Column("torvik_rank")]
		public int TorvikRank { get; set; }

		/// <summary>
		/// Stored as a double, unlike the integer rank columns, so it can hold a fractional value.
		/// </summary>
		[Column("scrutinous_rank")]
		public double ScrutinousRank { get; set; }

		/// <summary>
		/// Denominator for every *RankText property, e.g. SrsRank 12 with TotalRanks 353 gives "#12
		/// of 353".
		/// </summary>
		[Column("total_ranks")]
		public int TotalRanks { get; set; }

		[Column("team_id")]
		public int TeamId { get; set; }
		
        [Column("conference_id")]
		public int ConferenceId { get; set; }

		public Team Team { get; set; }
		public Conference Conference { get; set; }

		public List<Game> Games { get; set; }

		public bool TourneySeason { get; set; }
		public string TourneyResult { get; set; }
		public int TourneyAppearance { get; set; }
		public int TourneyWins { get; set; }
		public int TourneyLosses { get; set; }
		public int TotalSeedsBeaten { get; set; }
		/// <summary>
		/// Wins 25 and losses 8 give "25-8".
		/// </summary>
		public string SeasonRecord { get { return string.Format("{0}-{1}", this.SeasonWins, this.SeasonLosses); } }
		/// <summary>
		/// A SeedNum of zero or less drops the seed part: Region "East" with SeedNum 3 gives "East
		/// Region #3 Seed", with SeedNum 0 gives "East Region".
		/// </summary>
		public string RegionAndSeedText { get { if (this.SeedNum > 0) return string.Format("{0} Region #{1} Seed" , this.Region,  this.SeedNum); else return string.Format("{0} Region", this.Region);} }
		public string SrsRankText { get { return string.Format("#{0} of {1}", this.SrsRank, this.TotalRanks); } }
		public string SosRankText { get { return string.Format("#{0} of {1}", this.SosRank, this.TotalRanks); } }
		public string ORtgRankText { get { return string.Format("#{0} of {1}", this.ORtgRank, this.TotalRanks); } }
		public string DRtgRankText { get { return string.Format("#{0} of {1}", this.DRtgRank, this.TotalRanks); } }
		public string NetRtgRankText { get { return string.Format("#{0} of {1}", this.NetRtgRank, this.TotalRanks); } }
		public string RpiNetRankText { get { return string.Format("#{0} of {1}", this.RpiNetRank, this.TotalRanks); } }
		public string PomeroyRankText { get { return string.Format("#{0} of {1}", this.PomeroyRank, this.TotalRanks); } }
		public string SagarinRankText { get { return string.Format("#{0} of {1}", this.SagarinRank, this.TotalRanks); } }
		public string TorvikRankText { get { return string.Format("#{0} of {1}", this.TorvikRank, this.TotalRanks); } }


		/// <summary>
		/// TourneySeason starts true, while the tournament counters start at zero.
		/// </summary>
		public TeamBirth()
		{
			Region = string.Empty;
			TourneyResult = string.Empty;
			TourneySeason = true;
			Team = new Team();
			Conference = new Conference();
			Games = new List<Game>();
		}

		/// <summary>
		/// MemberwiseClone copies value fields but only the references of Team, Conference and
		/// Games, so the copy shares those objects and adding to its Games list also changes the
		/// original's list.
		/// </summary>
		public TeamBirth ShallowCopy()
        {
			return (TeamBirth)this.MemberwiseClone();
        }
	}
}
