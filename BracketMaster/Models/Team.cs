/*
 * Maps the "teams" table: names, icon file, nickname, location and a conference id that may be
 * null. The geolocation, the birth list and the tournament totals are filled in by callers after
 * loading. Display helpers build a platform-specific icon path and a full name from name and
 * nickname, and ShallowCopy clones the object.
 */
using XF = Xamarin.Forms;
using System.Collections.Generic;
using SQLite;

namespace BracketMaster.Models {
	[Table("teams")]
	public class Team {

		[PrimaryKey, Column("id")]
		public int Id { get; set; }
		[Column("name"), MaxLength(64)]
		public string Name { get; set; }
		[Column("name_short"), MaxLength(64)]
		public string NameShort { get; set; }
		[Column("icon_file"), MaxLength(64)]
		public string IconFile { get; set; }
		[Column("nickname"), MaxLength(64)]
		public string Nickname { get; set; }

		/// <summary>
		/// NameAlt never returns null; a null stored value reads back as an empty string.
		/// </summary>
		private string nameAlt;
		[Column("name_alt"), MaxLength(64)]
		public string NameAlt {
			get {
				if (nameAlt == null) {
					return string.Empty;
				} else {
					return nameAlt;
				}
			}
			set {
				nameAlt = value;
			}
		}
		[Column("location"), MaxLength(64)]
		public string Location { get; set; }
		[Column("location_id")]
		public int LocationId { get; set; }
		public Geolocation Geolocation { get; set; }
		[Column("conference_id")]
		public int? ConferenceId { get; set; }

		public List<TeamBirth> TeamBirths { get; set; }

		public int Championships { get; set; }
		public int TourneyWins { get; set; }
		public int TourneyLosses { get; set; }

		/// <summary>
		/// Adds the "Team-icons/" prefix on UWP and has no fallback, so an empty IconFile gives
		/// "Team-icons/" there and an empty string elsewhere.
		/// </summary>
		public string IconSource {
			get {
				if (XF.Device.RuntimePlatform == "UWP") {
					return $"Team-icons/{IconFile}";
				} else {
					return IconFile;
				}
			}
		}
		/// <summary>
		/// Joins Name and Nickname with a space, so an empty nickname leaves a trailing space.
		/// </summary>
		public string NameFull {
			get {
				return $"{Name} {Nickname}";
			}
		}

		public Team() {
			Name = string.Empty;
			NameShort = string.Empty;
			IconFile = string.Empty;
			Nickname = string.Empty;
			NameAlt = string.Empty;
			Location = string.Empty;
			TeamBirths = new List<TeamBirth>();
		}

		/// <summary>
		/// MemberwiseClone copies the fields only, so the clone shares the same TeamBirths list and
		/// Geolocation object.
		/// </summary>
		public Team ShallowCopy() {
			return (Team)this.MemberwiseClone();
		}
	}
}
