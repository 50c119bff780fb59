/*
 * Represents one bracket game from the "games" table together with the team, seed and location
 * objects that callers attach after loading. Read-only properties format seeds, scores and icons
 * for display, hiding values that are zero or not yet set. FlipTeams swaps every Seed1 field with
 * its Seed2 counterpart so a caller can reorder the two sides of a game, with ShallowCopy keeping
 * the pre-swap values.
 */
using XF = Xamarin.Forms;
using SQLite;
using System.Linq;

namespace BracketMaster.Models {
	[Table("games")]
	public class Game {

		[PrimaryKey, Column("id")]
		public int Id { get; set; }
		[Column("year")]
		public int Year { get; set; }
		[Column("round")]
		public int Round { get; set; }
		[Column("region"), MaxLength(20)]
		public string Region { get; set; }
		[Column("location_id")]
		public int LocationId { get; set; }
		[Column("seed1_id")]
		public int Seed1Id { get; set; }
		[Column("seed2_id")]
		public int Seed2Id { get; set; }
		[Column("seed1_num")]
		public int Seed1Num { get; set; }
		[Column("seed2_num")]
		public int Seed2Num { get; set; }
		[Column("seed1_score")]
		public int Seed1Score { get; set; }
		[Column("seed2_score")]
		public int Seed2Score { get; set; }
		[Column("round_game")]
		public int RoundGameIdx { get; set; }

		public TeamBirth Seed1 { get; set; }
		public TeamBirth Seed2 { get; set; }
		public Team Team1 { get; set; }
		public Team Team2 { get; set; }
		public Geolocation Geolocation { get; set; }
		public int Seed1TravelDistance { get; set; }
		public int Seed2TravelDistance { get; set; }

		public bool Seed1IsRound7Winner { get; set; }
		public bool Seed2IsRound7Winner { get; set; }
		public string Seed1NameShortOrig { get; set; }
		public string Seed2NameShortOrig { get; set; }
		public bool Seed1Won { get; set; }

		/// <summary>
		/// A seed of 0 or less shows as empty text, so games without seeds display a blank rather
		/// than "0".
		/// </summary>
		public string Seed1NumString {
			get {
				if (Seed1Num <= 0) {
					return string.Empty;
				} else {
					return Seed1Num.ToString();
				}
			}
		}
		public string Seed2NumString {
			get {
				if (Seed2Num <= 0) {
					return string.Empty;
				} else {
					return Seed2Num.ToString();
				}
			}
		}
		/// <summary>
		/// Empty only when both scores are 0 or less, as in an unplayed game; if either side has
		/// scored, both strings are filled, so a 65–0 game shows "0" for the second team.
		/// </summary>
		public string Seed1ScoreString {
			get {
				if (Seed1Score <= 0 && Seed2Score <= 0) {
					return string.Empty;
				} else {
					return Seed1Score.ToString();
				}
			}
		}
		public string Seed2ScoreString {
			get {
				if (Seed1Score <= 0 && Seed2Score <= 0) {
					return string.Empty;
				} else {
					return Seed2Score.ToString();
				}
			}
		}
		/// <summary>
		/// When Seed1IsRound7Winner is set and this is not a round-7 game, the seed image replaces
		/// the team logo: Seed1Num 3 gives "seed3.png", or "Images/seed3.png" on UWP. Otherwise
		/// Team1's icon is used, falling back to null_conf.png when empty; Team1 must not be null
		/// here.
		/// </summary>
		public string Team1Icon {
			get {
				if (Seed1IsRound7Winner && Round != 7) {
					string strCover = $"seed{Seed1Num}.png";
					if (XF.Device.RuntimePlatform == "UWP") {
						return $"Images/{strCover}";
					} else {
						return strCover;
					}
				} else {
					if (XF.Device.RuntimePlatform == "UWP") {
						if (string.IsNullOrEmpty(Team1.IconFile)) {
							return "Conf-icons/null_conf.png";
						} else {
							return $"Team-icons/{Team1.IconFile}";
						}
					} else {
						if (string.IsNullOrEmpty(Team1.IconFile)) {
							return "null_conf.png";
						} else {
							return Team1.IconFile;
						}
					}
				}
			}
		}
		/// <summary>
		/// Same rules as Team1Icon, applied to Seed2Num, Seed2IsRound7Winner and Team2.
		/// </summary>
		public string Team2Icon {
			get {
				if (Seed2IsRound7Winner && Round != 7) {
					string strCover = $"seed{Seed2Num}.png";
					if (XF.Device.RuntimePlatform == "UWP") {
						return $"Images/{strCover}";
					} else {
						return strCover;
					}
				} else {
					if (XF.Device.RuntimePlatform == "UWP") {
						if (string.IsNullOrEmpty(Team2.IconFile)) {
							return "Conf-icons/null_conf.png";
						} else {
							return $"Team-icons/{Team2.IconFile}";
						}
					} else {
						if (string.IsNullOrEmpty(Team2.IconFile)) {
							return "null_conf.png";
						} else {
							return Team2.IconFile;
						}
					}
				}
			}
		}
		public int PointDiff { get; set; }
		public string FormatFlags { get; set; }

		/// <summary>
		/// Creates empty Team and TeamBirth objects so the icon getters and callers can read Team1,
		/// Team2, Seed1 and Seed2 before real data is attached. Seed1Won starts as true.
		/// </summary>
		public Game() {
			Id = 0;
			Team1 = new Team();
			Team2 = new Team();
			Seed1 = new TeamBirth();
			Seed2 = new TeamBirth();
			Region = string.Empty;
			LocationId = 0;
			PointDiff = 0;
			FormatFlags = string.Empty;
			Seed1Won = true;
			Seed1Score = 0;
			Seed2Score = 0;
			Seed1IsRound7Winner = false;
			Seed2IsRound7Winner = false;
			Seed1NameShortOrig = string.Empty;
			Seed2NameShortOrig = string.Empty;
		}

		// Switch Seed1 and Seed2.
		// This function shallow-copies all data related to Seed1, then overwrites all this data with the analogous Seed2 data.
		// Lastly, data from the stored copy of Seed1 is copied onto Seed2 (formerly object representing Seed2).
		public void FlipTeams() {
			// The snapshot is needed because the Seed1 fields are overwritten before the Seed2
			// fields are assigned; the object references are swapped, not copied.
			Game clone = ShallowCopy();
			Seed1Id = Seed2Id;
			Seed1 = Seed2;
			Seed1Num = Seed2Num;
			Seed1Score = Seed2Score;
			// Seed1Won is negated instead of swapped, since the winner is now on the other side.
			Seed1Won = !Seed1Won;
			Seed1IsRound7Winner = Seed2IsRound7Winner;
			Seed1NameShortOrig = Seed2NameShortOrig;
			Team1 = Team2;

			Seed2Id = clone.Seed1Id;
			Seed2 = clone.Seed1;
			Seed2Num = clone.Seed1Num;
			Seed2Score = clone.Seed1Score;
			Seed2IsRound7Winner = clone.Seed1IsRound7Winner;
			Seed2NameShortOrig = clone.Seed1NameShortOrig;
			Team2 = clone.Team1;

			// FormatFlags is rebuilt from the new Seed1Won, replacing whatever value it held
			// before.
			if (Seed1Won) {
				FormatFlags = "11";
			} else {
				FormatFlags = "12";
			}
		}

		public Game ShallowCopy() {
			return (Game)this.MemberwiseClone();
		}
    }
}
