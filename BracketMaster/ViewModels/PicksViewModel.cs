/*
 * Runs a bracket screen in two modes: picks scored against real results, or simulation. Games
 * holds real results and Picks holds the user's bracket. Both keep one list per round at index
 * round - 1, where round 1 is the final and the highest round holds the opening games. Each slot
 * reaches the view through an R{round}G{n} property set by reflection. Initialize sets the year's
 * round counts, LoadGames with CreateNewBracket or LoadPickFilePicks fills both lists, and
 * GamePickChanged carries each winner toward the final. AutoPick, SimAll and SimRound work from
 * the highest round down, so every matchup exists before it is decided.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using BracketMaster.Models;
using BracketMaster.Services;
using Fractions;
using Meta.Numerics.Statistics.Distributions;
using Xamarin.Forms;

namespace BracketMaster.ViewModels
{
	public class PicksViewModel : BaseViewModel
	{
		/// <summary>
		/// Bound command that loads the saved bracket list, then either selects the first file or
		/// starts a blank bracket when there are none.
		/// </summary>
		public Command LoadPickFilesCommand { get; set; }

		/// <summary>
		/// Picks mode compares a bracket with real results and highlights each slot accordingly.
		/// Sim mode leaves opening games undecided for simulation and only colors the side that
		/// leads.
		/// </summary>
		public enum PicksViewModelType
		{
			Picks,
			Sim
		}

		/// <summary>
		/// Fixed at construction. It chooses the title suffix, how CreateNewBracket seeds opening
		/// games, whether SavePicks generates scores, and which branch of SetGameHilightColor
		/// applies.
		/// </summary>
		private readonly PicksViewModelType ViewModelType;

		public TourneyYear TourneyYear
		{
			get => tourneyYear;
			set => SetProperty(ref tourneyYear, value);
		}
		private TourneyYear tourneyYear = new TourneyYear();

		public string Champion
		{
			get => champion;
			set => SetProperty(ref champion, value);
		}
		private string champion = string.Empty;

		/// <summary>
		/// SavePicks updates the selected file in place only when this matches that file's name;
		/// any other name creates a new file. DeletePickFile also finds its file by this name.
		/// </summary>
		public string NewPickFileName
		{
			get => newPickFileName;
			set => SetProperty(ref newPickFileName, value);
		}
		private string newPickFileName = string.Empty;

		public string BracketSaveHeading
		{
			get => bracketSaveHeading;
			set => SetProperty(ref bracketSaveHeading, value);
		}
		private string bracketSaveHeading = string.Empty;

		/// <summary>
		/// PickFileNames mirrors PickFiles one to one, so one index names the same file in both;
		/// every reload clears and refills the two together.
		/// </summary>
		public ObservableCollection<string> PickFileNames { get; set; }

		private List<PickFile> PickFiles = new List<PickFile>();

		/// <summary>
		/// Index into PickFiles, or -1 when no saved bracket is selected.
		/// </summary>
		public int SelectedPickFileName
		{
			get => selectedPickFileName;
			set
			{
				SetProperty(ref selectedPickFileName, value);
			}
		}
		private int selectedPickFileName;

		public ObservableCollection<int> Years { get; set; }

		/// <summary>
		/// An index into Years, not the year itself; LoadPickFilePicks compares
		/// Years[SelectedYearIdx] with a file's year to decide whether to reinitialize.
		/// </summary>
		public int SelectedYearIdx
		{
			get => selectedYearIdx;
			set
			{
				SetProperty(ref selectedYearIdx, value);
			}
		}
		private int selectedYearIdx = -1;

		/// <summary>
		/// Display strings for the scoring systems. The chosen index also selects the factor list
		/// in ScoringSystemFactors, and saved files store the string itself, which
		/// LoadPickFilePicks maps back with IndexOf.
		/// </summary>
		readonly List<string> scoringSystems = new List<string>() { "1-2-4-8-16-32", "1-2-3-4-5-6", "1-1-1-1-1-1", "2-3-5-8-13-21" };
		public List<string> ScoringSystems => scoringSystems;

		public int SelectedScoringSystem
		{
			get => selectedScoringSystem;
			set
			{
				SetProperty(ref selectedScoringSystem, value);
			}
		}
		private int selectedScoringSystem = -1;

		/// <summary>
		/// Points per correct pick, ordered from the first scoring round to the final.
		/// CalculateScore reads entry MaxScoringRound - 1 - roundIndex, so with six scoring rounds
		/// a first-round hit reads entry 0 and the final reads entry 5.
		/// </summary>
		readonly List<int> scoringSystemFactors0 = new List<int>() { 1, 2, 4, 8, 16, 32 };
		readonly List<int> scoringSystemFactors1 = new List<int>() { 1, 2, 3, 4, 5, 6 };
		readonly List<int> scoringSystemFactors2 = new List<int>() { 1, 1, 1, 1, 1, 1 };
		readonly List<int> scoringSystemFactors3 = new List<int>() { 2, 3, 5, 8, 13, 21 };
		/// <summary>
		/// Filled by the constructor in the same order as scoringSystems, so both lists share an
		/// index.
		/// </summary>
		readonly List<List<int>> ScoringSystemFactors = new List<List<int>>();

		/// <summary>
		/// Rebuilt by Initialize for the chosen year; SelectedDisplayMethod indexes both this list
		/// and the matching ratingMethodNames list.
		/// </summary>
		public ObservableCollection<string> RatingMethods { get; set; }

		/// <summary>
		/// Each display list has a parallel list of property names read by reflection from the seed
		/// objects. The year bands in Initialize, AutoPick and GetSelectedDisplayPropertyName pick
		/// which pair applies, so the lists in a pair must keep the same length and order.
		/// </summary>
		readonly List<string> ratingMethods0 = new List<string>() { "Name/Seed", "Scrutinous Odds", "NET", "KenPom", "Sagarin", "Torvik", "NetRtg", "SRS" };
		readonly List<string> ratingMethodNames0 = new List<string>() { "SeedNum", "Scrutinous", "RpiNet", "Pomeroy", "Sagarin", "Torvik", "NetRtg", "Srs" };

		readonly List<string> ratingMethods2018 = new List<string>() { "Name/Seed", "Scrutinous Odds", "RPI", "KenPom", "Sagarin", "Torvik", "NetRtg", "SRS" };
		readonly List<string> ratingMethodNames2018 = new List<string>() { "SeedNum", "Scrutinous", "RpiNet", "Pomeroy", "Sagarin", "Torvik", "NetRtg", "Srs" };

		readonly List<string> ratingMethods2010 = new List<string>() { "Name/Seed", "Scrutinous Odds", "RPI", "KenPom", "Sagarin", "Torvik", "SRS" };
		readonly List<string> ratingMethodNames2010 = new List<string>() { "SeedNum", "Scrutinous", "RpiNet", "Pomeroy", "Sagarin", "Torvik", "Srs" };

		readonly List<string> ratingMethods2007 = new List<string>() { "Name/Seed", "Scrutinous Odds", "RPI", "KenPom", "Sagarin", "SRS" };
		readonly List<string> ratingMethodNames2007 = new List<string>() { "SeedNum", "Scrutinous", "RpiNet", "Pomeroy", "Sagarin", "Srs" };

		readonly List<string> ratingMethods2001 = new List<string>() { "Name/Seed", "Scrutinous Odds", "RPI", "Sagarin", "SRS" };
		readonly List<string> ratingMethodNames2001 = new List<string>() { "SeedNum", "Scrutinous", "RpiNet", "Sagarin", "Srs" };

		readonly List<string> ratingMethods1999 = new List<string>() { "Name/Seed", "Scrutinous Odds", "RPI", "SRS" };
		readonly List<string> ratingMethodNames1999 = new List<string>() { "SeedNum", "Scrutinous", "RpiNet", "Srs" };

		/// <summary>
		/// The earliest band offers only the seed and odds methods. CreateDisplayName matches
		/// entries 0 and 1 of the 2018 names list, so every list must keep SeedNum and Scrutinous
		/// in the first two places.
		/// </summary>
		readonly List<string> ratingMethods1997 = new List<string>() { "Name/Seed", "Scrutinous Odds" };
		readonly List<string> ratingMethodNames1997 = new List<string>() { "SeedNum", "Scrutinous" };

		/// <summary>
		/// Index into RatingMethods. It drives both the labels built by CreateDisplayName and the
		/// rank used by AutoPick; a negative value falls back to seed labels in
		/// GetSelectedDisplayPropertyName.
		/// </summary>
		public int SelectedDisplayMethod
		{
			get => selectedDisplayMethod;
			set
			{
				SetProperty(ref selectedDisplayMethod, value);
			}
		}
		private int selectedDisplayMethod = -1;

		public int Score
		{
			get => score;
			set => SetProperty(ref score, value);
		}
		private int score = 0;

		/// <summary>
		/// Initialize clears this flag. LoadGames sets it once real results reach past the first
		/// scoring round, and CalculateScore does nothing while it is false.
		/// </summary>
		public bool ShowScore
		{
			get => showScore;
			set => SetProperty(ref showScore, value);
		}
		private bool showScore = true;

		/// <summary>
		/// Both lists have one entry per round at index round - 1: index 0 is the final with one
		/// game, and index r holds 2^r slots. A partial opening round is the last list, indexed one
		/// to one with the next round's games rather than halved.
		/// </summary>
		List<List<Game>> Games = new List<List<Game>>();
		List<List<Pick>> Picks = new List<List<Pick>>();
		/// <summary>
		/// These defaults hold until Initialize asks BracketInfo for the year. MaxRoundNum counts
		/// all rounds, MaxScoringRound is the first round that earns points, and
		/// OpeningRoundPartial marks opening games whose winners fill seed 2 of the next-round game
		/// with the same index.
		/// </summary>
		int MaxRoundNum = 7;
		int MaxScoringRound = 6;
		bool OpeningRoundPartial = true;

		/// <summary>
		/// Set by reflection as Region1 to Region4, in the order regions first appear among the
		/// first scoring round's games.
		/// </summary>
		public string Region1
		{
			get => region1;
			set => SetProperty(ref region1, value);
		}
		private string region1 = string.Empty;
		public string Region2
		{
			get => region2;
			set => SetProperty(ref region2, value);
		}
		private string region2 = string.Empty;
		public string Region3
		{
			get => region3;
			set => SetProperty(ref region3, value);
		}
		private string region3 = string.Empty;
		public string Region4
		{
			get => region4;
			set => SetProperty(ref region4, value);
		}
		private string region4 = string.Empty;

		//Seedings
		public Game R7G1
		{
			get => r7G1;
			set => SetProperty(ref r7G1, value);
		}
		/// <summary>
		/// Each R{round}G{n} property is one bound bracket slot, reached by building its name and
		/// calling GetProperty. Round 7 stops at 32 games, so loops over these slots break once a
		/// round-7 game number passes 32. Setting a slot to a new Game and then back is how the
		/// code forces a redraw.
		/// </summary>
		Game r7G1 = new Game();
		public Game R7G2
		{
			get => r7G2;
			set => SetProperty(ref r7G2, value);
		}
		Game r7G2 = new Game();
		public Game R7G3
		{
			get => r7G3;
			set => SetProperty(ref r7G3, value);
		}
		Game r7G3 = new Game();
		public Game R7G4
		{
			get => r7G4;
			set => SetProperty(ref r7G4, value);
		}
		Game r7G4 = new Game();
		public Game R7G5
		{
			get => r7G5;
			set => SetProperty(ref r7G5, value);
		}
		Game r7G5 = new Game();
		public Game R7G6
		{
			get => r7G6;
			set => SetProperty(ref r7G6, value);
		}
		Game r7G6 = new Game();
		public Game R7G7
		{
			get => r7G7;
			set => SetProperty(ref r7G7, value);
		}
		Game r7G7 = new Game();
		public Game R7G8
		{
			get => r7G8;
			set => SetProperty(ref r7G8, value);
		}
		Game r7G8 = new Game();
		public Game R7G9
		{
			get => r7G9;
			set => SetProperty(ref r7G9, value);
		}
		Game r7G9 = new Game();
		public Game R7G10
		{
			get => r7G10;
			set => SetProperty(ref r7G10, value);
		}
		Game r7G10 = new Game();
		public Game R7G11
		{
			get => r7G11;
			set => SetProperty(ref r7G11, value);
		}
		Game r7G11 = new Game();
		public Game R7G12
		{
			get => r7G12;
			set => SetProperty(ref r7G12, value);
		}
		Game r7G12 = new Game();
		public Game R7G13
		{
			get => r7G13;
			set => SetProperty(ref r7G13, value);
		}
		Game r7G13 = new Game();
		public Game R7G14
		{
			get => r7G14;
			set => SetProperty(ref r7G14, value);
		}
		Game r7G14 = new Game();
		public Game R7G15
		{
			get => r7G15;
			set => SetProperty(ref r7G15, value);
		}
		Game r7G15 = new Game();
		public Game R7G16
		{
			get => r7G16;
			set => SetProperty(ref r7G16, value);
		}
		Game r7G16 = new Game();
		public Game R7G17
		{
			get => r7G17;
			set => SetProperty(ref r7G17, value);
		}
		Game r7G17 = new Game();
		public Game R7G18
		{
			get => r7G18;
			set => SetProperty(ref r7G18, value);
		}
		Game r7G18 = new Game();
		public Game R7G19
		{
			get => r7G19;
			set => SetProperty(ref r7G19, value);
		}
		Game r7G19 = new Game();
		public Game R7G20
		{
			get => r7G20;
			set => SetProperty(ref r7G20, value);
		}
		Game r7G20 = new Game();
		public Game R7G21
		{
			get => r7G21;
			set => SetProperty(ref r7G21, value);
		}
		Game r7G21 = new Game();
		public Game R7G22
		{
			get => r7G22;
			set => SetProperty(ref r7G22, value);
		}
		Game r7G22 = new Game();
		public Game R7G23
		{
			get => r7G23;
			set => SetProperty(ref r7G23, value);
		}
		Game r7G23 = new Game();
		public Game R7G24
		{
			get => r7G24;
			set => SetProperty(ref r7G24, value);
		}
		Game r7G24 = new Game();
		public Game R7G25
		{
			get => r7G25;
			set => SetProperty(ref r7G25, value);
		}
		Game r7G25 = new Game();
		public Game R7G26
		{
			get => r7G26;
			set => SetProperty(ref r7G26, value);
		}
		Game r7G26 = new Game();
		public Game R7G27
		{
			get => r7G27;
			set => SetProperty(ref r7G27, value);
		}
		Game r7G27 = new Game();
		public Game R7G28
		{
			get => r7G28;
			set => SetProperty(ref r7G28, value);
		}
		Game r7G28 = new Game();
		public Game R7G29
		{
			get => r7G29;
			set => SetProperty(ref r7G29, value);
		}
		Game r7G29 = new Game();
		public Game R7G30
		{
			get => r7G30;
			set => SetProperty(ref r7G30, value);
		}
		Game r7G30 = new Game();
		public Game R7G31
		{
			get => r7G31;
			set => SetProperty(ref r7G31, value);
		}
		Game r7G31 = new Game();
		public Game R7G32
		{
			get => r7G32;
			set => SetProperty(ref r7G32, value);
		}
		Game r7G32 = new Game();

		//Round of Sixty-Four
		public Game R6G1
		{
			get => r6G1;
			set => SetProperty(ref r6G1, value);
		}
		Game r6G1 = new Game();
		public Game R6G2
		{
			get => r6G2;
			set => SetProperty(ref r6G2, value);
		}
		Game r6G2 = new Game();
		public Game R6G3
		{
			get => r6G3;
			set => SetProperty(ref r6G3, value);
		}
		Game r6G3 = new Game();
		public Game R6G4
		{
			get => r6G4;
			set => SetProperty(ref r6G4, value);
		}
		Game r6G4 = new Game();
		public Game R6G5
		{
			get => r6G5;
			set => SetProperty(ref r6G5, value);
		}
		Game r6G5 = new Game();
		public Game R6G6
		{
			get => r6G6;
			set => SetProperty(ref r6G6, value);
		}
		Game r6G6 = new Game();
		public Game R6G7
		{
			get => r6G7;
			set => SetProperty(ref r6G7, value);
		}
		Game r6G7 = new Game();
		public Game R6G8
		{
			get => r6G8;
			set => SetProperty(ref r6G8, value);
		}
		Game r6G8 = new Game();
		public Game R6G9
		{
			get => r6G9;
			set => SetProperty(ref r6G9, value);
		}
		Game r6G9 = new Game();
		public Game R6G10
		{
			get => r6G10;
			set => SetProperty(ref r6G10, value);
		}
		Game r6G10 = new Game();
		public Game R6G11
		{
			get => r6G11;
			set => SetProperty(ref r6G11, value);
		}
		Game r6G11 = new Game();
		public Game R6G12
		{
			get => r6G12;
			set => SetProperty(ref r6G12, value);
		}
		Game r6G12 = new Game();
		public Game R6G13
		{
			get => r6G13;
			set => SetProperty(ref r6G13, value);
		}
		Game r6G13 = new Game();
		public Game R6G14
		{
			get => r6G14;
			set => SetProperty(ref r6G14, value);
		}
		Game r6G14 = new Game();
		public Game R6G15
		{
			get => r6G15;
			set => SetProperty(ref r6G15, value);
		}
		Game r6G15 = new Game();
		public Game R6G16
		{
			get => r6G16;
			set => SetProperty(ref r6G16, value);
		}
		Game r6G16 = new Game();
		public Game R6G17
		{
			get => r6G17;
			set => SetProperty(ref r6G17, value);
		}
		Game r6G17 = new Game();
		public Game R6G18
		{
			get => r6G18;
			set => SetProperty(ref r6G18, value);
		}
		Game r6G18 = new Game();
		public Game R6G19
		{
			get => r6G19;
			set => SetProperty(ref r6G19, value);
		}
		Game r6G19 = new Game();
		public Game R6G20
		{
			get => r6G20;
			set => SetProperty(ref r6G20, value);
		}
		Game r6G20 = new Game();
		public Game R6G21
		{
			get => r6G21;
			set => SetProperty(ref r6G21, value);
		}
		Game r6G21 = new Game();
		public Game R6G22
		{
			get => r6G22;
			set => SetProperty(ref r6G22, value);
		}
		Game r6G22 = new Game();
		public Game R6G23
		{
			get => r6G23;
			set => SetProperty(ref r6G23, value);
		}
		Game r6G23 = new Game();
		public Game R6G24
		{
			get => r6G24;
			set => SetProperty(ref r6G24, value);
		}
		Game r6G24 = new Game();
		public Game R6G25
		{
			get => r6G25;
			set => SetProperty(ref r6G25, value);
		}
		Game r6G25 = new Game();
		public Game R6G26
		{
			get => r6G26;
			set => SetProperty(ref r6G26, value);
		}
		Game r6G26 = new Game();
		public Game R6G27
		{
			get => r6G27;
			set => SetProperty(ref r6G27, value);
		}
		Game r6G27 = new Game();
		public Game R6G28
		{
			get => r6G28;
			set => SetProperty(ref r6G28, value);
		}
		Game r6G28 = new Game();
		public Game R6G29
		{
			get => r6G29;
			set => SetProperty(ref r6G29, value);
		}
		Game r6G29 = new Game();
		public Game R6G30
		{
			get => r6G30;
			set => SetProperty(ref r6G30, value);
		}
		Game r6G30 = new Game();
		public Game R6G31
		{
			get => r6G31;
			set => SetProperty(ref r6G31, value);
		}
		Game r6G31 = new Game();
		public Game R6G32
		{
			get => r6G32;
			set => SetProperty(ref r6G32, value);
		}
		Game r6G32 = new Game();

		//Round of Thirty-Two
		public Game R5G1
		{
			get => r5G1;
			set => SetProperty(ref r5G1, value);
		}
		Game r5G1 = new Game();
		public Game R5G2
		{
			get => r5G2;
			set => SetProperty(ref r5G2, value);
		}
		Game r5G2 = new Game();
		public Game R5G3
		{
			get => r5G3;
			set => SetProperty(ref r5G3, value);
		}
		Game r5G3 = new Game();
		public Game R5G4
		{
			get => r5G4;
			set => SetProperty(ref r5G4, value);
		}
		Game r5G4 = new Game();
		public Game R5G5
		{
			get => r5G5;
			set => SetProperty(ref r5G5, value);
		}
		Game r5G5 = new Game();
		public Game R5G6
		{
			get => r5G6;
			set => SetProperty(ref r5G6, value);
		}
		Game r5G6 = new Game();
		public Game R5G7
		{
			get => r5G7;
			set => SetProperty(ref r5G7, value);
		}
		Game r5G7 = new Game();
		public Game R5G8
		{
			get => r5G8;
			set => SetProperty(ref r5G8, value);
		}
		Game r5G8 = new Game();
		public Game R5G9
		{
			get => r5G9;
			set => SetProperty(ref r5G9, value);
		}
		Game r5G9 = new Game();
		public Game R5G10
		{
			get => r5G10;
			set => SetProperty(ref r5G10, value);
		}
		Game r5G10 = new Game();
		public Game R5G11
		{
			get => r5G11;
			set => SetProperty(ref r5G11, value);
		}
		Game r5G11 = new Game();
		public Game R5G12
		{
			get => r5G12;
			set => SetProperty(ref r5G12, value);
		}
		Game r5G12 = new Game();
		public Game R5G13
		{
			get => r5G13;
			set => SetProperty(ref r5G13, value);
		}
		Game r5G13 = new Game();
		public Game R5G14
		{
			get => r5G14;
			set => SetProperty(ref r5G14, value);
		}
		Game r5G14 = new Game();
		public Game R5G15
		{
			get => r5G15;
			set => SetProperty(ref r5G15, value);
		}
		Game r5G15 = new Game();
		public Game R5G16
		{
			get => r5G16;
			set => SetProperty(ref r5G16, value);
		}
		Game r5G16 = new Game();

		//Round of Sixteen
		public Game R4G1
		{
			get => r4G1;
			set => SetProperty(ref r4G1, value);
		}
		Game r4G1 = new Game();
		public Game R4G2
		{
			get => r4G2;
			set => SetProperty(ref r4G2, value);
		}
		Game r4G2 = new Game();
		public Game R4G3
		{
			get => r4G3;
			set => SetProperty(ref r4G3, value);
		}
		Game r4G3 = new Game();
		public Game R4G4
		{
			get => r4G4;
			set => SetProperty(ref r4G4, value);
		}
		Game r4G4 = new Game();
		public Game R4G5
		{
			get => r4G5;
			set => SetProperty(ref r4G5, value);
		}
		Game r4G5 = new Game();
		public Game R4G6
		{
			get => r4G6;
			set => SetProperty(ref r4G6, value);
		}
		Game r4G6 = new Game();
		public Game R4G7
		{
			get => r4G7;
			set => SetProperty(ref r4G7, value);
		}
		Game r4G7 = new Game();
		public Game R4G8
		{
			get => r4G8;
			set => SetProperty(ref r4G8, value);
		}
		Game r4G8 = new Game();

		//Elite Eight
		public Game R3G1
		{
			get => r3G1;
			set => SetProperty(ref r3G1, value);
		}
		Game r3G1 = new Game();
		public Game R3G2
		{
			get => r3G2;
			set => SetProperty(ref r3G2, value);
		}
		Game r3G2 = new Game();
		public Game R3G3
		{
			get => r3G3;
			set => SetProperty(ref r3G3, value);
		}
		Game r3G3 = new Game();
		public Game R3G4
		{
			get => r3G4;
			set => SetProperty(ref r3G4, value);
		}
		Game r3G4 = new Game();

		//Final Four
		public Game R2G1
		{
			get => r2G1;
			set => SetProperty(ref r2G1, value);
		}
		Game r2G1 = new Game();
		public Game R2G2
		{
			get => r2G2;
			set => SetProperty(ref r2G2, value);
		}
		Game r2G2 = new Game();

		//Championship
		public Game R1G1
		{
			get => r1G1;
			set => SetProperty(ref r1G1, value);
		}
		Game r1G1 = new Game();

		/// <summary>
		/// Round labels from BracketInfo, with Round1 being the final; Initialize blanks labels for
		/// rounds the year does not have.
		/// </summary>
		public string Round7
		{
			get => round7;
			set => SetProperty(ref round7, value);
		}
		private string round7 = string.Empty;
		public string Round6
		{
			get => round6;
			set => SetProperty(ref round6, value);
		}
		private string round6 = string.Empty;
		public string Round5
		{
			get => round5;
			set => SetProperty(ref round5, value);
		}
		private string round5 = string.Empty;
		public string Round4
		{
			get => round4;
			set => SetProperty(ref round4, value);
		}
		private string round4 = string.Empty;
		public string Round3
		{
			get => round3;
			set => SetProperty(ref round3, value);
		}
		private string round3 = string.Empty;
		public string Round2
		{
			get => round2;
			set => SetProperty(ref round2, value);
		}
		private string round2 = string.Empty;
		public string Round1
		{
			get => round1;
			set => SetProperty(ref round1, value);
		}
		private string round1 = string.Empty;

		/// <summary>
		/// Shared by SimGame and GenerateGameScore; SimAll and SimRound replace it with a fresh
		/// instance on every call.
		/// </summary>
		private Random Random = new Random();

		/// <summary>
		/// Initialize runs before the scoring factor lists are added. It only sets
		/// SelectedScoringSystem as an index and never reads the factors, so this order works.
		/// </summary>
		public PicksViewModel(PicksViewModelType picksViewModelType)
		{
			this.ViewModelType = picksViewModelType;

			PickFileNames = new ObservableCollection<string>();

			Years = new ObservableCollection<int>();
			// Stops before 1985, the earliest year covered by the rating-method bands.
			for (int year = BracketInfo.CurrentYear; year > 1984; year--)
				Years.Add(year);

			RatingMethods = new ObservableCollection<string>();
			SelectedDisplayMethod = 0;

			Initialize(BracketInfo.CurrentYear);

			ScoringSystemFactors.Add(scoringSystemFactors0);
			ScoringSystemFactors.Add(scoringSystemFactors1);
			ScoringSystemFactors.Add(scoringSystemFactors2);
			ScoringSystemFactors.Add(scoringSystemFactors3);

			LoadPickFilesCommand = new Command(async () => await ExecuteLoadPickFilesCommand());
		}

		/// <summary>
		/// Resets the screen for a year: clears score and selection, picks the rating-method list
		/// for the year's band, and asks BracketInfo for round counts and names. It also resets the
		/// focal game. SelectedPickFileName becomes -1, so callers that keep a selection must save
		/// and restore it, as LoadPickFilePicks does.
		/// </summary>
		public void Initialize(int year)
		{
			TourneyYear.Year = year;
			if (this.ViewModelType == PicksViewModelType.Picks)
				Title = TourneyYear.Year.ToString() + " Picks";
			else
				Title = TourneyYear.Year.ToString() + " Sim";
			ShowScore = false;
			Score = 0;
			NewPickFileName = string.Empty;
			SelectedPickFileName = -1;
			SelectedScoringSystem = 0;
			// IndexOf gives -1 when the year is not in Years.
			SelectedYearIdx = Years.IndexOf(year);

			RatingMethods.Clear();
			List<string> sRatingMethods = new List<string>();
			// These bands must match those in AutoPick and GetSelectedDisplayPropertyName; a year
			// before 1985 leaves the list empty.
			if (year >= 2019)
				sRatingMethods = ratingMethods0;
			else if (2011 <= year && year <= 2018)
				sRatingMethods = ratingMethods2018;
			else if (2008 <= year && year <= 2010)
				sRatingMethods = ratingMethods2010;
			else if (2002 <= year && year <= 2007)
				sRatingMethods = ratingMethods2007;
			else if (2000 <= year && year <= 2001)
				sRatingMethods = ratingMethods2001;
			else if (1998 <= year && year <= 1999)
				sRatingMethods = ratingMethods1999;
			else if (1985 <= year && year <= 1997)
				sRatingMethods = ratingMethods1997;
			foreach (string s in sRatingMethods)
				RatingMethods.Add(s);

			// The out arguments update OpeningRoundPartial and MaxScoringRound together with
			// MaxRoundNum, so every later method reads values for this year.
			MaxRoundNum = BracketInfo.DetermineMaxRoundNum(TourneyYear.Year, out OpeningRoundPartial, out MaxScoringRound);
			string[] sRoundNames = BracketInfo.GetRoundNames(TourneyYear.Year);
			Round1 = sRoundNames[0];
			Round2 = sRoundNames[1];
			Round3 = sRoundNames[2];
			// Labels are filled only for rounds the year has; with MaxRoundNum 6, for example,
			// Round7 becomes empty.
			if (MaxRoundNum > 3)
			{ Round4 = sRoundNames[3]; }
			else
			{ Round4 = string.Empty; }
			if (MaxRoundNum > 4)
			{ Round5 = sRoundNames[4]; }
			else
			{ Round5 = string.Empty; }
			if (MaxRoundNum > 5)
			{ Round6 = sRoundNames[5]; }
			else
			{ Round6 = string.Empty; }
			if (MaxRoundNum > 6)
			{ Round7 = sRoundNames[6]; }
			else
			{ Round7 = string.Empty; }

			// TeamBirth.Games[0] holds only a focal position (round and index), starting at the
			// first scoring round's first game. LoadPickFilePicks later moves it to the first pick
			// with both teams known, scanning from the final.
			TourneyYear.TeamBirth.Games.Clear();
			TourneyYear.TeamBirth.Games.Add(new Game());
			TourneyYear.TeamBirth.Games[0].Round = MaxScoringRound;
			TourneyYear.TeamBirth.Games[0].RoundGameIdx = 0;
		}

		/// <summary>
		/// With saved files present, selects the first one; with none, builds a blank bracket for
		/// the current year. Exceptions are only written to debug output.
		/// </summary>
		private async Task ExecuteLoadPickFilesCommand()
		{
			try
			{
				await LoadPickFiles();

				if (PickFiles.Count > 0)
				{
					this.SelectedPickFileName = 0;
				}
				else
				{
					await CreateNewBracket();
				}
			}
			catch (Exception ex)
			{ Debug.WriteLine(ex); }
		}

		/// <summary>
		/// Builds a blank bracket for the current year. It clears slots already on screen, gives
		/// Picks one empty list per round, reloads the real games and copies the first scoring
		/// round's matchups with nothing picked. Opening games get a default winner pushed into the
		/// next round. Later rounds get empty picks carrying only the real game's year, region,
		/// round, index and location.
		/// </summary>
		public async Task CreateNewBracket()
		{
			try
			{
				// Only a bracket already on screen needs its slots and champion cleared. Rounds 1
				// to 7 are walked with 2^(round-1) games each, capped at 32 in round 7.
				if (Picks.Count > 0)
				{
					for (int round = 1; round < 8; round++)
					{
						for (int gameNum = 1; gameNum < (int)Math.Pow(2, round - 1) + 1; gameNum++)
						{
							if (round > 6 && gameNum > 32)
								break;

							string propertyName = $"R{round}G{gameNum}";
							GetType().GetProperty(propertyName).SetValue(this, new Game());
						}
					}

					// iOS gets a dash instead of an empty champion label; every place that clears
					// the champion makes the same choice.
					if (Device.RuntimePlatform == "iOS")
						this.Champion = "-";
					else
						this.Champion = string.Empty;
				}

				Picks.Clear();

				for (int round = 0; round < MaxRoundNum; round++)
				{
					List<Pick> picksRound = new List<Pick>();
					Picks.Add(picksRound);
				}

				await LoadGames();

				// Each matchup of the first scoring round is copied with ShallowCopy, then
				// stripped of scores and flags so nothing is picked yet. Seed1Won true is only a
				// default until a score is set.
				int firstRound = MaxScoringRound;
				var games = new List<Game>();
				foreach (Game gm in Games[firstRound - 1])
					games.Add(gm.ShallowCopy());

				string priorRegion = string.Empty;
				int r = 1;
				foreach (var g in games)
				{
					g.Seed1Score = 0;
					g.Seed2Score = 0;
					g.Seed1Won = true;
					g.FormatFlags = string.Empty;

					Pick pick = new Pick()
					{
						Game = g
					};

					Picks[firstRound - 1].Add(pick);
					// Only slots with both teams known are shown; the others keep their blank
					// Game.
					if (g.Seed1Id > 0 && g.Seed2Id > 0)
					{
						string propertyName = $"R{firstRound}G{g.RoundGameIdx + 1}";
						GetType().GetProperty(propertyName).SetValue(this, pick.Game);
					}

					// Empty regions are skipped, and a region is named only when it differs from
					// the one before, so games must arrive grouped by region.
					if (!g.Region.Equals(string.Empty) && !(g.Region.Equals(priorRegion)))
					{
						priorRegion = g.Region;
						string propertyName = $"Region{r++}";
						GetType().GetProperty(propertyName).SetValue(this, priorRegion);
					}
				}

				// Only years with a partial opening round reach this block, and only when that
				// round lies above the first scoring round.
				if (OpeningRoundPartial && MaxRoundNum > MaxScoringRound)
				{
					var gamesFourTeams = new List<Game>();
					foreach (Game gm in Games[MaxRoundNum - 1])
						gamesFourTeams.Add(gm.ShallowCopy());

					foreach (var g in gamesFourTeams)
					{
						// In Picks mode each opening game is pre-decided 1-0. Seed 2 wins only
						// when its real score is positive and higher; otherwise seed 1 wins, so an
						// unplayed game defaults to seed 1. Sim mode leaves both scores at 0 for
						// SimAll or SimRound.
						if (ViewModelType == PicksViewModelType.Picks)
						{
							if (g.Seed2Score > 0 && g.Seed2Score > g.Seed1Score)
							{
								g.Seed1Score = 0;
								g.Seed2Score = 1;
								g.Seed1Won = false;
							}
							else
							{
								g.Seed1Score = 1;
								g.Seed2Score = 0;
								g.Seed1Won = true;
							}
						}
						else
						{
							g.Seed1Score = 0;
							g.Seed2Score = 0;
						}
						g.FormatFlags = string.Empty;

						Pick pick = new Pick()
						{
							Game = g,
							Seed1NameShortOrig = g.Team1.NameShort,
							Seed2NameShortOrig = g.Team2.NameShort
						};
						// The original short names are kept on both the pick and its game because
						// NameShort is later overwritten with combined names and rating labels.
						pick.Game.Seed1NameShortOrig = g.Team1.NameShort;
						pick.Game.Seed2NameShortOrig = g.Team2.NameShort;

						Picks[MaxRoundNum - 1].Add(pick);

						// Games without a positive Id, such as placeholders from LoadGames, are
						// skipped, so only real opening games are shown and fed forward.
						if (g.Id > 0)
						{
							string propertyName = $"R{MaxRoundNum}G{g.RoundGameIdx + 1}";
							GetType().GetProperty(propertyName).SetValue(this, g);

							// An opening game feeds the next-round game with the same index,
							// always into its seed 2 slot. If that slot is empty or already holds
							// this game's seed 1, the alternate is seed 2; otherwise it is seed 1.
							// Scoring and highlighting accept the alternate id too, so the pick
							// stands whichever opening team really advanced.
							Pick prevRoundPick = Picks[MaxRoundNum - 2][g.RoundGameIdx];
							Game game7 = prevRoundPick.Game;
							if (game7.Seed2Id == -1 || g.Seed1Id == game7.Seed2Id)
							{
								prevRoundPick.Seed2_Alt_TeamId = g.Seed2Id;
								prevRoundPick.Seed2_Alt_Team = g.Team2.ShallowCopy();
								prevRoundPick.Seed2_Alt_TeamBirthId = g.Seed2Id;
								prevRoundPick.Seed2_Alt_NameShort = g.Seed2.Team.NameShort;
							}
							else
							{
								prevRoundPick.Seed2_Alt_TeamId = g.Seed1Id;
								prevRoundPick.Seed2_Alt_Team = g.Team1.ShallowCopy();
								prevRoundPick.Seed2_Alt_TeamBirthId = g.Seed1Id;
								prevRoundPick.Seed2_Alt_NameShort = g.Seed1.Team.NameShort;
							}

							// The chosen winner moves into slot 2 under a label joining winner and
							// loser, trimmed to fit by BuildConcatenatedName.
							if (g.Seed1Won)
							{
								game7.Seed2Id = g.Seed1Id;
								game7.Seed2NameShortOrig = g.Seed1NameShortOrig;
								game7.Team2.NameShort = BuildConcatenatedName(g.Seed1NameShortOrig, g.Seed2NameShortOrig);
							}
							else
							{
								game7.Seed2Id = g.Seed2Id;
								game7.Seed2NameShortOrig = g.Seed2NameShortOrig;
								game7.Team2.NameShort = BuildConcatenatedName(g.Seed2NameShortOrig, g.Seed1NameShortOrig);
							}
							game7.Seed2IsRound7Winner = true;
							propertyName = $"R{MaxRoundNum - 1}G{g.RoundGameIdx + 1}";
							GetType().GetProperty(propertyName).SetValue(this, game7);

							// GamePickChanged records the loser on the opening pick and copies the
							// winner upward. It stops after one round because that game's scores
							// are both 0, which matters because the later rounds' pick lists are
							// still empty here.
							await GamePickChanged(g);
						}
					}
				}

				// The remaining rounds run from the final (index 0, one game) to the round before
				// the first scoring round. Each gets 2^index empty picks in the same positions as
				// the real games, so later lookups by RoundGameIdx line up.
				for (int round = 0; round < firstRound - 1; round++)
				{
					int gameCount = (int)Math.Pow(2, round);
					for (int gameNum = 0; gameNum < gameCount; gameNum++)
					{
						Game game = new Game()
						{
							Year = Games[round][gameNum].Year,
							Region = Games[round][gameNum].Region,
							Round = Games[round][gameNum].Round,
							RoundGameIdx = Games[round][gameNum].RoundGameIdx,
							LocationId = Games[round][gameNum].LocationId,
							Geolocation = Games[round][gameNum].Geolocation
						};

						Pick pick = new Pick()
						{
							Game = game
						};

						Picks[round].Add(pick);
					}
				}

				// Suggests the next free 'Bracket #n' name; the bracket stays unsaved until
				// SavePicks.
				NewPickFileName = AutoGenBracketName();
				SelectedDisplayMethod = 0;
			}
			catch (Exception ex)
			{ Debug.WriteLine(ex); }
		}

		/// <summary>
		/// Reloads the saved-bracket list while keeping the user's selection. With nothing
		/// selected, the list is simply replaced. Otherwise the old and new lists are compared
		/// position by position on name and UpdateTime. Only when they differ is the old selection
		/// looked up by name in the new list.
		/// </summary>
		public async Task RefreshPickFiles()
		{
			try
			{
				var allPickFiles = await Repository.GetPickFiles();
				if (SelectedPickFileName == -1)
				{
					PickFiles.Clear();
					PickFileNames.Clear();
					PickFiles = allPickFiles;
					foreach (var pf in PickFiles)
						PickFileNames.Add(pf.Name);

					SelectedPickFileName = -1;
				}
				else
				{
					bool bDifferenceFound = false;
					// A different count alone counts as a change.
					if (allPickFiles.Count == PickFiles.Count)
					{
						for (int i = 0; i < PickFiles.Count; i++)
						{
							if (!allPickFiles[i].Name.Equals(PickFiles[i].Name) || allPickFiles[i].UpdateTime != PickFiles[i].UpdateTime)
							{
								bDifferenceFound = true;
								break;
							}
						}
					}
					else
					{
						bDifferenceFound = true;
					}

					if (bDifferenceFound)
					{
						PickFile priorSelectedBracket = PickFiles[SelectedPickFileName];
						bool bSelectedBracketFound = false;
						for (int i = 0; i < allPickFiles.Count; i++)
						{
							PickFile pf = allPickFiles[i];
							if (pf.Name.Equals(priorSelectedBracket.Name))
							{
								bSelectedBracketFound = true;
								PickFiles.Clear();
								PickFileNames.Clear();
								PickFiles = allPickFiles;
								foreach (var pickFile in PickFiles)
									PickFileNames.Add(pickFile.Name);

								// A changed UpdateTime on the selected file is zeroed so it no
								// longer equals the stored time. The comparison in
								// LoadPickFilePicks then reloads its picks, unless the stored time
								// is itself 0.
								if (pf.UpdateTime != priorSelectedBracket.UpdateTime)
									pf.UpdateTime = 0;

								SelectedPickFileName = i;
								break;
							}
						}
						// When the selected bracket no longer exists, the selection and the name
						// box are cleared.
						if (!bSelectedBracketFound)
						{
							PickFiles.Clear();
							PickFileNames.Clear();
							PickFiles = allPickFiles;
							foreach (var pf in PickFiles)
								PickFileNames.Add(pf.Name);
							NewPickFileName = string.Empty;
							SelectedPickFileName = -1;
						}
					}
				}
			}
			catch (Exception ex)
			{ Debug.WriteLine(ex); }
		}

		/// <summary>
		/// Replaces both lists from the repository and selects the first file when there is one;
		/// with none, the previous selection index is left unchanged.
		/// </summary>
		private async Task LoadPickFiles()
		{
			try
			{
				PickFiles.Clear();
				PickFileNames.Clear();
				PickFiles = await Repository.GetPickFiles();
				foreach (var pf in PickFiles)
					PickFileNames.Add(pf.Name);

				if (PickFileNames.Count > 0)
				{
					SelectedPickFileName = 0;
				}
			}
			catch (Exception ex)
			{ Debug.WriteLine(ex); }
		}

		/// <summary>
		/// Shows the selected saved bracket. Picks are reloaded only when none are loaded, the
		/// loaded ones belong to another file, or the stored UpdateTime differs; otherwise only the
		/// name and focal game are refreshed. A file from another year reinitializes the screen and
		/// reloads Games first.
		/// </summary>
		public async Task LoadPickFilePicks()
		{
			try
			{
				PickFile selectedPickFile = PickFiles[SelectedPickFileName];
				PickFile dbPickFile = await Repository.GetPickFile(selectedPickFile.Id);
				// The first pick of the final carries the file id, so it tells which file the
				// loaded picks came from.
				if (Picks.Count == 0 || Picks[0][0]?.PickFileId != selectedPickFile?.Id || selectedPickFile?.UpdateTime != dbPickFile?.UpdateTime)
				{
					Picks = await Repository.GetPicks(selectedPickFile);

					if (selectedPickFile.Year != Years[SelectedYearIdx])
					{
						// Initialize resets SelectedPickFileName to -1, so the selection is saved
						// around the call.
						int saveSelPF = SelectedPickFileName;
						Initialize(selectedPickFile.Year);
						SelectedPickFileName = saveSelPF;
						await LoadGames();
					}
					else if (Games.Count == 0)
					{
						await LoadGames();
					}

					selectedPickFile.UpdateTime = dbPickFile.UpdateTime;
					NewPickFileName = PickFiles[SelectedPickFileName].Name;
					// Saved files store the scoring system as its display string; IndexOf maps it
					// back to the list position.
					SelectedScoringSystem = ScoringSystems.IndexOf(PickFiles[SelectedPickFileName].ScoringSystem);

					bool bFocalGameNotFound = true;
					// Every round except the highest-numbered one is walked from the final
					// outward. Each pick is relabeled, highlighted against its real game and
					// pushed to its slot.
					for (int round = 0; round < MaxRoundNum - 1; round++)
					{
						foreach (var pick in Picks[round])
						{
							Game finalGame = Games[round][pick.RoundGameIdx];

							// Play-in winners get their combined label rebuilt from the saved
							// original and alternate short names.
							if (pick.Game.Seed1IsRound7Winner)
							{
								pick.Game.Team1.NameShort = BuildConcatenatedName(pick.Seed1NameShortOrig, pick.Seed1_Alt_NameShort);
							}
							if (pick.Game.Seed2IsRound7Winner)
							{
								pick.Game.Team2.NameShort = BuildConcatenatedName(pick.Seed2NameShortOrig, pick.Seed2_Alt_NameShort);
							}

							SetGameHilightColor(pick, finalGame);

							//Subtle wait in order to ensure formatted name change occurs
							await Task.Delay(1);

							string propertyName = $"R{round + 1}G{pick.RoundGameIdx + 1}";
							GetType().GetProperty(propertyName).SetValue(this, pick.Game);

							// The first pick found with both teams known, scanning from the final,
							// becomes the focal game.
							if (bFocalGameNotFound && pick.Game.Seed1Id > 0 && pick.Game.Seed2Id > 0)
							{
								TourneyYear.TeamBirth.Games[0].Round = round + 1;
								TourneyYear.TeamBirth.Games[0].RoundGameIdx = pick.RoundGameIdx;
								bFocalGameNotFound = false;
							}

							// Only the final sets the champion, and the higher score wins. Play-in
							// winners and names over 17 characters show the original short name,
							// while a tied or unplayed final clears the label.
							if (round == 0)
							{
								Game game = pick.Game;
								if (game.Seed1Score > game.Seed2Score)
								{
									if (game.Seed1IsRound7Winner || game.Team1.Name.Length > 17)
									{
										this.Champion = game.Seed1NameShortOrig;
									}
									else
									{
										this.Champion = game.Team1.Name;
									}
								}
								else if (game.Seed1Score < game.Seed2Score)
								{
									if (game.Seed2IsRound7Winner || game.Team2.Name.Length > 17)
									{
										this.Champion = game.Seed2NameShortOrig;
									}
									else
									{
										this.Champion = game.Team2.Name;
									}
								}
								else
								{
									if (Device.RuntimePlatform == "iOS")
										this.Champion = "-";
									else
										this.Champion = string.Empty;
								}
							}
						}
					}

					string priorRegion = string.Empty;
					int r = 1;
					// Regions are read from the first scoring round's picks. Unlike in
					// CreateNewBracket, an empty region that follows a named one also takes a
					// Region slot.
					foreach (Pick pck in Picks[MaxScoringRound - 1])
					{
						if (!(pck.Region.Equals(priorRegion)))
						{
							priorRegion = pck.Region;
							string propertyName = $"Region{r++}";
							GetType().GetProperty(propertyName).SetValue(this, priorRegion);
						}
					}

					// Rounds this year does not have, from MaxRoundNum + 1 to 7, are blanked so
					// slots left over from a larger bracket are cleared.
					for (int round = MaxRoundNum + 1; round < 8; round++)
					{
						for (int gameNum = 1; gameNum < (int)Math.Pow(2, round - 1) + 1; gameNum++)
						{
							if (round > 6 && gameNum > 32)
								break;

							string propertyName = $"R{round}G{gameNum}";
							GetType().GetProperty(propertyName).SetValue(this, new Game());
						}
					}
				}
				else
				{
					NewPickFileName = PickFiles[SelectedPickFileName].Name;

					//Determine if last game exists
					bool bFocalGameNotFound = true;
					// Same focal-game search as above, but it stops at the first hit.
					for (int round = 0; round < MaxRoundNum - 1 && bFocalGameNotFound; round++)
					{
						foreach (Pick pick in Picks[round])
						{
							if (pick.Game.Seed1Id > 0 && pick.Game.Seed2Id > 0)
							{
								TourneyYear.TeamBirth.Games[0].Round = round + 1;
								TourneyYear.TeamBirth.Games[0].RoundGameIdx = pick.RoundGameIdx;
								bFocalGameNotFound = false;
								break;
							}
						}
					}
				}

				SelectedDisplayMethod = 0;
			}
			catch (Exception ex)
			{ Debug.WriteLine(ex); }
		}

		/// <summary>
		/// Saves the bracket and returns whether the repository accepted it. If the selected file's
		/// name equals NewPickFileName, that file is updated with the current scoring system. Any
		/// other name creates a new file for this year, so renaming works as save-as. Exceptions
		/// are swallowed and return false.
		/// </summary>
		public async Task<bool> SavePicks()
		{
			bool retCode = false;
			try
			{
				PickFile pf = null;
				if (SelectedPickFileName != -1 && PickFiles.Count > 0 && PickFiles[SelectedPickFileName].Name.Equals(NewPickFileName))
				{
					pf = PickFiles[SelectedPickFileName];

					pf.ScoringSystem = ScoringSystems[SelectedScoringSystem];
					pf.RatingMethod = "Manual";
				}
				else
				{
					pf = new PickFile
					{
						Name = NewPickFileName,
						Year = TourneyYear.Year,
						ScoringSystem = ScoringSystems[SelectedScoringSystem],
						RatingMethod = "Manual",
						TotalRounds = MaxRoundNum
					};
				}

				// In Picks mode, games that both have teams and still hold a 1-0 marker score, as
				// set by AutoPick or the opening-round defaults, get a generated score with the
				// same winner before saving.
				if (ViewModelType == PicksViewModelType.Picks)
				{
					//Generating a score for any games that a winner has been determined
					//Performed on save to avoid poor performance when users are clicking, etc.
					for (int i = MaxRoundNum - 1; i >= 0; i--)
					{
						foreach (Pick pck in Picks[i])
						{
							if (pck.Game.Seed1Id > 0 && pck.Game.Seed2Id > 0)
							{
								if (pck.Game.Seed1Score == 1 || pck.Game.Seed2Score == 1)
								{
									GenerateGameScore(pck.Game);
								}
							}
						}
					}
				}

				// The repository receives the file record together with the whole Picks structure.
				retCode = await Repository.SavePickFile(pf, Picks);
				if (retCode)
				{
					// Only a new file changes the list, so only then is it reloaded; LoadPickFiles
					// then selects the first file, not necessarily the one just saved.
					if (
						SelectedPickFileName < 0
						||
						PickFiles.Count == 0
						||
						!PickFiles[SelectedPickFileName].Name.Equals(NewPickFileName)
						)
						await LoadPickFiles();
				}
			}
			catch (Exception ex)
			{ }

			return retCode;
		}

		/// <summary>
		/// Deletes the saved file named by NewPickFileName, found by its position in PickFileNames,
		/// and reloads the list on success. A name with no match returns false.
		/// </summary>
		public async Task<bool> DeletePickFile()
		{
			bool retCode = false;
			try
			{
				PickFile pickFile = null;
				int idx = PickFileNames.IndexOf(NewPickFileName);
				if (idx >= 0)
				{
					pickFile = PickFiles[idx];

					retCode = await Repository.DeletePickFile(pickFile);
					if (retCode)
						await LoadPickFiles();
				}
			}
			catch (Exception ex)
			{ }

			return retCode;
		}

		/// <summary>
		/// Rebuilds Games for the current year with one list per round. Each round first gets
		/// placeholders with both seed ids -1, then the repository's games overwrite those
		/// positions by RoundGameIdx. Missing games therefore stay placeholders, and lookups by
		/// index always find a game.
		/// </summary>
		private async Task LoadGames()
		{
			try
			{
				Games.Clear();
				for (int round = 0; round < MaxRoundNum; round++)
				{
					List<Game> roundGames = new List<Game>();
					Games.Add(roundGames);
				}

				int firstRound = MaxRoundNum;

				// The first round gets 2^(MaxRoundNum-1) slots, halved when the opening round is
				// partial; seven rounds with a partial opening round give 32 slots, matching round
				// 6.
				int gameCount = (int)Math.Pow(2, MaxRoundNum - 1);
				if (OpeningRoundPartial)
					gameCount = (int)Math.Pow(2, MaxRoundNum - 2);
				for (int g = 0; g < gameCount; g++)
				{
					Game game = new Game
					{
						Round = MaxRoundNum,
						RoundGameIdx = g,
						Seed1Id = -1,
						Seed2Id = -1
					};
					Games[firstRound - 1].Add(game);
				}
				var gamesFirstRound = await Repository.GetGames(TourneyYear.Year, firstRound);
				foreach (Game gm in gamesFirstRound)
				{
					// A stored id of 0 means no team yet and becomes -1, the empty-seed value
					// tested by SimAll, SimRound, AutoPickBetterRank and SetGameHilightColor.
					if (gm.Seed1Id == 0) gm.Seed1Id = -1;
					if (gm.Seed2Id == 0) gm.Seed2Id = -1;
					Games[firstRound - 1][gm.RoundGameIdx] = gm;
				}

				for (int round = 1; round < MaxRoundNum; round++)
				{
					gameCount = (int)Math.Pow(2, round - 1);
					for (int g = 0; g < gameCount; g++)
					{
						Game game = new Game
						{
							Round = round,
							RoundGameIdx = g,
							Seed1Id = -1,
							Seed2Id = -1
						};
						Games[round - 1].Add(game);
					}
					var games = await Repository.GetGames(TourneyYear.Year, round);
					foreach (Game gm in games)
					{
						if (gm.Seed1Id == 0) gm.Seed1Id = -1;
						if (gm.Seed2Id == 0) gm.Seed2Id = -1;
						// Original short names are kept here so labels can be rebuilt from them
						// after NameShort is replaced for display.
						gm.Seed1NameShortOrig = gm.Seed1.Team.NameShort;
						gm.Seed2NameShortOrig = gm.Seed2.Team.NameShort;
						Games[round - 1][gm.RoundGameIdx] = gm;
					}
				}

				// Scores are shown once the first game of the round after the first scoring round
				// has its seed 1, meaning a first-round result exists. With MaxScoringRound 6,
				// this checks round 5's first game.
				if (Games[MaxScoringRound - 2]?[0]?.Seed1Id > 0)
				{ ShowScore = true; }
			}
			catch (Exception ex)
			{ Debug.WriteLine(ex); }
		}

		/// <summary>
		/// Applies one game's result to its pick and carries the winner upward toward the final. It
		/// redraws each slot it touches and updates the champion when the walk reaches round 1.
		/// </summary>
		public async Task GamePickChanged(Game game)
		{
			int round = game.Round;
			int gameIdx = game.RoundGameIdx;
			Pick thisPick = Picks[round - 1][gameIdx];
			thisPick.Game.Seed1Score = game.Seed1Score;
			thisPick.Game.Seed2Score = game.Seed2Score;
			thisPick.Game.Seed1Won = game.Seed1Won;
			thisPick.Game.Year = game.Year;
			thisPick.Game.Round = round;
			thisPick.Game.RoundGameIdx = gameIdx;

			// For an opening game, the loser is stored as the alternate on the winner's side and
			// the winner is flagged as a play-in winner; a tie counts as seed 1 winning.
			if (round == 7)
			{
				if (game.Seed1Score >= game.Seed2Score)
				{
					thisPick.Seed1_Alt_TeamId = game.Team2.Id;
					thisPick.Seed1_Alt_Team = game.Team2.ShallowCopy();
					thisPick.Seed1_Alt_TeamBirthId = game.Seed2.Id;
					thisPick.Seed1_Alt_NameShort = game.Seed2NameShortOrig;
					thisPick.Game.Seed1IsRound7Winner = true;
					thisPick.Game.Seed2IsRound7Winner = false;
				}
				else
				{
					thisPick.Seed2_Alt_TeamId = game.Team1.Id;
					thisPick.Seed2_Alt_Team = game.Team1.ShallowCopy();
					thisPick.Seed2_Alt_TeamBirthId = game.Seed1.Id;
					thisPick.Seed2_Alt_NameShort = game.Seed1NameShortOrig;
					thisPick.Game.Seed2IsRound7Winner = true;
					thisPick.Game.Seed1IsRound7Winner = false;
				}
			}

			//Set the game hilight color
			string propertyName;
			// SetGameHilightColor returns true only when it set a flag, and only then is the slot
			// redrawn.
			if (SetGameHilightColor(thisPick, Games[round - 1][gameIdx]))
			{
				//Regenerate current pick
				propertyName = $"R{round}G{gameIdx + 1}";
				GetType().GetProperty(propertyName).SetValue(this, new Game());

				//Subtle wait in order to ensure formatted name change occurs
				await Task.Delay(1);

				GetType().GetProperty(propertyName).SetValue(this, thisPick.Game);
			}

			//Regenerate all game picks upstream from current pick
			bool bContinue = true;
			// Each pass moves one round toward the final. The parent index is gameIdx / 2, and the
			// remainder picks the slot: 0 is seed 1, 1 is seed 2. For example, round 6 index 5
			// feeds round 5 index 2 as seed 2. An opening game instead feeds the same index,
			// always as seed 2.
			while (bContinue && round > 1)
			{
				int topBottomIdx = 0;
				int gidx = 0;
				if (round == 7)
				{
					gidx = gameIdx;
					topBottomIdx = 1;
				}
				else
				{
					gidx = Math.DivRem(gameIdx, 2, out topBottomIdx);
				}

				// The pre-decrement makes round name the parent round, so Picks[round - 1] is the
				// parent's list.
				Pick pick = Picks[--round - 1][gidx];
				gameIdx = gidx;

				propertyName = $"R{round}G{gidx + 1}";
				GetType().GetProperty(propertyName).SetValue(this, new Game());

				// thisPick stays the originally changed game for the whole walk. That works
				// because the walk continues only through slots the changed winner now holds as a
				// winner, so that same team is what each higher slot receives.
				pick.Game.Year = thisPick.Game.Year;
				pick.Game.Round = round;
				pick.Game.RoundGameIdx = gidx;
				// Rounds 1 and 2 are labeled Final Four; earlier rounds take the changed game's
				// region.
				if (round > 2)
				{
					pick.Game.Region = thisPick.Game.Region;
				}
				else
				{
					pick.Game.Region = "Final Four";
				}

				// The parent's old scores decide whether to go on. Only if the overwritten slot
				// was the parent's winner, with a strictly higher score, does the change reach the
				// next round. An undecided 0-0 parent stops the walk.
				if (thisPick.Game.Seed1Won)
				{
					if (topBottomIdx == 0)
					{
						if (pick.Game.Seed1Score <= pick.Game.Seed2Score)
							bContinue = false;

						pick.Game.Seed1Id = thisPick.Game.Seed1Id;
						pick.Game.Seed1Num = thisPick.Game.Seed1Num;
						pick.Game.Seed1 = thisPick.Game.Seed1;
						pick.Game.Team1 = thisPick.Game.Team1.ShallowCopy();
						pick.Game.Seed1NameShortOrig = thisPick.Game.Seed1NameShortOrig;

						pick.Game.Seed1IsRound7Winner = thisPick.Game.Seed1IsRound7Winner;
						pick.Seed1_Alt_TeamId = thisPick.Seed1_Alt_TeamId;
						pick.Seed1_Alt_Team = thisPick.Seed1_Alt_Team;
						pick.Seed1_Alt_TeamBirthId = thisPick.Seed1_Alt_TeamBirthId;
						pick.Seed1_Alt_NameShort = thisPick.Seed1_Alt_NameShort;

						// Labels are rebuilt only for the odds method, whose text depends on the
						// opponent, or for a play-in winner coming straight from the opening
						// round. Otherwise the label already on the copied team is kept.
						string ratingPropertyName = GetSelectedDisplayPropertyName();
						if (ratingPropertyName.Equals("Scrutinous") || (pick.Game.Seed1IsRound7Winner && thisPick.Game.Round == 7))
						{
							CreateDisplayName(pick, ratingPropertyName);
						}
					}
					else
					{
						if (pick.Game.Seed2Score <= pick.Game.Seed1Score)
							bContinue = false;

						pick.Game.Seed2Id = thisPick.Game.Seed1Id;
						pick.Game.Seed2Num = thisPick.Game.Seed1Num;
						pick.Game.Seed2 = thisPick.Game.Seed1;
						pick.Game.Team2 = thisPick.Game.Team1.ShallowCopy();
						pick.Game.Seed2NameShortOrig = thisPick.Game.Seed1NameShortOrig;

						pick.Game.Seed2IsRound7Winner = thisPick.Game.Seed1IsRound7Winner;
						pick.Seed2_Alt_TeamId = thisPick.Seed1_Alt_TeamId;
						pick.Seed2_Alt_Team = thisPick.Seed1_Alt_Team;
						pick.Seed2_Alt_TeamBirthId = thisPick.Seed1_Alt_TeamBirthId;
						pick.Seed2_Alt_NameShort = thisPick.Seed1_Alt_NameShort;

						string ratingPropertyName = GetSelectedDisplayPropertyName();
						if (ratingPropertyName.Equals("Scrutinous") || (pick.Game.Seed2IsRound7Winner && thisPick.Game.Round == 7))
						{
							CreateDisplayName(pick, ratingPropertyName);
						}
					}
				}
				else
				{
					if (topBottomIdx == 0)
					{
						if (pick.Game.Seed1Score <= pick.Game.Seed2Score)
							bContinue = false;

						pick.Game.Seed1Id = thisPick.Game.Seed2Id;
						pick.Game.Seed1Num = thisPick.Game.Seed2Num;
						pick.Game.Seed1 = thisPick.Game.Seed2;
						pick.Game.Team1 = thisPick.Game.Team2.ShallowCopy();
						pick.Game.Seed1NameShortOrig = thisPick.Game.Seed2NameShortOrig;

						pick.Game.Seed1IsRound7Winner = thisPick.Game.Seed2IsRound7Winner;
						pick.Seed1_Alt_TeamId = thisPick.Seed2_Alt_TeamId;
						pick.Seed1_Alt_Team = thisPick.Seed2_Alt_Team;
						pick.Seed1_Alt_TeamBirthId = thisPick.Seed2_Alt_TeamBirthId;
						pick.Seed1_Alt_NameShort = thisPick.Seed2_Alt_NameShort;

						string ratingPropertyName = GetSelectedDisplayPropertyName();
						if (ratingPropertyName.Equals("Scrutinous") || (pick.Game.Seed1IsRound7Winner && thisPick.Game.Round == 7))
						{
							CreateDisplayName(pick, ratingPropertyName);
						}
					}
					else
					{
						if (pick.Game.Seed2Score <= pick.Game.Seed1Score)
							bContinue = false;

						pick.Game.Seed2Id = thisPick.Game.Seed2Id;
						pick.Game.Seed2Num = thisPick.Game.Seed2Num;
						pick.Game.Seed2 = thisPick.Game.Seed2;
						pick.Game.Team2 = thisPick.Game.Team2.ShallowCopy();
						pick.Game.Seed2NameShortOrig = thisPick.Game.Seed2NameShortOrig;

						pick.Game.Seed2IsRound7Winner = thisPick.Game.Seed2IsRound7Winner;
						pick.Seed2_Alt_TeamId = thisPick.Seed2_Alt_TeamId;
						pick.Seed2_Alt_Team = thisPick.Seed2_Alt_Team;
						pick.Seed2_Alt_TeamBirthId = thisPick.Seed2_Alt_TeamBirthId;
						pick.Seed2_Alt_NameShort = thisPick.Seed2_Alt_NameShort;

						string ratingPropertyName = GetSelectedDisplayPropertyName();
						if (ratingPropertyName.Equals("Scrutinous") || (pick.Game.Seed2IsRound7Winner && thisPick.Game.Round == 7))
						{
							CreateDisplayName(pick, ratingPropertyName);
						}
					}
				}

				//Subtle wait in order to ensure formatted name change occurs
				await Task.Delay(1);

				//Determine game hilight color
				SetGameHilightColor(pick, Games[round - 1][gameIdx]);

				// The parent is re-highlighted against its real game before its slot is shown
				// again.
				GetType().GetProperty(propertyName).SetValue(this, pick.Game);
			}

			// Reached when the walk hit the final or the changed game was the final itself; the
			// champion label follows the same rules as in LoadPickFilePicks.
			if (round == 1)
			{
				Pick champCertPick = Picks[0][0];
				game = champCertPick.Game;
				if (game.Seed1Score > game.Seed2Score)
				{
					if (game.Seed1IsRound7Winner || game.Team1.Name.Length > 17)
					{
						this.Champion = game.Seed1NameShortOrig;
					}
					else
					{
						this.Champion = game.Team1.Name;
					}
				}
				else if (game.Seed1Score < game.Seed2Score)
				{
					if (game.Seed2IsRound7Winner || game.Team2.Name.Length > 17)
					{
						this.Champion = game.Seed2NameShortOrig;
					}
					else
					{
						this.Champion = game.Team2.Name;
					}
				}
				else
				{
					if (Device.RuntimePlatform == "iOS")
						this.Champion = "-";
					else
						this.Champion = string.Empty;
				}
			}
		}

		/// <summary>
		/// Fills the whole bracket with the better-ranked team by the selected display method. The
		/// display index maps to a property name by year band, and Rank is appended except for
		/// SeedNum, so RpiNet becomes RpiNetRank. Returns false only when no method is selected.
		/// </summary>
		public async Task<bool> AutoPick()
		{
			bool retCode = false;
			if (SelectedDisplayMethod > -1)
			{
				string ratingPropertyName = string.Empty;
				if (TourneyYear.Year >= 2019)
					ratingPropertyName = ratingMethodNames0[SelectedDisplayMethod];
				else if (2011 <= TourneyYear.Year && TourneyYear.Year <= 2018)
					ratingPropertyName = ratingMethodNames2018[SelectedDisplayMethod];
				else if (2008 <= TourneyYear.Year && TourneyYear.Year <= 2010)
					ratingPropertyName = ratingMethodNames2010[SelectedDisplayMethod];
				else if (2002 <= TourneyYear.Year && TourneyYear.Year <= 2007)
					ratingPropertyName = ratingMethodNames2007[SelectedDisplayMethod];
				else if (2000 <= TourneyYear.Year && TourneyYear.Year <= 2001)
					ratingPropertyName = ratingMethodNames2001[SelectedDisplayMethod];
				else if (1998 <= TourneyYear.Year && TourneyYear.Year <= 1999)
					ratingPropertyName = ratingMethodNames1999[SelectedDisplayMethod];
				else if (1985 <= TourneyYear.Year && TourneyYear.Year <= 1997)
					ratingPropertyName = ratingMethodNames1997[SelectedDisplayMethod];
				if (!ratingPropertyName.Equals("SeedNum"))
					ratingPropertyName += "Rank";
				await AutoPickBetterRank(ratingPropertyName);

				retCode = true;
			}

			return retCode;
		}

		/// <summary>
		/// Simulates every game from the opening round to the final, re-simulating games already
		/// played. Going from the highest round down lets GamePickChanged seat each winner before
		/// the next round's games are simulated. Opening-round slots whose seed 1 is -1 are
		/// skipped.
		/// </summary>
		public async Task<bool> SimAll()
		{
			Random = new Random();

			int roundIdx = MaxRoundNum - 1;
			while (roundIdx >= 0)
			{
				foreach (Pick pick in Picks[roundIdx])
				{
					Game game = pick.Game;
					if ((game.Round != 7) || (game.Round == 7 && game.Seed1Id != -1))
					{
						//Clear the game from the view
						Game gameEmpty = new Game();
						string propertyName = $"R{roundIdx + 1}G{game.RoundGameIdx + 1}";
						GetType().GetProperty(propertyName).SetValue(this, gameEmpty);

						SimGame(game);
						await GamePickChanged(game);

						GetType().GetProperty(propertyName).SetValue(this, game);
					}
				}

				roundIdx--;
			}

			//Subtle wait in order to ensure formatted name change occurs
			await Task.Delay(1);

			return true;
		}

		/// <summary>
		/// Lowest round index simulated by the last SimRound call; reset to 0 at the start of each
		/// call.
		/// </summary>
		public int LastRoundSimmed;
		/// <summary>
		/// Simulates the next unplayed round, treating a game as unplayed while its seed 1 score is
		/// 0. The loop runs until it meets a round with an unplayed game, sets LastRoundSimmed to
		/// that index, and stops after that round. The cap at MaxScoringRound - 1 makes the first
		/// call of a seven-round year set 6, cap it to 5, and also simulate round index 5.
		/// </summary>
		public async Task<bool> SimRound()
		{
			Random = new Random();

			LastRoundSimmed = 0;

			int roundIdx = MaxRoundNum - 1;
			while (roundIdx >= 0 && roundIdx >= LastRoundSimmed)
			{
				foreach (Pick pick in Picks[roundIdx])
				{
					Game game = pick.Game;
					if ((game.Round != 7) || (game.Round == 7 && game.Seed1Id != -1))
					{
						if (game.Seed1Score == 0)
						{
							LastRoundSimmed = roundIdx;

							if (LastRoundSimmed > MaxScoringRound - 1)
								LastRoundSimmed = MaxScoringRound - 1;

							//Clear the game from the view
							Game gameEmpty = new Game();
							string propertyName = $"R{roundIdx + 1}G{game.RoundGameIdx + 1}";
							GetType().GetProperty(propertyName).SetValue(this, gameEmpty);

							SimGame(game);
							await GamePickChanged(game);

							GetType().GetProperty(propertyName).SetValue(this, game);
						}
					}
				}

				roundIdx--;
			}

			//Subtle wait in order to ensure formatted name change occurs
			await Task.Delay(1);

			return true;
		}

		/// <summary>
		/// Picks a winner at random, then fills in a score. The lower Scrutinous rating is treated
		/// as the favorite, and winPct is used as its chance to win: the favorite wins when the
		/// draw is at or below winPct. With winPct 0.8 and seed 1 favored, a draw of 0.65 gives
		/// seed 1 and 0.9 gives seed 2.
		/// </summary>
		private void SimGame(Game pickGame)
		{
			double seed1Rating = pickGame.Seed1.ScrutinousRank;
			double seed2Rating = pickGame.Seed2.ScrutinousRank;
			// Equal ratings are split by the integer rank read from each seed: the lower rank
			// becomes the favorite by adding 0.1 to the other side, and equal ranks favor seed 2.
			// This changes only which side counts as favorite, not winPct.
			if (seed1Rating == seed2Rating)
			{
				int seed1Rank = pickGame.Seed1.SagarinRank;
				int seed2Rank = pickGame.Seed2.SagarinRank;
				if (seed1Rank < seed2Rank)
					seed2Rating += 0.1;
				else
					seed1Rating += 0.1;
			}
			double winPct = CalculateWinPct.Calculate(pickGame);
			double modelRandPct = Random.NextDouble();
			if (seed1Rating <= seed2Rating)
			{
				if (modelRandPct <= winPct)
					pickGame.Seed1Won = true;
				else
					pickGame.Seed1Won = false;
			}
			else
			{
				// With seed 2 favored, the same draw is read the other way round.
				if (modelRandPct <= winPct)
					pickGame.Seed1Won = false;
				else
					pickGame.Seed1Won = true;
			}

			GenerateGameScore(pickGame);
		}

		/// <summary>
		/// Draws both scores from normal distributions with standard deviation 10.3, rounding half
		/// to even. It then forces them to agree with Seed1Won, which must already be set.
		/// </summary>
		private void GenerateGameScore(Game pickGame)
		{
			double MidPoint = 70.0;

			//If OffRtg and DefRtg are available (2011+) incorporate them
			double seed1Score = MidPoint, seed2Score = MidPoint;
			// From 2011 on, each mean is the average of the team's ORtg and the opponent's DRtg,
			// times 0.7: ORtg 115 against DRtg 100 gives 107.5 × 0.7 = 75.25. Earlier years use 70
			// for both teams.
			if (TourneyYear.Year > 2010)
			{
				double seed1Off = pickGame.Seed1.ORtg;
				double seed1Def = pickGame.Seed1.DRtg;
				double seed2Off = pickGame.Seed2.ORtg;
				double seed2Def = pickGame.Seed2.DRtg;
				seed1Score = ((seed1Off + seed2Def) / 2) * 0.7;
				seed2Score = ((seed2Off + seed1Def) / 2) * 0.7;
			}

			NormalDistribution normDist = new NormalDistribution(seed1Score, 10.3);
			var seed1ScoreRandom = Convert.ToInt32(Math.Round(normDist.GetRandomValue(Random), MidpointRounding.ToEven));

			normDist = new NormalDistribution(seed2Score, 10.3);
			var seed2ScoreRandom = Convert.ToInt32(Math.Round(normDist.GetRandomValue(Random), MidpointRounding.ToEven));

			if (pickGame.Seed1Won)
			{
				if (seed1ScoreRandom > seed2ScoreRandom)
				{
					pickGame.Seed1Score = seed1ScoreRandom;
					pickGame.Seed2Score = seed2ScoreRandom;
				}
				else
				{
					// When the draw disagrees with the chosen winner, a close score is built
					// around the integer average. Convert.ToInt32 rounds half to even, so range is
					// 0 to 3, and the winner gets midScore + range + 1, giving an odd margin and
					// never a tie. For example, 68 against 72 with range 2 becomes 73 to 68.
					int midScore = (seed1ScoreRandom + seed2ScoreRandom) / 2;
					int range = Convert.ToInt32(Random.NextDouble() * 3);
					pickGame.Seed1Score = midScore + range + 1;
					pickGame.Seed2Score = midScore - range;
				}
			}
			else
			{
				if (seed2ScoreRandom > seed1ScoreRandom)
				{
					pickGame.Seed1Score = seed1ScoreRandom;
					pickGame.Seed2Score = seed2ScoreRandom;
				}
				else
				{
					int midScore = (seed1ScoreRandom + seed2ScoreRandom) / 2;
					int range = Convert.ToInt32(Random.NextDouble() * 3);
					pickGame.Seed1Score = midScore - range;
					pickGame.Seed2Score = midScore + range + 1;
				}
			}
		}

		/// <summary>
		/// Walks from the opening round to the final and gives each game a 1-0 result for the lower
		/// rank. GamePickChanged carries the winner up before the next round is reached. The score
		/// is recalculated at the end when scores are shown.
		/// </summary>
		private async Task AutoPickBetterRank(string ratingPropertyName)
		{
			int roundIdx = MaxRoundNum - 1;
			while (roundIdx >= 0)
			{
				foreach (Pick pick in Picks[roundIdx])
				{
					Game game = pick.Game;

					if ((game.Round != 7) || (game.Round == 7 && game.Seed1Id != -1))
					{
						//Clear the game from the view
						string propertyName = $"R{roundIdx + 1}G{game.RoundGameIdx + 1}";
						GetType().GetProperty(propertyName).SetValue(this, new Game());

						int seed1Rank = 0;
						int seed2Rank = 0;
						// Scrutinous values are doubles. The lower one is reduced by 1 before
						// truncation so values such as 3.4 and 3.7 do not both become 3; they
						// become 2 and 3 instead. Equal values favor seed 1.
						if (ratingPropertyName.Equals("ScrutinousRank"))
						{
							double seed1Rating = game.Seed1.ScrutinousRank;
							double seed2Rating = game.Seed2.ScrutinousRank;
							if (seed1Rating <= seed2Rating)
								seed1Rating = seed1Rating - 1;
							else
								seed2Rating = seed2Rating - 1;

							seed1Rank = (int)seed1Rating;
							seed2Rank = (int)seed2Rating;
						}
						else
						{
							// Other methods read an int property named by ratingPropertyName
							// through reflection, such as RpiNetRank.
							seed1Rank = (int)game.Seed1.GetType().GetProperty(ratingPropertyName).GetValue(game.Seed1);
							seed2Rank = (int)game.Seed2.GetType().GetProperty(ratingPropertyName).GetValue(game.Seed2);
						}

						// Lower rank wins, and equal ranks go to seed 1.
						if (seed1Rank <= seed2Rank)
						{
							game.Seed1Score = 1;
							game.Seed2Score = 0;
							game.Seed1Won = true;
						}
						else
						{
							game.Seed1Score = 0;
							game.Seed2Score = 1;
							game.Seed1Won = false;
						}
						// Equal seed numbers fall back to RpiNetRank, where the lower value wins
						// and a tie again goes to seed 1.
						if (ratingPropertyName.Equals("SeedNum") && seed1Rank == seed2Rank)
						{
							//Tie breaker - seed odds were the same, use NET as the tie breaker - which should have delineated a differenece
							int resume1Rank = game.Seed1.RpiNetRank;
							int resume2Rank = game.Seed2.RpiNetRank;
							if (resume1Rank <= resume2Rank)
							{
								game.Seed1Score = 1;
								game.Seed2Score = 0;
								game.Seed1Won = true;
							}
							else
							{
								game.Seed1Score = 0;
								game.Seed2Score = 1;
								game.Seed1Won = false;
							}
						}

						await GamePickChanged(game);

						//Subtle wait in order to ensure formatted name change occurs
						await Task.Delay(1);

						GetType().GetProperty(propertyName).SetValue(this, game);
					}
				}

				roundIdx--;
			}

			if (ShowScore)
			{ CalculateScore(); }
		}

		/// <summary>
		/// Rebuilds the label of every pick with at least one team for the selected method and
		/// redraws those slots. Returns false when no method is selected or no bracket is loaded.
		/// </summary>
		public async Task<bool> ChangeDisplayMethod()
		{
			bool retCode = false;
			if (SelectedDisplayMethod > -1 && Picks.Count > 0)
			{
				string ratingPropertyName = GetSelectedDisplayPropertyName();

				int roundIdx = MaxRoundNum - 1;
				while (roundIdx >= 0)
				{
					foreach (Pick pick in Picks[roundIdx])
					{
						if (CreateDisplayName(pick, ratingPropertyName))
						{
							string propertyName = $"R{roundIdx + 1}G{pick.Game.RoundGameIdx + 1}";
							GetType().GetProperty(propertyName).SetValue(this, new Game());

							//Subtle wait in order to ensure formatted name change occurs
							await Task.Delay(1);

							GetType().GetProperty(propertyName).SetValue(this, pick.Game);
						}
					}

					roundIdx--;
				}

				retCode = true;
			}
			else
			{ retCode = false; }

			return retCode;
		}

		/// <summary>
		/// Uses the same year bands as Initialize but without the Rank suffix. A negative index
		/// falls back to SeedNum, and a year outside every band gives an empty string.
		/// </summary>
		private string GetSelectedDisplayPropertyName()
		{

			string ratingPropertyName = string.Empty;
			if (SelectedDisplayMethod < 0)
				ratingPropertyName = ratingMethodNames2018[0];
			else if (TourneyYear.Year >= 2019)
				ratingPropertyName = ratingMethodNames0[SelectedDisplayMethod];
			else if (2011 <= TourneyYear.Year && TourneyYear.Year <= 2018)
				ratingPropertyName = ratingMethodNames2018[SelectedDisplayMethod];
			else if (2008 <= TourneyYear.Year && TourneyYear.Year <= 2010)
				ratingPropertyName = ratingMethodNames2010[SelectedDisplayMethod];
			else if (2002 <= TourneyYear.Year && TourneyYear.Year <= 2007)
				ratingPropertyName = ratingMethodNames2007[SelectedDisplayMethod];
			else if (2000 <= TourneyYear.Year && TourneyYear.Year <= 2001)
				ratingPropertyName = ratingMethodNames2001[SelectedDisplayMethod];
			else if (1998 <= TourneyYear.Year && TourneyYear.Year <= 1999)
				ratingPropertyName = ratingMethodNames1999[SelectedDisplayMethod];
			else if (1985 <= TourneyYear.Year && TourneyYear.Year <= 1997)
				ratingPropertyName = ratingMethodNames1997[SelectedDisplayMethod];

			return ratingPropertyName;
		}

		/// <summary>
		/// Overwrites Team1 and Team2 NameShort with a label for the method. SeedNum gives seed
		/// names, and Scrutinous gives odds when both teams are known or seed names otherwise. Any
		/// other method gives a rating and rank read by reflection, such as ' 25.31: #4' from
		/// RpiNet and RpiNetRank. Only known sides are written, and with neither team known it
		/// returns false.
		/// </summary>
		private bool CreateDisplayName(Pick pick, string ratingPropertyName)
		{
			bool retCode = true;
			bool bTeam1 = false;
			bool bTeam2 = false;
			if (pick.Game.Seed1Id > 0)
				bTeam1 = true;
			if (pick.Game.Seed2Id > 0)
				bTeam2 = true;
			if (!bTeam1 && !bTeam2)
			{
				retCode = false;
				return retCode;
			}

			string team1DisplayDetail = string.Empty;
			string team2DisplayDetail = string.Empty;

			// Only entries 0 and 1 of the 2018 list are compared; they equal the first two entries
			// of every list.
			if (ratingPropertyName.Equals(ratingMethodNames2018[0]))
			{
				CreateDisplayNameSeedNum(pick, out team1DisplayDetail, out team2DisplayDetail);
			}
			else if (ratingPropertyName.Equals(ratingMethodNames2018[1]))
			{
				if (bTeam1 && bTeam2)
				{
					CreateDisplayNameOdds(pick, out team1DisplayDetail, out team2DisplayDetail);
				}
				else
				{
					CreateDisplayNameSeedNum(pick, out team1DisplayDetail, out team2DisplayDetail);
				}
			}
			else
			{
				double seed1Rating = 0.0;
				double seed2Rating = 0.0;
				int seed1Rank = 0;
				int seed2Rank = 0;
				// This requires each seed to have a double property with the method's name and an
				// int property with Rank appended.
				seed1Rating = (double)pick.Game.Seed1.GetType().GetProperty(ratingPropertyName).GetValue(pick.Game.Seed1);
				seed2Rating = (double)pick.Game.Seed2.GetType().GetProperty(ratingPropertyName).GetValue(pick.Game.Seed2);
				seed1Rank = (int)pick.Game.Seed1.GetType().GetProperty(ratingPropertyName + "Rank").GetValue(pick.Game.Seed1);
				seed2Rank = (int)pick.Game.Seed2.GetType().GetProperty(ratingPropertyName + "Rank").GetValue(pick.Game.Seed2);

				team1DisplayDetail = $" {seed1Rating:F2}: #{seed1Rank}";
				team2DisplayDetail = $" {seed2Rating:F2}: #{seed2Rank}";
			}

			if (bTeam1)
				pick.Game.Team1.NameShort = team1DisplayDetail;
			if (bTeam2)
				pick.Game.Team2.NameShort = team2DisplayDetail;

			return retCode;
		}

		/// <summary>
		/// Round-7 games show the original short names. In later rounds, a play-in winner shows its
		/// name joined with the alternate, the opening team it beat.
		/// </summary>
		private void CreateDisplayNameSeedNum(Pick pick, out string team1DisplayDetail, out string team2DisplayDetail)
		{
			//Placing seed numbers on the team logo
			if (pick.Game.Round == 7)
			{
				team1DisplayDetail = pick.Game.Seed1NameShortOrig;
				team2DisplayDetail = pick.Game.Seed2NameShortOrig;
			}
			else
			{
				if (pick.Game.Seed1IsRound7Winner)
				{
					team1DisplayDetail = BuildConcatenatedName(pick.Game.Seed1NameShortOrig, pick.Seed1_Alt_NameShort);
				}
				else
				{
					team1DisplayDetail = pick.Game.Seed1NameShortOrig;
				}
				if (pick.Game.Seed2IsRound7Winner)
				{
					team2DisplayDetail = BuildConcatenatedName(pick.Game.Seed2NameShortOrig, pick.Seed2_Alt_NameShort);
				}
				else
				{
					team2DisplayDetail = pick.Game.Seed2NameShortOrig;
				}
			}
		}

		/// <summary>
		/// Turns the favorite's win chance into American and fractional odds. The favorite is the
		/// lower Scrutinous rating and gets the negative price with the fraction; the underdog gets
		/// the positive price with the inverted fraction. A ✱ marks a favorite that has the higher
		/// seed number.
		/// </summary>
		private void CreateDisplayNameOdds(Pick pick, out string team1DisplayDetail, out string team2DisplayDetail)
		{
			//Placing American odds on the team logo
			double gameScrutinous1Rating = 0.0;
			double gameScrutinous2Rating = 0.0;
			int odds1 = 0;
			int odds2 = 0;
			string sOdds1 = string.Empty;
			string sOdds2 = string.Empty;

			gameScrutinous1Rating = pick.Game.Seed1.ScrutinousRank;
			gameScrutinous2Rating = pick.Game.Seed2.ScrutinousRank;

			double winPct = CalculateWinPct.Calculate(pick.Game);
			// At 95% or more the labels are fixed: above 99.2% they read -4000 with 1/40+,
			// otherwise -2000 with 1/20+.
			if (winPct >= 0.95)
			{
				if (gameScrutinous1Rating <= gameScrutinous2Rating)
				{
					if (winPct > 0.992)
					{
						team1DisplayDetail = " -4000:1/40+";
						team2DisplayDetail = " +4000:40+/1";
					}
					else
					{
						team1DisplayDetail = " -2000:1/20+";
						team2DisplayDetail = " +2000:20+/1";
					}
				}
				else
				{
					if (winPct > 0.992)
					{
						team2DisplayDetail = " -4000:1/40+";
						team1DisplayDetail = " +4000:40+/1";
					}
					else
					{
						team2DisplayDetail = " -2000:1/20+";
						team1DisplayDetail = " +2000:20+/1";
					}
				}
				return;
			}

			// The American price is rounded to steps of 5: winPct 0.75 gives 100 / 0.25 - 100 =
			// 300, so the favorite shows -300 and the underdog +300. Fractional odds are 1 /
			// winPct - 1 rounded to one place, which is 0.3 for 0.75.
			odds2 = (int)Math.Round(((100.0 / (1.0 - winPct)) - 100.0) / 5.0, 0) * 5;
			odds1 = odds2 * -1;
			double theOdds = Math.Round(((1.0 / winPct) - 1.0), 1);
			Fraction fraction = Fraction.FromDoubleRounded(theOdds);
			// Tenths that stand for thirds are replaced, 3/10 by 1/3 and 7/10 by 2/3, so winPct
			// 0.75 shows -300:1/3 and +300:3/1.
			if (fraction.Denominator == 10)
			{
				if (fraction.Numerator == 3)
					fraction = new Fraction(1, 3);
				else if (fraction.Numerator == 7)
					fraction = new Fraction(2, 3);
			}

			if (gameScrutinous1Rating <= gameScrutinous2Rating)
			{
				if (pick.Game.Seed1Num > pick.Game.Seed2Num)
				{
					sOdds1 = $" {odds1}:{fraction}✱";
				}
				else
				{
					sOdds1 = $" {odds1}:{fraction}";
				}
				sOdds2 = $" +{odds2}:{fraction.Denominator}/{fraction.Numerator}";
			}
			else
			{
				if (pick.Game.Seed2Num > pick.Game.Seed1Num)
				{
					sOdds2 = $" {odds1}:{fraction}✱";
				}
				else
				{
					sOdds2 = $" {odds1}:{fraction}";
				}
				sOdds1 = $" +{odds2}:{fraction.Denominator}/{fraction.Numerator}";
			}

			if (gameScrutinous1Rating <= gameScrutinous2Rating)
			{
				team1DisplayDetail = sOdds1;
				team2DisplayDetail = sOdds2;
			}
			else
			{
				team1DisplayDetail = sOdds1;
				team2DisplayDetail = sOdds2;
			}

		}

		/// <summary>
		/// Compares picks with real results over the scoring rounds only. A game scores when it has
		/// a real winner with a positive score and the pick chose the same side. The pick's team on
		/// that side must be the real team or its play-in alternate, and the pick's scores must
		/// show that side ahead.
		/// </summary>
		public void CalculateScore()
		{
			if (!ShowScore)
				return;

			int score = 0;

			for (int round = 0; round < MaxScoringRound; round++)
			{
				foreach (Game game in Games[round])
				{
					// Picks and Games share positions by round and RoundGameIdx.
					Pick pick = Picks[round][game.RoundGameIdx];
					Game pickGame = pick.Game;
					if (
						(
						game.Seed1Won
						&&
						game.Seed1Score > 0
						&&
						pickGame.Seed1Won == game.Seed1Won
						&&
						(
						pickGame.Seed1Id == game.Seed1Id
						||
						pick.Seed1_Alt_TeamBirthId == game.Seed1Id
						)
						&&
						(pickGame.Seed1Score > pickGame.Seed2Score)
						)
						||
						(
						!game.Seed1Won
						&&
						game.Seed2Score > 0
						&&
						pickGame.Seed1Won == game.Seed1Won
						&&
						(
						pickGame.Seed2Id == game.Seed2Id
						||
						pick.Seed2_Alt_TeamBirthId == game.Seed2Id
						)
						&&
						(pickGame.Seed2Score > pickGame.Seed1Score)
						))
					{
						// Points count out from the first scoring round. Under 1-2-4-8-16-32 with
						// MaxScoringRound 6, a hit at round index 5 scores entry 0 (1 point) and
						// the final scores entry 5 (32 points).
						score += ScoringSystemFactors[selectedScoringSystem][MaxScoringRound - 1 - round];
					}
				}
			}
			Score = score;
		}

		/// <summary>
		/// Suggests a 'Bracket #n' name. The longest existing name with that prefix is taken as the
		/// latest. Its number, up to the first space, is parsed and raised, then raised again until
		/// no name matches. 'Bracket #3' and 'Bracket #12 copy' give 'Bracket #13'. An unparseable
		/// number restarts at 1.
		/// </summary>
		string AutoGenBracketName()
		{
			string newName = string.Empty;

			string prefix = "Bracket #";
			int idx = 1;

			string lastBracketName = PickFileNames
				.Where(e => e.StartsWith(prefix))
				.OrderByDescending(e => e.Length)
				.FirstOrDefault();
			if (lastBracketName == null || lastBracketName.Length == 0)
			{
				newName = $"Bracket #1";
			}
			else
			{
				string sNum = lastBracketName.Substring(prefix.Length);
				string[] s = sNum.Split(new char[] { ' ' });
				if (s != null && s[0].Length > 0)
					sNum = s[0];
				if (Int32.TryParse(sNum, out idx))
				{
					newName = $"Bracket #{++idx}";
				}
				else
				{
					newName = $"Bracket #1";
				}
			}


			bool bNameTaken = true;
			while (bNameTaken)
			{
				var name = PickFileNames
					.Where(e => newName.Equals(e))
					.FirstOrDefault();
				if (name != null && name.Length > 0)
				{
					newName = $"Bracket #{++idx}";
				}
				else
				{
					bNameTaken = false;
				}
			}

			return newName;
		}

		/// <summary>
		/// Joins two short names as 'a/b' in about twelve characters. Pairs under 12 letters are
		/// kept whole. A name under 5 letters is kept while the other is cut to fill 11 letters.
		/// Otherwise both are cut in proportion: lengths 10 and 6 give 11 × 10 / 16 = 6.875 → 7 and
		/// 11 × 6 / 16 = 4.125 → 4 letters.
		/// </summary>
		string BuildConcatenatedName(string name1, string name2)
		{
			string name = string.Empty;

			int len1 = name1.Length;
			int len2 = name2.Length;
			int len3 = len1 + len2;
			if (len3 < 12)
			{
				name = $"{name1}/{name2}";
			}
			else if (len1 < 5)
			{
				name = $"{name1}/{name2.Substring(0, 11 - len1)}";
			}
			else if (len2 < 5)
			{
				name = $"{name1.Substring(0, 11 - len2)}/{name2}";
			}
			else
			{
				// Math.Round rounds halves to even, so two names of 8 letters get 5.5 → 6 letters
				// each.
				int len1New = (int)Math.Round((double)(len1 * 11) / len3, 0);
				int len2New = (int)Math.Round((double)(len2 * 11) / len3, 0);
				name = $"{name1.Substring(0, len1New)}/{name2.Substring(0, len2New)}";
			}

			return name;
		}

		/// <summary>
		/// Sets the pick game's FormatFlags code and returns true exactly when a non-empty code was
		/// set. In Picks mode it compares the pick with the real game, and there is no code while
		/// the real game lacks a team. In Sim mode the code only shows which side of the pick
		/// leads.
		/// </summary>
		private bool SetGameHilightColor(Pick pick, Game game)
		{
			bool retCode = true;

			if (ViewModelType == PicksViewModelType.Picks)
			{
				if (game.Seed1Id == -1 || game.Seed2Id == -1)
				{
					pick.Game.FormatFlags = string.Empty;
					return false;
				}
				else if ((game.Seed1Id == pick.Game.Seed1Id || game.Seed1Id == pick.Seed1_Alt_TeamBirthId)
					&& (game.Seed2Id == pick.Game.Seed2Id || game.Seed2Id == pick.Seed2_Alt_TeamBirthId))
				{
					// Both teams match, alternates included: 11 or 12 mark a correct pick of seed
					// 1 or 2, and 21 or 22 a wrong one. An unplayed real game or an undecided pick
					// gives no code.
					if (pick.Game.Seed1Score > pick.Game.Seed2Score)
					{
						if (game.Seed1Score > game.Seed2Score)
							pick.Game.FormatFlags = "11";
						else if (game.Seed1Score < game.Seed2Score)
							pick.Game.FormatFlags = "21";
						else
						{ pick.Game.FormatFlags = string.Empty; retCode = false; }
					}
					else if (pick.Game.Seed1Score < pick.Game.Seed2Score)
					{
						if (game.Seed1Score < game.Seed2Score)
							pick.Game.FormatFlags = "12";
						else if (game.Seed1Score > game.Seed2Score)
							pick.Game.FormatFlags = "22";
						else
						{ pick.Game.FormatFlags = string.Empty; retCode = false; }
					}
					else
					{ pick.Game.FormatFlags = string.Empty; retCode = false; }
				}
				else if (game.Seed1Id == pick.Game.Seed1Id || game.Seed1Id == pick.Seed1_Alt_TeamBirthId)
				{
					// Only seed 1 matches: 31 when the picked seed 1 won and 40 when it lost. An
					// unplayed real game, or a pick of the unmatched seed 2, gives 22.
					if (pick.Game.Seed1Score > pick.Game.Seed2Score)
					{
						if (game.Seed1Score > game.Seed2Score)
							pick.Game.FormatFlags = "31";
						else if (game.Seed1Score < game.Seed2Score)
							pick.Game.FormatFlags = "40";
						else
							pick.Game.FormatFlags = "22";
					}
					else if (pick.Game.Seed1Score < pick.Game.Seed2Score)
						pick.Game.FormatFlags = "22";
					else
						pick.Game.FormatFlags = "22";
				}
				else if (game.Seed2Id == pick.Game.Seed2Id || game.Seed2Id == pick.Seed2_Alt_TeamBirthId)
				{
					// Only seed 2 matches: 32 when the picked seed 2 won and 40 when it lost. A
					// pick of the unmatched seed 1, or an unplayed real game, gives 21.
					if (pick.Game.Seed1Score > pick.Game.Seed2Score)
						pick.Game.FormatFlags = "21";
					else if (pick.Game.Seed1Score < pick.Game.Seed2Score)
					{
						if (game.Seed1Score < game.Seed2Score)
							pick.Game.FormatFlags = "32";
						else if (game.Seed1Score > game.Seed2Score)
							pick.Game.FormatFlags = "40";
						else
							pick.Game.FormatFlags = "21";
					}
					else
						pick.Game.FormatFlags = "21";
				}
				else
				{
					// Neither team matches the real game, so CalculateScore can never award this
					// pick.
					pick.Game.FormatFlags = "40";
				}
			}
			else
			{
				//Not a bracket pick window
				if (pick.Game.Seed1Score > pick.Game.Seed2Score)
				{
					pick.Game.FormatFlags = "11";
				}
				else if (pick.Game.Seed1Score < pick.Game.Seed2Score)
				{
					pick.Game.FormatFlags = "12";
				}
				else
				{
					pick.Game.FormatFlags = string.Empty;
					retCode = false;
				}
			}

			return retCode;
		}
	}
}
