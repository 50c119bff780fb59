/*
 * Defines the conference record stored in the "conferences" table and a nested per-year tally,
 * plus a bracket-game row type keyed by year, round and game index. The table columns hold
 * identity, names, icon file and a defunct flag, while the team lists, win/loss totals and yearly
 * records are in-memory fields that callers fill in after loading. IconSource turns the stored
 * icon file into a platform-specific image path.
 */
using System.Collections.Generic;
using SQLite;

namespace BracketMaster.Models {
	[Table("conferences")]
	public class Conference {

		/// <summary>
		/// Per-year tally for one conference; the constructor starts it at zero wins and losses, an
		/// empty Record string, apexRound 1 and apexGameIdx 0.
		/// </summary>
		public class YearlyRecord {
			public int Year { get; set; }
			public int Wins { get; set; }
			public int Losses { get; set; }
			public string Record { get; set; }
			public int apexRound { get; set; }
			public int apexGameIdx { get; set; }
			public YearlyRecord(int year) {
				Year = year;
				Wins = 0;
				Losses = 0;
				Record = string.Empty;
				apexRound = 1;
				apexGameIdx = 0;
			}
		}

		[PrimaryKey, Column("id")]
		public int Id { get; set; }
		[Column("name"), MaxLength(64)]
		public string Name { get; set; }
		[Column("name_short"), MaxLength(64)]
		public string NameShort { get; set; }
		[Column("name_long"), MaxLength(64)]
		public string NameLong { get; set; }
		[Column("icon_file"), MaxLength(64)]
		public string IconFile { get; set; }
		/// <summary>
		/// Stored as an int rather than a bool, and left at 0 by the constructor.
		/// </summary>
		[Column("defunct_flag")]
		public int DefunctFlag { get; set; }

		public List<Team> Teams { get; set; }
		public List<Team> TeamsPrevious { get; set; }

		public int Championships { get; set; }
		public int Wins { get; set; }
		public int Losses { get; set; }

		/// <summary>
		/// On UWP the file name gets the "Conf-icons/" folder prefix; elsewhere the bare name is
		/// used. An empty or null IconFile falls back to null_conf.png, so the getter never returns
		/// an empty path.
		/// </summary>
		public string IconSource {
			get {
				if (Xamarin.Forms.Device.RuntimePlatform == "UWP") {
					if (string.IsNullOrEmpty(IconFile)) {
						return "Conf-icons/null_conf.png";
					} else {
						return $"Conf-icons/{IconFile}";
					}
				} else {
					if (string.IsNullOrEmpty(IconFile)) {
						return "null_conf.png";
					} else {
						return IconFile;
					}
				}
			}
		}

		public List<YearlyRecord> YearlyRecords { get; set; }

		/// <summary>
		/// Starts every string as empty and YearlyRecords as an empty list; Teams and TeamsPrevious
		/// stay null until a caller assigns them.
		/// </summary>
		public Conference() {
			Name = string.Empty;
			NameShort = string.Empty;
			NameLong = string.Empty;
			IconFile = string.Empty;
			Championships = 0;
			Wins = 0;
			Losses = 0;
			DefunctFlag = 0;
			YearlyRecords = new List<YearlyRecord>();
		}
	}

	/// <summary>
	/// Unlike Conference, this type carries no Table attribute; its Column attributes only map
	/// property names to column names.
	/// </summary>
	public class ConferenceGame {

		[Column("year")]
		public int Year { get; set; }
		[Column("round")]
		public int Round { get; set; }
		[Column("round_game")]
		public int RoundGameIdx { get; set; }
		[Column("seed1_id")]
		public int Seed1Id { get; set; }
		[Column("seed2_id")]
		public int Seed2Id { get; set; }
		[Column("seed1_score")]
		public int Seed1Score { get; set; }
		[Column("seed2_score")]
		public int Seed2Score { get; set; }
		/// <summary>
		/// The "id" column is read into BirthId, not into a property named Id.
		/// </summary>
		[Column("id")]
		public int BirthId { get; set; }
	}
}
