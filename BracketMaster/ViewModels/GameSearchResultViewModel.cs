/*
 * Presents the games returned by a game search as a sortable list, together with a one-sentence
 * summary of the criteria that produced them. The constructor copies the search's games into the
 * bound Games collection, sets ResultsAvailable, and builds SearchDescription from the result
 * count and the GameSearch criteria. SortResults rebuilds Games from the untouched source list on
 * each call. It picks the key from the column requested and the direction from CurrentSortOrder,
 * which records the last column and direction applied, so repeated calls with the same column flip
 * the order back and forth.
 */
namespace BracketMaster.ViewModels
{
  using System.Collections.ObjectModel;
  using System.Linq;

  using BracketMaster.Models;

  // -------------------------------------------------------------------------
  /// <summary>
  /// The search results to display back to the searcher
  /// </summary>
  // -------------------------------------------------------------------------
  public class GameSearchResultViewModel : BaseViewModel
  {
    /// <summary>
    /// Keeps the search's own game list; every sort reads from here rather than from Games, so each
    /// re-sort starts again from the full set in its original form.
    /// </summary>
    readonly GameSearchResults GameSearchResults;
    
    /// <summary>
    /// Bound list shown to the user; as an ObservableCollection, each Clear and Add in SortResults
    /// raises a change notification. The constructor leaves it unassigned when the search returned
    /// no games.
    /// </summary>
    public ObservableCollection<Game> Games { get; set; }
    public string SearchDescription { get; set; }
    /// <summary>
    /// Derived from the game list's count, not from ResultCount, which is what
    /// BuildSearchDescription uses for its text.
    /// </summary>
    public bool ResultsAvailable { get; set; }
    /// <summary>
    /// Holds the last column and direction applied, using the paired values of SortOrder;
    /// SortResults compares against it to choose which way to sort next.
    /// </summary>
    public SortOrder CurrentSortOrder { get; set; }

