/*
 * Flat result row for a ranked listing: rank, score, title and appearance counts, average seed,
 * and display names and location for one entity. The constructor sets every string to empty and
 * every number to zero, so none of its properties starts out null.
 */
namespace BracketMaster.Models {
	public class EntityEvaluation {
		public int Rank { get; set; }
		public string IconFile { get; set; }
		public string IconSource { get; set; }
		public string Name { get; set; }
		public int Score { get; set; }
		public int Championships { get; set; }
		public int FinalFours { get; set; }
		public int Berths { get; set; }
		public double AvgSeed { get; set; }
		public int Id { get; set; }
		public string Nickname { get; set; }
		public string NameShort { get; set; }
		public string NameAlt { get; set; }
		public string Location { get; set; }

		public EntityEvaluation() {
			Rank = 0;
			IconFile = string.Empty;
			IconSource = string.Empty;
			Name = string.Empty;
			Score = 0;
			Championships = 0;
			FinalFours = 0;
			Berths = 0;
			AvgSeed = 0.0;
			Id = 0;
			Nickname = string.Empty;
			NameShort = string.Empty;
			NameAlt = string.Empty;
			Location = string.Empty;
		}
	}
}
