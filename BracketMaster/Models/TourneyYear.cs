/*
 * Pairs a year with a team and a runner-up team, each with its season record. The constructor sets
 * a fixed default year and empty objects.
 */
namespace BracketMaster.Models
{
	public class TourneyYear
	{
		public int Year { get; set; }

		public Team Team { get; set; }

		public TeamBirth TeamBirth { get; set; }

		public Team TeamRunnerUp { get; set; }

		public TeamBirth TeamBirthRunnerUp { get; set; }

		public TourneyYear()
        {
			Year = 2019;
			Team = new Team();
			TeamBirth = new TeamBirth();
			TeamRunnerUp = new Team();
			TeamBirthRunnerUp = new TeamBirth();
        }
	}
}
