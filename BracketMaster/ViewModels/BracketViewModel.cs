/*
 * Holds one tournament year's bracket as bindable properties: a Game object for each slot,
 * addressed by round and game number, plus round titles, region names and the champion. The load
 * command asks BracketInfo how many rounds the year has and what they are called. When a champion
 * is already shown, it resets the later-round slots. It then fetches each round's games from
 * Repository and writes each one into the property named "R{round}G{index+1}" by reflection.
 * Region names come from the order in which games of the scoring round arrive, and the champion
 * comes from the final's scores. A second routine repeats that load year by year and checks that
 * each winner sits in the right slot of the game they advanced to.
 */
using BracketMaster.Models;
using Fractions;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BracketMaster.ViewModels
{
    /// <summary>
    /// Game slots and region names are found at run time by building strings such as "R5G12" or
    /// "Region3", so these property names must stay exactly as declared. If a name is changed or a
    /// slot is missing, GetProperty returns null and the SetValue or GetValue call on it throws
    /// inside the load.
    /// </summary>
    public class BracketViewModel : BaseViewModel
    {
        /// <summary>
        /// Year to display. The load command reads its Year on each run and passes it to both
        /// BracketInfo and Repository.
        /// </summary>
        private TourneyYear tourneyYear = new TourneyYear();
        /// <summary>
        /// An empty string means no champion is shown. The loader checks its length to decide
        /// whether slots from an earlier load must be reset before new games are written.
        /// </summary>
        private string champion = string.Empty;
        /// <summary>
        /// The four region names are assigned in the order they first appear among the scoring
        /// round's games. Only Region1 to Region4 exist, so the games in that round may change
        /// region at most four times in the order Repository returns them.
        /// </summary>
        private string region1 = string.Empty;
        private string region2 = string.Empty;
        private string region3 = string.Empty;
        private string region4 = string.Empty;
        /// <summary>
        /// Slots for round seven, the earliest round of a seven-round year. There are 32 of them,
        /// so a game whose RoundGameIdx is 32 or more has no property to land in. Each slot starts
        /// as a new Game, so bindings have an object to read before anything loads.
        /// </summary>
        private Game r7G1 = new Game();
        private Game r7G2 = new Game();
        private Game r7G3 = new Game();
        private Game r7G4 = new Game();
        private Game r7G5 = new Game();
        private Game r7G6 = new Game();
        private Game r7G7 = new Game();
        private Game r7G8 = new Game();
        private Game r7G9 = new Game();
        private Game r7G10 = new Game();
        private Game r7G11 = new Game();
        private Game r7G12 = new Game();
        private Game r7G13 = new Game();
        private Game r7G14 = new Game();
        private Game r7G15 = new Game();
        private Game r7G16 = new Game();
        private Game r7G17 = new Game();
        private Game r7G18 = new Game();
        private Game r7G19 = new Game();
        private Game r7G20 = new Game();
        private Game r7G21 = new Game();
        private Game r7G22 = new Game();
        private Game r7G23 = new Game();
        private Game r7G24 = new Game();
        private Game r7G25 = new Game();
        private Game r7G26 = new Game();
        private Game r7G27 = new Game();
        private Game r7G28 = new Game();
        private Game r7G29 = new Game();
        private Game r7G30 = new Game();
        private Game r7G31 = new Game();
        private Game r7G32 = new Game();
        /// <summary>
        /// Round six has 2^5 = 32 slots, one for every game index 0 to 31 that Repository can
        /// return for that round.
        /// </summary>
        private Game r6G1 = new Game();
        private Game r6G2 = new Game();
        private Game r6G3 = new Game();
        private Game r6G4 = new Game();
        private Game r6G5 = new Game();
        private Game r6G6 = new Game();
        private Game r6G7 = new Game();
        private Game r6G8 = new Game();
        private Game r6G9 = new Game();
        private Game r6G10 = new Game();
        private Game r6G11 = new Game();
        private Game r6G12 = new Game();
        private Game r6G13 = new Game();
        private Game r6G14 = new Game();
        private Game r6G15 = new Game();
        private Game r6G16 = new Game();
        private Game r6G17 = new Game();
        private Game r6G18 = new Game();
        private Game r6G19 = new Game();
        private Game r6G20 = new Game();
        private Game r6G21 = new Game();
        private Game r6G22 = new Game();
        private Game r6G23 = new Game();
        private Game r6G24 = new Game();
        private Game r6G25 = new Game();
        private Game r6G26 = new Game();
        private Game r6G27 = new Game();
        private Game r6G28 = new Game();
        private Game r6G29 = new Game();
        private Game r6G30 = new Game();
        private Game r6G31 = new Game();
        private Game r6G32 = new Game();
        /// <summary>
        /// Round five has 2^4 = 16 slots.
        /// </summary>
        private Game r5G1 = new Game();
        private Game r5G2 = new Game();
        private Game r5G3 = new Game();
        private Game r5G4 = new Game();
        private Game r5G5 = new Game();
        private Game r5G6 = new Game();
        private Game r5G7 = new Game();
        private Game r5G8 = new Game();
        private Game r5G9 = new Game();
        private Game r5G10 = new Game();
        private Game r5G11 = new Game();
        private Game r5G12 = new Game();
        private Game r5G13 = new Game();
        private Game r5G14 = new Game();
        private Game r5G15 = new Game();
        private Game r5G16 = new Game();
        /// <summary>
        /// Round four has 2^3 = 8 slots.
        /// </summary>
        private Game r4G1 = new Game();
        private Game r4G2 = new Game();
        private Game r4G3 = new Game();
        private Game r4G4 = new Game();
        private Game r4G5 = new Game();
        private Game r4G6 = new Game();
        private Game r4G7 = new Game();
        private Game r4G8 = new Game();
        /// <summary>
        /// Round three has 2^2 = 4 slots.
        /// </summary>
        private Game r3G1 = new Game();
        private Game r3G2 = new Game();
        private Game r3G3 = new Game();
        private Game r3G4 = new Game();
        /// <summary>
        /// Round two has two slots, and their winners meet in R1G1.
        /// </summary>
        private Game r2G1 = new Game();
        private Game r2G2 = new Game();
        /// <summary>
        /// The single final game. Its two scores decide the Champion text after round 1 is loaded.
        /// </summary>
        private Game r1G1 = new Game();
        /// <summary>
        /// Titles for each round, taken from BracketInfo.GetRoundNames in index order (index 0
        /// gives Round1). Rounds beyond the year's count are set to empty so titles from a larger
        /// year do not stay on screen.
        /// </summary>
        private string round7 = string.Empty;
        private string round6 = string.Empty;
        private string round5 = string.Empty;
        private string round4 = string.Empty;
        private string round3 = string.Empty;
        private string round2 = string.Empty;
        private string round1 = string.Empty;

        /// <summary>
        /// Both constructors assign this command, and it runs ExecuteLoadBracketCommand.
        /// </summary>
        public Command LoadBracketCommand { get; set; }
        public Command LoadTeamBirthCommand { get; set; }

        /// <summary>
        /// The second constructor sets this. Replacing it before running the command makes the next
        /// load fetch a different year.
        /// </summary>
        public TourneyYear TourneyYear
        {
            get { return tourneyYear; }
            set { SetProperty(ref tourneyYear, value); }
        }

        /// <summary>
        /// Written only by the loaders. They clear it when resetting slots and set it again once
        /// the final has a score.
        /// </summary>
        public String Champion
        {
            get { return champion; }
            set { SetProperty(ref champion, value); }
        }

        /// <summary>
        /// Written by reflection as "Region" followed by a running number, so its name matches the
        /// pattern built in the loader.
        /// </summary>
        public String Region1
        {
            get { return region1; }
            set { SetProperty(ref region1, value); }
        }

        public String Region2
        {
            get { return region2; }
            set { SetProperty(ref region2, value); }
        }

        public String Region3
        {
            get { return region3; }
            set { SetProperty(ref region3, value); }
        }

        public String Region4
        {
            get { return region4; }
            set { SetProperty(ref region4, value); }
        }

        /// <summary>
        /// Like every game slot, this property is read and written by name through reflection as
        /// well as by bindings. The setter swaps in the whole Game object through SetProperty
        /// rather than changing its fields.
        /// </summary>
        public Game R7G1
        {
            get { return r7G1; }
            set { SetProperty(ref r7G1, value); }
        }

        public Game R7G2
        {
            get { return r7G2; }
            set { SetProperty(ref r7G2, value); }
        }

        public Game R7G3
        {
            get { return r7G3; }
            set { SetProperty(ref r7G3, value); }
        }

        public Game R7G4
        {
            get { return r7G4; }
            set { SetProperty(ref r7G4, value); }
        }

        public Game R7G5
        {
            get { return r7G5; }
            set { SetProperty(ref r7G5, value); }
        }

        public Game R7G6
        {
            get { return r7G6; }
            set { SetProperty(ref r7G6, value); }
        }

        public Game R7G7
        {
            get { return r7G7; }
            set { SetProperty(ref r7G7, value); }
        }

        public Game R7G8
        {
            get { return r7G8; }
            set { SetProperty(ref r7G8, value); }
        }

        public Game R7G9
        {
            get { return r7G9; }
            set { SetProperty(ref r7G9, value); }
        }

        public Game R7G10
        {
            get { return r7G10; }
            set { SetProperty(ref r7G10, value); }
        }

        public Game R7G11
        {
            get { return r7G11; }
            set { SetProperty(ref r7G11, value); }
        }

        public Game R7G12
        {
            get { return r7G12; }
            set { SetProperty(ref r7G12, value); }
        }

        public Game R7G13
        {
            get { return r7G13; }
            set { SetProperty(ref r7G13, value); }
        }

        public Game R7G14
        {
            get { return r7G14; }
            set { SetProperty(ref r7G14, value); }
        }

        public Game R7G15
        {
            get { return r7G15; }
            set { SetProperty(ref r7G15, value); }
        }

        public Game R7G16
        {
            get { return r7G16; }
            set { SetProperty(ref r7G16, value); }
        }

        public Game R7G17
        {
            get { return r7G17; }
            set { SetProperty(ref r7G17, value); }
        }

        public Game R7G18
        {
            get { return r7G18; }
            set { SetProperty(ref r7G18, value); }
        }

        public Game R7G19
        {
            get { return r7G19; }
            set { SetProperty(ref r7G19, value); }
        }

        public Game R7G20
        {
            get { return r7G20; }
            set { SetProperty(ref r7G20, value); }
        }

        public Game R7G21
        {
            get { return r7G21; }
            set { SetProperty(ref r7G21, value); }
        }

        public Game R7G22
        {
            get { return r7G22; }
            set { SetProperty(ref r7G22, value); }
        }

        public Game R7G23
        {
            get { return r7G23; }
            set { SetProperty(ref r7G23, value); }
        }

        public Game R7G24
        {
            get { return r7G24; }
            set { SetProperty(ref r7G24, value); }
        }

        public Game R7G25
        {
            get { return r7G25; }
            set { SetProperty(ref r7G25, value); }
        }

        public Game R7G26
        {
            get { return r7G26; }
            set { SetProperty(ref r7G26, value); }
        }

        public Game R7G27
        {
            get { return r7G27; }
            set { SetProperty(ref r7G27, value); }
        }

        public Game R7G28
        {
            get { return r7G28; }
            set { SetProperty(ref r7G28, value); }
        }

        public Game R7G29
        {
            get { return r7G29; }
            set { SetProperty(ref r7G29, value); }
        }

        public Game R7G30
        {
            get { return r7G30; }
            set { SetProperty(ref r7G30, value); }
        }

        public Game R7G31
        {
            get { return r7G31; }
            set { SetProperty(ref r7G31, value); }
        }

        public Game R7G32
        {
            get { return r7G32; }
            set { SetProperty(ref r7G32, value); }
        }

        /// <summary>
        /// Round-six slots follow the same pattern as round seven; the loader fills "R6G{n}" for
        /// RoundGameIdx n-1.
        /// </summary>
        public Game R6G1
        {
            get { return r6G1; }
            set { SetProperty(ref r6G1, value); }
        }

        public Game R6G2
        {
            get { return r6G2; }
            set { SetProperty(ref r6G2, value); }
        }

        public Game R6G3
        {
            get { return r6G3; }
            set { SetProperty(ref r6G3, value); }
        }

        public Game R6G4
        {
            get { return r6G4; }
            set { SetProperty(ref r6G4, value); }
        }

        public Game R6G5
        {
            get { return r6G5; }
            set { SetProperty(ref r6G5, value); }
        }

        public Game R6G6
        {
            get { return r6G6; }
            set { SetProperty(ref r6G6, value); }
        }

        public Game R6G7
        {
            get { return r6G7; }
            set { SetProperty(ref r6G7, value); }
        }

        public Game R6G8
        {
            get { return r6G8; }
            set { SetProperty(ref r6G8, value); }
        }

        public Game R6G9
        {
            get { return r6G9; }
            set { SetProperty(ref r6G9, value); }
        }

        public Game R6G10
        {
            get { return r6G10; }
            set { SetProperty(ref r6G10, value); }
        }

        public Game R6G11
        {
            get { return r6G11; }
            set { SetProperty(ref r6G11, value); }
        }

        public Game R6G12
        {
            get { return r6G12; }
            set { SetProperty(ref r6G12, value); }
        }

        public Game R6G13
        {
            get { return r6G13; }
            set { SetProperty(ref r6G13, value); }
        }

        public Game R6G14
        {
            get { return r6G14; }
            set { SetProperty(ref r6G14, value); }
        }

        public Game R6G15
        {
            get { return r6G15; }
            set { SetProperty(ref r6G15, value); }
        }

        public Game R6G16
        {
            get { return r6G16; }
            set { SetProperty(ref r6G16, value); }
        }

        public Game R6G17
        {
            get { return r6G17; }
            set { SetProperty(ref r6G17, value); }
        }

        public Game R6G18
        {
            get { return r6G18; }
            set { SetProperty(ref r6G18, value); }
        }

        public Game R6G19
        {
            get { return r6G19; }
            set { SetProperty(ref r6G19, value); }
        }

        public Game R6G20
        {
            get { return r6G20; }
            set { SetProperty(ref r6G20, value); }
        }

        public Game R6G21
        {
            get { return r6G21; }
            set { SetProperty(ref r6G21, value); }
        }

        public Game R6G22
        {
            get { return r6G22; }
            set { SetProperty(ref r6G22, value); }
        }

        public Game R6G23
        {
            get { return r6G23; }
            set { SetProperty(ref r6G23, value); }
        }

        public Game R6G24
        {
            get { return r6G24; }
            set { SetProperty(ref r6G24, value); }
        }

        public Game R6G25
        {
            get { return r6G25; }
            set { SetProperty(ref r6G25, value); }
        }

        public Game R6G26
        {
            get { return r6G26; }
            set { SetProperty(ref r6G26, value); }
        }

        public Game R6G27
        {
            get { return r6G27; }
            set { SetProperty(ref r6G27, value); }
        }

        public Game R6G28
        {
            get { return r6G28; }
            set { SetProperty(ref r6G28, value); }
        }

        public Game R6G29
        {
            get { return r6G29; }
            set { SetProperty(ref r6G29, value); }
        }

        public Game R6G30
        {
            get { return r6G30; }
            set { SetProperty(ref r6G30, value); }
        }

        public Game R6G31
        {
            get { return r6G31; }
            set { SetProperty(ref r6G31, value); }
        }

        public Game R6G32
        {
            get { return r6G32; }
            set { SetProperty(ref r6G32, value); }
        }

        /// <summary>
        /// Round-five slots, indexed 1 to 16 for RoundGameIdx 0 to 15.
        /// </summary>
        public Game R5G1
        {
            get { return r5G1; }
            set { SetProperty(ref r5G1, value); }
        }

        public Game R5G2
        {
            get { return r5G2; }
            set { SetProperty(ref r5G2, value); }
        }

        public Game R5G3
        {
            get { return r5G3; }
            set { SetProperty(ref r5G3, value); }
        }

        public Game R5G4
        {
            get { return r5G4; }
            set { SetProperty(ref r5G4, value); }
        }

        public Game R5G5
        {
            get { return r5G5; }
            set { SetProperty(ref r5G5, value); }
        }

        public Game R5G6
        {
            get { return r5G6; }
            set { SetProperty(ref r5G6, value); }
        }

        public Game R5G7
        {
            get { return r5G7; }
            set { SetProperty(ref r5G7, value); }
        }

        public Game R5G8
        {
            get { return r5G8; }
            set { SetProperty(ref r5G8, value); }
        }

        public Game R5G9
        {
            get { return r5G9; }
            set { SetProperty(ref r5G9, value); }
        }

        public Game R5G10
        {
            get { return r5G10; }
            set { SetProperty(ref r5G10, value); }
        }

        public Game R5G11
        {
            get { return r5G11; }
            set { SetProperty(ref r5G11, value); }
        }

        public Game R5G12
        {
            get { return r5G12; }
            set { SetProperty(ref r5G12, value); }
        }

        public Game R5G13
        {
            get { return r5G13; }
            set { SetProperty(ref r5G13, value); }
        }

        public Game R5G14
        {
            get { return r5G14; }
            set { SetProperty(ref r5G14, value); }
        }

        public Game R5G15
        {
            get { return r5G15; }
            set { SetProperty(ref r5G15, value); }
        }

        public Game R5G16
        {
            get { return r5G16; }
            set { SetProperty(ref r5G16, value); }
        }

        /// <summary>
        /// Round-four slots, indexed 1 to 8.
        /// </summary>
        public Game R4G1
        {
            get { return r4G1; }
            set { SetProperty(ref r4G1, value); }
        }

        public Game R4G2
        {
            get { return r4G2; }
            set { SetProperty(ref r4G2, value); }
        }

        public Game R4G3
        {
            get { return r4G3; }
            set { SetProperty(ref r4G3, value); }
        }

        public Game R4G4
        {
            get { return r4G4; }
            set { SetProperty(ref r4G4, value); }
        }

        public Game R4G5
        {
            get { return r4G5; }
            set { SetProperty(ref r4G5, value); }
        }

        public Game R4G6
        {
            get { return r4G6; }
            set { SetProperty(ref r4G6, value); }
        }

        public Game R4G7
        {
            get { return r4G7; }
            set { SetProperty(ref r4G7, value); }
        }

        public Game R4G8
        {
            get { return r4G8; }
            set { SetProperty(ref r4G8, value); }
        }

        /// <summary>
        /// Round-three slots, indexed 1 to 4.
        /// </summary>
        public Game R3G1
        {
            get { return r3G1; }
            set { SetProperty(ref r3G1, value); }
        }

        public Game R3G2
        {
            get { return r3G2; }
            set { SetProperty(ref r3G2, value); }
        }

        public Game R3G3
        {
            get { return r3G3; }
            set { SetProperty(ref r3G3, value); }
        }

        public Game R3G4
        {
            get { return r3G4; }
            set { SetProperty(ref r3G4, value); }
        }

        /// <summary>
        /// Round-two slots. R2G1 feeds the first seat of R1G1 and R2G2 the second, matching the
        /// pairing used by the integrity check.
        /// </summary>
        public Game R2G1
        {
            get { return r2G1; }
            set { SetProperty(ref r2G1, value); }
        }

        public Game R2G2
        {
            get { return r2G2; }
            set { SetProperty(ref r2G2, value); }
        }

        /// <summary>
        /// Read directly, not by reflection, when the Champion is chosen after round 1 is loaded.
        /// </summary>
        public Game R1G1
        {
            get { return r1G1; }
            set { SetProperty(ref r1G1, value); }
        }

        /// <summary>
        /// Title for round seven. It is empty unless the year's round count is greater than six.
        /// </summary>
        public String Round7
        {
            get { return round7; }
            set { SetProperty(ref round7, value); }
        }

        public String Round6
        {
            get { return round6; }
            set { SetProperty(ref round6, value); }
        }

        public String Round5
        {
            get { return round5; }
            set { SetProperty(ref round5, value); }
        }

        public String Round4
        {
            get { return round4; }
            set { SetProperty(ref round4, value); }
        }

        public String Round3
        {
            get { return round3; }
            set { SetProperty(ref round3, value); }
        }

        public String Round2
        {
            get { return round2; }
            set { SetProperty(ref round2, value); }
        }

        /// <summary>
        /// Always set from roundNames[0], because every loaded year has at least a final.
        /// </summary>
        public String Round1
        {
            get { return round1; }
            set { SetProperty(ref round1, value); }
        }

        /// <summary>
        /// Used without a year argument, so TourneyYear keeps the instance created at field
        /// initialisation, and the loader reads that instance's Year.
        /// </summary>
        public BracketViewModel()
        {
            Title = "Bracket";

            // The async lambda makes the command fire and forget. Errors are caught inside
            // ExecuteLoadBracketCommand, so the command itself does not surface them.
            LoadBracketCommand = new Command(async () => await ExecuteLoadBracketCommand());
        }

        /// <summary>
        /// tourneyYear must not be null, because its Year is read at once to build the page title.
        /// </summary>
        public BracketViewModel(TourneyYear tourneyYear)
        {
            Title = tourneyYear.Year.ToString();
            // Assigned through the property, so the setter's SetProperty call runs as it does for
            // the other bindable values.
            TourneyYear = tourneyYear;
            LoadBracketCommand = new Command(async () => await ExecuteLoadBracketCommand());
        }

        /// <summary>
        /// Loads one year into the bracket. Rounds count down towards the final: round 1 is the
        /// single final game (R1G1), and round n holds up to 2^(n-1) games, capped at 32 slots for
        /// rounds 6 and 7. Any failure is written to the debug output, and IsBusy is always cleared
        /// in the finally block.
        /// </summary>
        async Task ExecuteLoadBracketCommand()
        {
            // Re-entry guard: a second execution while a load is running returns at once, so two
            // loads never interleave their slot writes.
            if (IsBusy) return;

            IsBusy = true;

            try
            {
                int maxScoringRound = 0;
                // The opening-round flag is discarded here. maxScoringRound decides which round
                // supplies region names and which later rounds are reset below.
                int maxRoundNum = BracketInfo.DetermineMaxRoundNum(TourneyYear.Year, out _, out maxScoringRound);

                string[] roundNames = BracketInfo.GetRoundNames(TourneyYear.Year);

                // The first three names are read without a count check, so GetRoundNames must
                // return at least three entries for every year.
                Round1 = roundNames[0];
                Round2 = roundNames[1];
                Round3 = roundNames[2];
                // Rounds four to seven get a title only if the year has that many rounds. For
                // example, with maxRoundNum 6, Round4 to Round6 take names[3] to names[5] and
                // Round7 becomes empty.
                if (maxRoundNum > 3)
                    Round4 = roundNames[3];
                else
                    Round4 = string.Empty;

                if (maxRoundNum > 4)
                    Round5 = roundNames[4];
                else
                    Round5 = string.Empty;

                if (maxRoundNum > 5)
                    Round6 = roundNames[5];
                else
                    Round6 = string.Empty;

                if (maxRoundNum > 6)
                    Round7 = roundNames[6];
                else
                    Round7 = string.Empty;

                // A non-empty Champion marks an earlier load. The loop further down writes only
                // the slots Repository returns, so a year with fewer games would otherwise keep
                // stale games in rounds above maxScoringRound. Those slots are therefore replaced
                // with new Game objects first.
                if (Champion.Length > 0)
                {
                    for (int round = maxScoringRound + 1; round < 8; round++)
                    {
                        // The bound 2^(round-1)+1 is exclusive, so game numbers run from 1 to
                        // 2^(round-1). For maxScoringRound 4, rounds 5, 6 and 7 reset 16, 32 and
                        // 32 slots, which is 80 in total.
                        for (int roundGameIdx = 1; roundGameIdx < (int)Math.Pow(2, round - 1) + 1; roundGameIdx++)
                        {
                            // Round seven would give 2^6 = 64 numbers, but only R7G1 to R7G32
                            // exist, so the inner loop stops at 33.
                            if (round > 6 && roundGameIdx > 32) break;

                            string property = string.Format("R{0}G{1}", round, roundGameIdx);
                            GetType().GetProperty(property).SetValue(this, new Game());
                        }
                    }

                    // Cleared so that it is set again only if this year's final turns out to have
                    // a score.
                    Champion = string.Empty;
                }

                // A new Region number is taken every time a game's region differs from the
                // previous game's. Games of one region must therefore arrive together, or a region
                // seen again later would use up a second number.
                string currentRegionName = string.Empty;
                int regionNum = 0;

                for (int round = 1; round < maxRoundNum + 1; round++)
                {
                    // Rounds are fetched one after another from 1 up to maxRoundNum, each await
                    // finishing before the next request starts.
                    List<Game> games = await Repository.GetGames(TourneyYear.Year, round);

                    foreach (Game game in games)
                    {
                        // RoundGameIdx is zero-based while slot names start at 1. For example,
                        // round 3 with RoundGameIdx 2 gives "R3G3".
                        string property = string.Format("R{0}G{1}", round, game.RoundGameIdx + 1);
                        GetType().GetProperty(property).SetValue(this, game);

                        // Regions are read only from the scoring round. Game.Region must not be
                        // null here, or Equals throws.
                        if (round == maxScoringRound && !(game.Region.Equals(currentRegionName)))
                        {
                            currentRegionName = game.Region;

                            property = string.Format("Region{0}", ++regionNum);
                            GetType().GetProperty(property).SetValue(this, currentRegionName);
                        }
                    }

                    // A positive Seed1Score is taken as the sign that the final has been played.
                    // Team1 is named only when Seed1Score is strictly greater; any other result,
                    // including equal scores, names Team2.
                    if (round == 1 && R1G1.Seed1Score > 0)
                    {
                        if (R1G1.Seed1Score > R1G1.Seed2Score)
                        {
                            Champion = R1G1.Team1.Name;
                        }
                        else
                        {
                            Champion = R1G1.Team2.Name;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing slot name or a repository error, ends the load
                // at that point. Slots already written keep their new values.
                Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Walks every year from 2020 down to 1939. For each year it loads the bracket the same way
        /// as the load command, then checks that each winner appears in the right slot of the game
        /// they advanced to. A mismatch throws, and the inner catch writes it to the debug output
        /// and moves on to the next year, so one bad year does not stop the rest.
        /// </summary>
        async Task CheckDataIntegrity()
        {
            // The outer try only wraps the year loop; errors within a year are handled by the
            // inner catch.
            try
            {
                // The loop stops once the year falls to 1938, so it makes 82 passes from 2020 down
                // to 1939.
                for (int year = 2020; year > 1938; year--)
                {
                    // Each year has its own try, so an exception from the load or from a failed
                    // check is logged and the next year proceeds.
                    try
                    {
                        int maxScoringRound = 0;
                        // Unlike the load command, this keeps openingRoundPartial, which decides
                        // how many games the earliest round holds and how they pair with the next
                        // round.
                        int maxRoundNum = BracketInfo.DetermineMaxRoundNum(year, out bool openingRoundPartial, out maxScoringRound);

                        string[] roundNames = BracketInfo.GetRoundNames(year);

                        // Titles are set the same way as in the load command, so bound views
                        // change with every year the check visits.
                        Round1 = roundNames[0];
                        Round2 = roundNames[1];
                        Round3 = roundNames[2];
                        if (maxRoundNum > 3)
                            Round4 = roundNames[3];
                        else
                            Round4 = string.Empty;

                        if (maxRoundNum > 4)
                            Round5 = roundNames[4];
                        else
                            Round5 = string.Empty;

                        if (maxRoundNum > 5)
                            Round6 = roundNames[5];
                        else
                            Round6 = string.Empty;

                        if (maxRoundNum > 6)
                            Round7 = roundNames[6];
                        else
                            Round7 = string.Empty;

                        // After the first year whose final had a score, Champion is non-empty, so
                        // the reset runs on each later year as well.
                        if (Champion.Length > 0)
                        {
                            // This reset starts at maxScoringRound itself, so that round's slots
                            // are emptied along with every round after it.
                            for (int round = maxScoringRound; round < 8; round++)
                            {
                                for (int roundGameIdx = 1; roundGameIdx < (int)Math.Pow(2, round - 1) + 1; roundGameIdx++)
                                {
                                    if (round > 6 && roundGameIdx > 32) break;

                                    string property = string.Format("R{0}G{1}", round, roundGameIdx);
                                    GetType().GetProperty(property).SetValue(this, new Game());
                                }
                            }

                            Champion = string.Empty;
                        }

                        string currentRegionName = string.Empty;
                        int regionNum = 0;

                        // The same load as in the command, but driven by the loop's year rather
                        // than TourneyYear.Year.
                        for (int round = 1; round < maxRoundNum + 1; round++)
                        {
                            List<Game> games = await Repository.GetGames(year, round);

                            foreach (Game game in games)
                            {
                                string property = string.Format("R{0}G{1}", round, game.RoundGameIdx + 1);
                                GetType().GetProperty(property).SetValue(this, game);

                                if (round == maxScoringRound && !(game.Region.Equals(currentRegionName)))
                                {
                                    currentRegionName = game.Region;

                                    property = string.Format("Region{0}", ++regionNum);
                                    GetType().GetProperty(property).SetValue(this, currentRegionName);
                                }
                            }

                            if (round == 1 && R1G1.Seed1Score > 0)
                            {
                                if (R1G1.Seed1Score > R1G1.Seed2Score)
                                {
                                    Champion = R1G1.Team1.Name;
                                }
                                else
                                {
                                    Champion = R1G1.Team2.Name;
                                }
                            }
                        }
                        // Walks from the earliest round down to round 2, comparing each game's
                        // teams with the game in round-1 that its winner moved into.
                        for (int round = maxRoundNum; round > 1; round--)
                        {
                            // A full round has 2^(round-1) games; for round 5 that is 16.
                            int gameCount = (int)Math.Pow(2,round - 1);
                            // When the opening round is only partly filled, it is checked as half
                            // size. For example, a partial round 7 gives 2^5 = 32 games.
                            if (round == maxRoundNum && openingRoundPartial)
                            {
                                gameCount = (int)Math.Pow(2, round - 2);
                            }

                            for (int gameIdx = 0; gameIdx < gameCount; gameIdx++)
                            {
                                string currentGameName = string.Format("R{0}G{1}", round, gameIdx + 1);
                                Game currentGame = (Game)GetType().GetProperty(currentGameName).GetValue(this);
                                // Only slots whose Id is positive are checked, so slots still
                                // holding a freshly created Game are passed over.
                                if (currentGame.Id > 0)
                                {
                                    // Find matching game from prior round
                                    int remainder = 0;
                                    int priorGameIdx = 0;
                                    // In a partial opening round, each game feeds the
                                    // same-numbered game of the next round, and its winner is
                                    // expected in the second seat. For example, gameIdx 5 is
                                    // compared with R{round-1}G6 on Seed2Id.
                                    if (round == maxRoundNum && openingRoundPartial)
                                    {
                                        priorGameIdx = gameIdx;
                                        remainder = 1;
                                    }
                                    else
                                    {
                                        // In full rounds, two games feed one game. DivRem gives
                                        // the target index, and the remainder gives the seat: even
                                        // indexes feed seat 1 and odd indexes feed seat 2. For
                                        // example, gameIdx 5 gives index 2 with remainder 1, so
                                        // the check is against the second seat of R{round-1}G3.
                                        priorGameIdx = Math.DivRem(gameIdx, 2, out remainder);
                                    }
                                    string priorGameName = string.Format("R{0}G{1}", round - 1, priorGameIdx + 1);
                                    Game priorGame = (Game)GetType().GetProperty(priorGameName).GetValue(this);

                                    // When seed 1 won, Seed1Id is the team that advanced, and it
                                    // must equal the id in the seat chosen by the remainder.
                                    if (currentGame.Seed1Won)
                                    {
                                        if (remainder == 0)
                                        {
                                            // The message carries the year and slot name, so the
                                            // debug output shows exactly which game failed.
                                            if (currentGame.Seed1Id != priorGame.Seed1Id) throw new Exception("Invalid game: " + year.ToString() + ":" + currentGameName);
                                        }
                                        else
                                        {
                                            if (currentGame.Seed1Id != priorGame.Seed2Id) throw new Exception("Invalid game: " + year.ToString() + ":" + currentGameName);
                                        }
                                    }
                                    else
                                    {
                                        // When seed 1 did not win, Seed2Id is compared only if
                                        // Seed2Score is positive. A game without a positive second
                                        // score passes without a check.
                                        if (currentGame.Seed2Score > 0)
                                        {
                                            if (remainder == 0)
                                            {
                                                if (currentGame.Seed2Id != priorGame.Seed1Id) throw new Exception("Invalid game: " + year.ToString() + ":" + currentGameName);
                                            }
                                            else
                                            {
                                                if (currentGame.Seed2Id != priorGame.Seed2Id) throw new Exception("Invalid game: " + year.ToString() + ":" + currentGameName);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    { Debug.WriteLine(ex); }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Cleared when the whole pass ends, whether it finished normally or an exception
                // escaped the year loop.
                IsBusy = false;
            }
        }
    }
}