    /// <summary>
    /// The first eleven values name sortable columns and are the ones SortResults has cases for;
    /// the other eleven stand for the opposite direction of the same column so CurrentSortOrder can
    /// remember which way the last sort went.
    /// </summary>
    public enum SortOrder
    {
      Year,
      Team,
      Opponent,
      TeamSeed,
      OppSeed,
      TeamPoints,
      OppPoints,
      Region,
      Round,
      Location,
      PointDiff,
      /// <summary>
      /// Each value from here on pairs with a column above and is only ever stored into
      /// CurrentSortOrder by SortResults, never matched as a case.
      /// </summary>
      YearAsc,
      TeamAsc,
      OpponentAsc,
      TeamSeedAsc,
      OppSeedAsc,
      TeamPointsDesc,
      OppPointsDesc,
      RegionAsc,
      RoundDesc,
      LocationAsc,
      PointDiffDesc,
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Creates the view model from the results of a game search
    /// </summary>
    /// <param name="gameSearchResults">The results to display</param>
    //---------------------------------------------------------------------------
    public GameSearchResultViewModel(GameSearchResults gameSearchResults)
    {
      Title = "Search Results";
      // Starts as Year even though Games keeps the search's own order, so the first
      // SortResults(Year) goes ascending: Year is neither YearAsc nor different from Year, so the
      // else branch runs and records YearAsc.
      this.CurrentSortOrder = SortOrder.Year;
      this.GameSearchResults = gameSearchResults;

      // The null-conditional makes a null game list compare as false, so a null list and an empty
      // list both take the no-results branch.
      if (gameSearchResults.Games?.Count > 0)
      {
        this.ResultsAvailable = true;
        this.Games = new ObservableCollection<Game>(gameSearchResults.Games);
      }
      else
      {
        this.ResultsAvailable = false;
      }

      // Built once here from the full criteria; sorting later does not change it.
      SearchDescription = this.BuildSearchDescription(gameSearchResults);
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Builds a readable description of the search criteria and result count
    /// </summary>
    /// <param name="gameSearchResults">The results of the search</param>
    /// <returns>The description text</returns>
    //---------------------------------------------------------------------------
    private string BuildSearchDescription(GameSearchResults gameSearchResults)
    {
      // The text is assembled as comma-terminated clauses, each appended only when a criterion
      // narrows the search; the trailing comma is stripped at the end and replaced by a period.
      string teamSeedClause = string.Empty;
      string teamConfClause = string.Empty;
      string retStr;

      // The header depends on ResultCount against maxRecords: 250 results with maxRecords 200
      // gives the count plus the advice to apply filters and a newline, while 12 results gives
      // just '12 Results. '.
      if (gameSearchResults.ResultCount <= 0)
      {
        retStr = "No Results, change criteria and try again. \n";
      }
      else if (gameSearchResults.ResultCount > gameSearchResults.maxRecords)
      {
        retStr = $"{gameSearchResults.ResultCount} Results. Apply filter criteria to reduce the result set.\n";
      }
      else
      {
        retStr = $"{gameSearchResults.ResultCount} Results. ";
      }

      retStr += "Single games,";

      // Year bounds equal to the first and last available years count as no year filter; equal
      // early and late years give a single 'from' value, and any other range gives 'from' and
      // 'to'.
      if ((gameSearchResults.GameSearch.YearEarly == gameSearchResults.GameSearch.yearFirst) && (gameSearchResults.GameSearch.YearLate == gameSearchResults.GameSearch.yearLast))
      {
        retStr += " any year,";
      }
      else if (gameSearchResults.GameSearch.YearEarly == gameSearchResults.GameSearch.YearLate)
      {
        retStr += $" from {gameSearchResults.GameSearch.YearEarly},";
      }
      else
      {
        retStr += $" from {gameSearchResults.GameSearch.YearEarly} to {gameSearchResults.GameSearch.YearLate},";
      }

      // Seed clause rules, checked in order: equal bounds name one seed (16 to 16 gives ' as a 16
      // seed'); a lower bound of 0 or 1 with 16 as the upper covers every seed and adds nothing; a
      // lower bound above 1 with 16 gives 'or worse' (5 to 16 gives ' as a 5 seed or worse'); 1
      // with an upper below 16 gives 'or better'. Any other range, such as 3 to 10, leaves the
      // clause empty.
      if (gameSearchResults.GameSearch.TeamSeedBetter == gameSearchResults.GameSearch.TeamSeedWorst)
      {
        teamSeedClause = $" as a {gameSearchResults.GameSearch.TeamSeedBetter} seed";
      }
      else if (((gameSearchResults.GameSearch.TeamSeedBetter == 0) || (gameSearchResults.GameSearch.TeamSeedBetter == 1)) && (gameSearchResults.GameSearch.TeamSeedWorst == 16))
      {
        teamSeedClause = string.Empty;
      }
      else if ((gameSearchResults.GameSearch.TeamSeedBetter > 1) && (gameSearchResults.GameSearch.TeamSeedWorst == 16))
      {
        teamSeedClause = $" as a {gameSearchResults.GameSearch.TeamSeedBetter} seed or worse";
      }
      else if ((gameSearchResults.GameSearch.TeamSeedBetter == 1) && (gameSearchResults.GameSearch.TeamSeedWorst < 16))
      {
        teamSeedClause = $" as a {gameSearchResults.GameSearch.TeamSeedWorst} seed or better";
      }

      // The conference clause is added only when ConfName differs from the anyQuery marker.
      if (gameSearchResults.GameSearch.ConfName != gameSearchResults.GameSearch.anyQuery)
      {
        teamConfClause = $" from the {gameSearchResults.GameSearch.ConfName}";
      }
      // With no specific team, the 'any team' phrase appears only if a seed or conference clause
      // gives it something to qualify; otherwise the team part is left out entirely.
      if (gameSearchResults.GameSearch.TeamName == gameSearchResults.GameSearch.anyQuery) 
      {
        if ((teamSeedClause != string.Empty) || (teamConfClause != string.Empty))
        {
          retStr += $" any team{teamSeedClause}{teamConfClause},";
        }
      }
      else
      {
        retStr += $" team is {gameSearchResults.GameSearch.TeamName}{teamSeedClause}{teamConfClause},";
      }

      // Both clauses are reused for the opponent, and the branches below do not assign them in
      // every case (a seed range like 3 to 10, or an opponent conference of anyQuery). Clearing
      // them here keeps the team's text from showing up on the opponent.
      teamSeedClause = teamConfClause = string.Empty;

      // Same seed rules as for the team, applied to the opponent's bounds.
      if (gameSearchResults.GameSearch.OppSeedBetter == gameSearchResults.GameSearch.OppSeedWorst)
      {
        teamSeedClause = $" as a {gameSearchResults.GameSearch.OppSeedBetter} seed";
      }
      else if (((gameSearchResults.GameSearch.OppSeedBetter == 0) || (gameSearchResults.GameSearch.OppSeedBetter == 1)) && (gameSearchResults.GameSearch.OppSeedWorst == 16))
      {
        teamSeedClause = string.Empty;
      }
      else if ((gameSearchResults.GameSearch.OppSeedBetter > 1) && (gameSearchResults.GameSearch.OppSeedWorst == 16))
      {
        teamSeedClause = $" as a {gameSearchResults.GameSearch.OppSeedBetter} seed or worse";
      }
      else if ((gameSearchResults.GameSearch.OppSeedBetter == 1) && (gameSearchResults.GameSearch.OppSeedWorst < 16))
      {
        teamSeedClause = $" as a {gameSearchResults.GameSearch.OppSeedWorst} seed or better";
      }

      if (gameSearchResults.GameSearch.OppConfName != gameSearchResults.GameSearch.anyQuery)
      {
        teamConfClause = $" from the {gameSearchResults.GameSearch.OppConfName}";
      }

      if (gameSearchResults.GameSearch.OpponentName == gameSearchResults.GameSearch.anyQuery)
      {
        if ((teamSeedClause != string.Empty) || (teamConfClause != string.Empty))
        {
          retStr += $" opposed by any team{teamSeedClause}{teamConfClause},";
        }
      }
      else
      {
        retStr += $" opposed by {gameSearchResults.GameSearch.OpponentName}{teamSeedClause}{teamConfClause},";
      }

      // A round range of 7 to 1 is treated as covering every round and adds no text; any other
      // pair is described by name.
      if ((gameSearchResults.GameSearch.RoundEarly != 7) || (gameSearchResults.GameSearch.RoundLate != 1))
      {
        // Round names come from the last year of the search's range; round number r reads
        // roundNames[r - 1], so round 3 uses the third name.
        string[] roundNames = BracketInfo.GetRoundNames(gameSearchResults.GameSearch.yearLast);
        if (gameSearchResults.GameSearch.RoundEarly == gameSearchResults.GameSearch.RoundLate)
        {
          retStr += $" in the {roundNames[gameSearchResults.GameSearch.RoundEarly - 1]} round,";
        }
        else
        {
          retStr += $" in rounds {roundNames[gameSearchResults.GameSearch.RoundEarly - 1]} to {roundNames[gameSearchResults.GameSearch.RoundLate - 1]},";
        }
      }

      // GameResult is inserted verbatim whenever it is non-empty.
      if (!string.IsNullOrEmpty(gameSearchResults.GameSearch.GameResult))
      {
        retStr += $" {gameSearchResults.GameSearch.GameResult},";
      }

      if (gameSearchResults.GameSearch.Location != gameSearchResults.GameSearch.anyQuery)
      {
        retStr += $" game played in {gameSearchResults.GameSearch.Location},";
      }

      // TrimEnd removes the whole trailing run of commas and spaces, so the last clause's comma is
      // dropped before the period; with no narrowing criteria the text ends as '12 Results. Single
      // games, any year.'
      char[] charsToTrim = { ',', ' ' };
      retStr = retStr.TrimEnd(charsToTrim);
      retStr += ".";
      return retStr;
    }

    //---------------------------------------------------------------------------
    /// <summary>
    /// Re-sorts the displayed games, toggling direction when the same column is chosen again
    /// </summary>
    /// <param name="sortOrder">The column to sort by</param>
    //---------------------------------------------------------------------------
    public void SortResults(SortOrder sortOrder)
    {
      // IsBusy brackets a synchronous rebuild: Games is emptied here and refilled from the source
      // list in the chosen order.
      this.IsBusy = true;
      this.Games.Clear();

      // Only the eleven column values have a case; a value with no case leaves Games empty after
      // the Clear. Within each case, the current value decides the direction and the case records
      // the other one, so calling twice with the same column reverses the order.
      switch (sortOrder)
      {
        //-----------------------------------------------------------------------
        case SortOrder.Year :
          //---------------------------------------------------------------------
          if ((CurrentSortOrder == SortOrder.YearAsc) || (CurrentSortOrder != SortOrder.Year))
          {
            // year desc, round ascending
            foreach (Game game in GameSearchResults.Games.OrderByDescending(x => x.Year).ThenBy(x => x.Round))
            {
              this.Games.Add(game);
            }

            this.CurrentSortOrder = SortOrder.Year;
          }
          else
          {
            // Reached only when CurrentSortOrder is Year, meaning its initial value or a previous
            // descending year sort; every other value, including YearAsc and any other column,
            // takes the descending branch above.
            foreach (Game game in GameSearchResults.Games.OrderBy(x => x.Year).ThenBy(x => x.Round))
            {
              this.Games.Add(game);
            }

            this.CurrentSortOrder = SortOrder.YearAsc;
          }

          break;

        //-----------------------------------------------------------------------
        case SortOrder.TeamSeed :
          //---------------------------------------------------------------------
          if (CurrentSortOrder == SortOrder.TeamSeedAsc)
          {
            // seed desc, year desc, round asc
            foreach (Game game in GameSearchResults.Games.OrderByDescending(x => x.Seed1Num).ThenByDescending(x => x.Year).ThenBy(x => x.Round))
            {
              this.Games.Add(game);
            }

            // Recording TeamSeed means the next TeamSeed request falls to the ascending branch; a
            // first request coming from any other order also gets ascending seeds, lowest seed
            // number first.
            this.CurrentSortOrder = SortOrder.TeamSeed;
          }
          else
          {
            // seed asc, year desc, round asc
            foreach (Game game in GameSearchResults.Games.OrderBy(x => x.Seed1Num).ThenByDescending(x => x.Year).ThenBy(x => x.Round))
            {
              this.Games.Add(game);
            }

            this.CurrentSortOrder = SortOrder.TeamSeedAsc;
          }

          break;

        //-----------------------------------------------------------------------
        case SortOrder.Team :
          //---------------------------------------------------------------------
          if (this.CurrentSortOrder == SortOrder.TeamAsc)
          {
            // team desc, year desc, round asc
            foreach (Game game in GameSearchResults.Games.OrderByDescending(x=>x.Seed1.Team.NameShort).ThenByDescending(x => x.Year).ThenBy(x => x.Round))
            {
              this.Games.Add(game);
            }
            // Team order compares Seed1.Team.NameShort, so the first request sorts short names
            // ascending and the next one reverses them, with year and round as tie-breaks.
            this.CurrentSortOrder = SortOrder.Team;
          }
          else
          {
            // team asc, year desc, round asc
            foreach (Game game in GameSearchResults.Games.OrderBy(x=>x.Seed1.Team.NameShort).ThenByDescending(x => x.Year).ThenBy(x => x.Round))
            {
              this.Games.Add(game);
            }
            this.CurrentSortOrder = SortOrder.TeamAsc;
          }

          break;

        //-----------------------------------------------------------------------
        case SortOrder.TeamPoints :
          //---------------------------------------------------------------------
          if (this.CurrentSortOrder == SortOrder.TeamPointsDesc)
          {
            //team score asc, year desc, round asc
            foreach (Game game in GameSearchResults.Games.OrderBy(x=>x.Seed1Score).ThenByDescending(x => x.Year).ThenBy(x => x.Round))
            {
              this.Games.Add(game);
            }
            // Points columns start the other way round: the first request takes the else branch,
            // puts the highest score first and records TeamPointsDesc, and only the following
            // request lands here with the lowest score first.
            this.CurrentSortOrder = SortOrder.TeamPoints;
          }
          else
          {
            // team score desc, year desc, round asc
            foreach (Game game in GameSearchResults.Games.OrderByDescending(x=>x.Seed1Score).ThenByDescending(x => x.Year).ThenBy(x => x.Round))
            {
              this.Games.Add(game);
            }
            this.CurrentSortOrder = SortOrder.TeamPointsDesc;
          }

          break;

        //-----------------------------------------------------------------------
        case SortOrder.OppSeed :
          //---------------------------------------------------------------------
          if (CurrentSortOrder == SortOrder.OppSeedAsc)
          {
            // Opponent columns mirror the team ones, keyed on Seed2Num, Seed2.Team.NameShort and
            // Seed2Score instead of the Seed1 values.
            foreach (Game game in GameSearchResults.Games.OrderByDescending(x => x.Seed2Num).ThenByDescending(x => x.Year).ThenBy(x => x.Round))
            {
              this.Games.Add(game);
            }
            this.CurrentSortOrder = SortOrder.OppSeed;
          }
          else
          {
            foreach (Game game in GameSearchResults.Games.OrderBy(x => x.Seed2Num).ThenByDescending(x => x.Year).ThenBy(x => x.Round))
            {
              this.Games.Add(game);
            }
            this.CurrentSortOrder = SortOrder.OppSeedAsc;
          }

          break;

        //-----------------------------------------------------------------------
        case SortOrder.Opponent :
          #region aSortOppAsc
          if (CurrentSortOrder == SortOrder.OpponentAsc)
          {
            foreach (Game game in GameSearchResults.Games.OrderByDescending(x=>x.Seed2.Team.NameShort).ThenByDescending(x => x.Year).ThenBy(x => x.Round))
            {
              this.Games.Add(game);
            }
            this.CurrentSortOrder = SortOrder.Opponent;
          }
          else
          {
            foreach (Game game in GameSearchResults.Games.OrderBy(x=>x.Seed2.Team.NameShort).ThenByDescending(x => x.Year).ThenBy(x => x.Round))
            {
              this.Games.Add(game);
            }
            this.CurrentSortOrder = SortOrder.OpponentAsc;
          }
          #endregion
          break;
        //-----------------------------------------------------------------------
        case SortOrder.OppPoints :
          //---------------------------------------------------------------------
          if (this.CurrentSortOrder == SortOrder.OppPointsDesc)
          {
            foreach (Game game in GameSearchResults.Games.OrderBy(x => x.Seed2Score).ThenByDescending(x => x.Year).ThenBy(x => x.Round))
            {
              this.Games.Add(game);
            }
            this.CurrentSortOrder = SortOrder.OppPoints;
          }
          else
          {
            foreach (Game game in GameSearchResults.Games.OrderByDescending(x => x.Seed2Score).ThenByDescending(x => x.Year).ThenBy(x => x.Round))
            {
              this.Games.Add(game);
            }
            this.CurrentSortOrder = SortOrder.OppPointsDesc;
          }
          break;
        //-----------------------------------------------------------------------
        case SortOrder.Region:
          //---------------------------------------------------------------------
          if (this.CurrentSortOrder == SortOrder.RegionAsc)
          {
            // Region follows the seed pattern: the first request sorts ascending by Region and
            // records RegionAsc, and the next reverses it.
            foreach (Game game in GameSearchResults.Games.OrderByDescending(x=>x.Region).ThenByDescending(x => x.Year).ThenBy(x => x.Round))
            {
              this.Games.Add(game);
            }
            this.CurrentSortOrder = SortOrder.Region;
          }
          else
          {
            foreach (Game game in GameSearchResults.Games.OrderBy(x=>x.Region).ThenByDescending(x => x.Year).ThenBy(x => x.Round))
            {
              this.Games.Add(game);
            }
            this.CurrentSortOrder = SortOrder.RegionAsc;
          }
          break;
        //-----------------------------------------------------------------------
        case SortOrder.Round :
        //---------------------------------------------------------------------
          if (this.CurrentSortOrder == SortOrder.RoundDesc)
          {
            // Round sorts break ties by year descending only; the first request orders rounds
            // ascending and records RoundDesc, so a second request reaches this branch and gives
            // descending rounds.
            foreach (Game game in GameSearchResults.Games.OrderByDescending(x => x.Round).ThenByDescending(x => x.Year))
            {
              this.Games.Add(game);
            }
            this.CurrentSortOrder = SortOrder.Round;
          }
          else
          {
            foreach (Game game in GameSearchResults.Games.OrderBy(x => x.Round).ThenByDescending(x => x.Year))
            {
              this.Games.Add(game);
            }
            this.CurrentSortOrder = SortOrder.RoundDesc;
          }
          break;
        //-----------------------------------------------------------------------
        case SortOrder.Location:
          //---------------------------------------------------------------------
          if (this.CurrentSortOrder == SortOrder.LocationAsc)
          {
            // Location order compares each game's Geolocation.Name, ascending on the first
            // request.
            foreach (Game game in GameSearchResults.Games.OrderByDescending(x => x.Geolocation.Name).ThenByDescending(x => x.Year).ThenBy(x => x.Round))
            {
              this.Games.Add(game);
            }
            this.CurrentSortOrder = SortOrder.Location;
          }
          else
          {
            foreach (Game game in GameSearchResults.Games.OrderBy(x => x.Geolocation.Name).ThenByDescending(x => x.Year).ThenBy(x => x.Round))
            {
              this.Games.Add(game);
            }
            this.CurrentSortOrder = SortOrder.LocationAsc;
          }

          break;
        //-----------------------------------------------------------------------
        case SortOrder.PointDiff :
          //---------------------------------------------------------------------
          if (this.CurrentSortOrder == SortOrder.PointDiffDesc)
          {
            // The margin is Seed1Score minus Seed2Score, so in the descending first request a 70
            // to 65 game (5) comes before a 60 to 72 game (-12); this branch, reached on the next
            // request, puts the largest losing margins first.
            foreach (Game game in GameSearchResults.Games.OrderBy(x=>x.Seed1Score - x.Seed2Score).ThenByDescending(x => x.Year).ThenBy(x => x.Round))
            {
              this.Games.Add(game);
            }
            this.CurrentSortOrder = SortOrder.PointDiff;
          }
          else
          {
            foreach (Game game in GameSearchResults.Games.OrderByDescending(x => x.Seed1Score - x.Seed2Score).ThenByDescending(x => x.Year).ThenBy(x => x.Round))
            {
              this.Games.Add(game);
            }
            this.CurrentSortOrder = SortOrder.PointDiffDesc;
          }

          break;
      }
      // Cleared only after the last Add, so IsBusy stays set for the whole refill.
      this.IsBusy = false;
    }
  }
}
