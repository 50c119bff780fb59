/*
 * Maps one row of the "rating_scores" table: a year and one integer score for each of eight rating
 * sources, plus an "alt_score" column read into NotImplementedScore. The IsBest flags are not
 * table columns and stay false until MarkHighestScore runs. The flags do not follow later score
 * changes by themselves, so MarkHighestScore must run again after any score changes.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace BracketMaster.Models {
	[Table("rating_scores")]
	public class RatingScores {

		[PrimaryKey, Column("id")]
		public int Id { get; set; }
		[Column("year")]
		public int Year { get; set; }
		[Column("scrutinous_score")]
		public int ScrutinousScore { get; set; }
		[Column("rpi_net_score")]
		public int RpiNetScore { get; set; }
		[Column("pomeroy_score")]
		public int PomeroyScore { get; set; }
		[Column("sagarin_score")]
		public int SagarinScore { get; set; }
		[Column("torvik_score")]
		public int TorvikScore { get; set; }
		[Column("netrtg_score")]
		public int NetRtgScore { get; set; }
		[Column("srs_score")]
		public int SrsScore { get; set; }
		[Column("topseed_score")]
		public int TopSeedScore { get; set; }
		/// <summary>
		/// Not reset by the constructor and not part of the highest-score comparison.
		/// </summary>
		[Column("alt_score")]
		public int NotImplementedScore { get; set; }

		public bool ScrutinousScoreIsBest { get; set; }
		public bool RpiNetScoreIsBest { get; set; }
		public bool PomeroyScoreIsBest { get; set; }
		public bool SagarinScoreIsBest { get; set; }
		public bool TorvikScoreIsBest { get; set; }
		public bool NetRtgScoreIsBest { get; set; }
		public bool SrsScoreIsBest { get; set; }
		public bool TopSeedScoreIsBest { get; set; }

		/// <summary>
		/// The year starts at 1900 and all eight scores start at 0.
		/// </summary>
		public RatingScores() {
			Year = 1900;
			ScrutinousScore = 0;
			RpiNetScore = 0;
			PomeroyScore = 0;
			SagarinScore = 0;
			TorvikScore = 0;
			NetRtgScore = 0;
			SrsScore = 0;
			TopSeedScore = 0;
			ScrutinousScoreIsBest = false;
			RpiNetScoreIsBest = false;
			PomeroyScoreIsBest = false;
			SagarinScoreIsBest = false;
			TorvikScoreIsBest = false;
			NetRtgScoreIsBest = false;
			SrsScoreIsBest = false;
			TopSeedScoreIsBest = false;
		}

		/// <summary>
		/// Takes the maximum of the eight scores and flags every score equal to it, so ties all get
		/// marked. With scores 5, 7, 7, 0, 0, 0, 0, 0 the maximum is 7, and only the RpiNet and
		/// Pomeroy flags become true. When all eight are 0, every flag becomes true. Each flag is
		/// written on both branches, so stale flags from an earlier call are cleared.
		/// </summary>
		public void MarkHighestScore() {
			List<int> scores = new List<int>(new int[] {	ScrutinousScore,
															RpiNetScore,
															PomeroyScore,
															SagarinScore,
															TorvikScore,
															NetRtgScore,
															SrsScore,
															TopSeedScore });
			int max = scores.Max();

			if (ScrutinousScore == max) {
				ScrutinousScoreIsBest = true;
			} else {
				ScrutinousScoreIsBest = false;
			}
			if (RpiNetScore == max) {
				RpiNetScoreIsBest = true;
			} else {
				RpiNetScoreIsBest = false;
			}
			if (PomeroyScore == max) {
				PomeroyScoreIsBest = true;
			} else {
				PomeroyScoreIsBest = false;
			}
			if (SagarinScore == max) {
				SagarinScoreIsBest = true;
			} else {
				SagarinScoreIsBest = false;
			}
			if (TorvikScore == max) {
				TorvikScoreIsBest = true;
			} else {
				TorvikScoreIsBest = false;
			}
			if (NetRtgScore == max) {
				NetRtgScoreIsBest = true;
			} else {
				NetRtgScoreIsBest = false;
			}
			if (SrsScore == max) {
				SrsScoreIsBest = true;
			} else {
				SrsScoreIsBest = false;
			}
			if (TopSeedScore == max) {
				TopSeedScoreIsBest = true;
			} else {
				TopSeedScoreIsBest = false;
			}
		}
	}
}
