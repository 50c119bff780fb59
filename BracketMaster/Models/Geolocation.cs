/*
 * Maps the "geolocation" table: a named place with latitude and longitude in doubles, and a flag
 * telling whether the place is a game site.
 */
using XF = Xamarin.Forms;
using SQLite;

namespace BracketMaster.Models {
	[Table("geolocation")]
	public class Geolocation {

		[PrimaryKey, Column("id")]
		public int Id { get; set; }
		[Column("name"), MaxLength(64)]
		public string Name { get; set; }
		[Column("latitude")]
		public double Latitude { get; set; }
		[Column("longitude")]
		public double Longitude { get; set; }
		[Column("game_site")]
		public bool GameSite { get; set; }
	}
}
