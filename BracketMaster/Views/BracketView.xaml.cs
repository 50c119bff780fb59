/*
 * Lays out a tournament bracket in gameGrid and lets the user page through it with buttons. Each
 * time the view's size changes, OnPageSizeChanged works out how many round columns and how many
 * games per column fit and sizes the bracket spacing. It then rebuilds the grid's rows, columns
 * and per-column StackLayouts and calls RefreshGrid. RefreshGrid fills each visible round through
 * PopulateGridForRound, from the leftmost (highest round number) to the rightmost, and then adds
 * region labels. The window position is held in leftmostRoundNum and topmostGameNum: SetFocalGame
 * derives them from FocalTeamRound and FocalTeamGameIdx, and the movement buttons change them and
 * write them back through UpdateFocalGame. Game tiles bind to paths such as "R3G5", and taps
 * either open team or comparison pages or raise GamePickChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BracketMaster.Models;
using BracketMaster.ViewModels;


namespace BracketMaster.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BracketView : ContentView
    {
        /// <summary>
        /// Its Year is read on every size change to look up the round count, scoring round and
        /// region count, so it must be set before the view is first sized.
        /// </summary>
        public TourneyYear TourneyYear;
        /// <summary>
        /// When true, columns hold GamePickView tiles whose picks raise GamePickChanged, and the
        /// champion caption reads "Your Champion". Otherwise GameView tiles are built.
        /// </summary>
        public bool ShowPickCntrl;
        public bool ShowAllGames;
        /// <summary>
        /// Zero-based game index within FocalTeamRound. SetFocalGame uses it to choose the first
        /// visible game, and the movement buttons overwrite it through UpdateFocalGame.
        /// </summary>
        public int FocalTeamGameIdx;

        /// <summary>
        /// Number of game slots in the leftmost visible column. Each column further right shows
        /// half as many per step, capped by that round's size.
        /// </summary>
        private int visibleGamesVert;
        /// <summary>
        /// Number of round columns on screen, capped at maxRoundNum during sizing.
        /// </summary>
        private int visibleGamesHorz;
        /// <summary>
        /// Base bracket height for games in the leftmost full-height column. Taller brackets in
        /// columns to the right and every top buffer are derived from it.
        /// </summary>
        private double bracketHeight;
        private double teamNameWidth;
        private double pageHeight; // The content height of the page
        /// <summary>
        /// These defaults are replaced on each size change by the values BracketInfo returns for
        /// TourneyYear.Year.
        /// </summary>
        private int maxRoundNum = 7;
        private int maxScoringRound = 6;
        private int numberOfRegions = 4;
        /// <summary>
        /// Round number of the leftmost visible column. Round numbers fall by one per column to the
        /// right, and round r holds up to 2^(r-1) games, so round 1 is the single final game.
        /// </summary>
        private int leftmostRoundNum;
        /// <summary>
        /// One-based number of the first visible game in the leftmost round. PopulateGridForRound
        /// converts it to the matching game number in each column to the right.
        /// </summary>
        private int topmostGameNum;
        /// <summary>
        /// When set, the opening round (maxRoundNum) holds 2^(maxRoundNum-2) games instead of
        /// 2^(maxRoundNum-1). Many size and numbering formulas branch on it.
        /// </summary>
        private bool openingRoundPartial = true;
        /// <summary>
        /// One StackLayout per visible column, in left-to-right order. Entry i sits in grid column
        /// i + 1 because column 0 holds the region labels. The list is rebuilt only on resize;
        /// RefreshGrid empties and refills the same layouts.
        /// </summary>
        private readonly List<StackLayout> layoutList = new List<StackLayout>();
        /// <summary>
        /// Button panel at the bottom of the rightmost column. RemoveGridChildren skips it, so it
        /// survives every refresh.
        /// </summary>
        private MovementView movementView;

        // Dimension Constants
        private const double       roundLabelHeight = 26.0;
        /// <summary>
        /// Fixed pixel sizes for the label row, the region column, the movement panel, the champion
        /// caption, the per-game padding around a bracket (vertical and horizontal), one team row
        /// and the bracket line. The layout formulas combine them.
        /// </summary>
        private const double       regionLabelWidth = 54.0;
        private const double     movementCntrlHeight = 86.0;
        private const double          champLabelHeight = 44.0;
        private const double bracketVertElementsSize = 56.0;
        private const double bracketHorzElementsSize = 80.0;
        private const double bracketNormTeamHeight = 24;
        private const double bracketLineWidth = 4.0;

        /// <summary>
        /// One-based round of the rightmost visible column. Together with FocalTeamGameIdx it
        /// selects the window SetFocalGame shows on the next resize.
        /// </summary>
        public int        FocalTeamRound = 1;
        public int VisibleGamesHorz { get { return visibleGamesHorz; } }

        /// <summary>
        /// Raised with the affected Game when the user picks a team with a positive Id in a
        /// GamePickView.
        /// </summary>
        public event EventHandler<Game> GamePickChanged;

        public BracketView ()
        {
            InitializeComponent();

            // All layout work happens in OnPageSizeChanged, so nothing is shown until the view
            // receives a size.
            SizeChanged += OnPageSizeChanged;
        }

        /// <summary>
        /// Recomputes the whole layout from the current size: columns and games that fit, then the
        /// bracket height, then the grid structure, then the contents. If not even one game fits,
        /// the grid holds only a red message and the method stops.
        /// </summary>
        private void OnPageSizeChanged(object sender, EventArgs args)
        {
            BracketView bracketView = (BracketView)sender;

            pageHeight = bracketView.Height;
            // A height below 1 means the view has not been measured yet, so the layout waits for
            // the next SizeChanged.
            if (pageHeight < 1.0)
                return;

            // Width left for the round columns after the region label column and one bracket line.
            double pageWidth  = bracketView.Width - regionLabelWidth - bracketLineWidth;            
            double remainingHeight = pageHeight - roundLabelHeight;

            // A throwaway GameView supplies the minimum game size, so every fit calculation
            // follows the minimums GameView declares.
            GameView tempGame = new GameView();            
            double gameMinHeight = tempGame.MinimumHeightRequest;
            double gameMinWidth  = tempGame.MinimumWidthRequest;

            // Calculate visibleGameHorz and visibleGameVert
            maxRoundNum     = BracketInfo.DetermineMaxRoundNum    (TourneyYear.Year, out openingRoundPartial, out maxScoringRound);
            // maxRoundNum, openingRoundPartial and maxScoringRound are refreshed on the line above
            // and numberOfRegions here, all before any count is clamped against them.
            numberOfRegions = BracketInfo.GetNumberOfRegions(TourneyYear.Year);
      
            // Columns that fit at minimum width; for example, 600 px available with 150 px games
            // gives 4.
            visibleGamesHorz = (int)(pageWidth / gameMinWidth);
            // With three or more columns the champion caption sits inside a column's top buffer,
            // so its 44 px are given back to the vertical count.
            if(visibleGamesHorz < 3)
                visibleGamesVert = (int)((remainingHeight - movementCntrlHeight ) / gameMinHeight);
            else
                visibleGamesVert = (int)((remainingHeight - movementCntrlHeight + champLabelHeight) / gameMinHeight);

            // Not enough space to display even an incomplete Bracket
            if (visibleGamesVert < 1 || visibleGamesHorz < 1)
            {
                // Both counts must be at least 1 here. Otherwise the grid is emptied and rebuilt
                // as one row and one column holding only this message.
                Label messageLabel = new Label
                {
                    Text            = "Apologies!: Not enough screen area. Rotate screen or resize window and try again. Also try using collapse header arrow button.",
                    LineBreakMode   = LineBreakMode.WordWrap,
                    TextColor       = Color.Red,
                    FontSize        = 12.0
                };

                RemoveGridRowsCols();

                RowDefinition championRow = new RowDefinition { Height = champLabelHeight };
                gameGrid.RowDefinitions.Add(championRow);

                ColumnDefinition championColumn = new ColumnDefinition { Width = pageWidth };
                gameGrid.ColumnDefinitions.Add(championColumn);

                gameGrid.Children.Add(messageLabel, 0, 0);

                return;
            }
            // A view cannot show more rounds than the bracket has.
            if(visibleGamesHorz > maxRoundNum)
                visibleGamesHorz = maxRoundNum;

            // With n columns, the leftmost one can hold at most 2^(n-1) games that all lead into
            // one game in the rightmost column.
            int maxGamesVert = (int)Math.Pow(2, visibleGamesHorz - 1);
            if (visibleGamesVert > maxGamesVert && visibleGamesHorz > 1)
                visibleGamesVert = maxGamesVert;
            else
            {
                // Less than 1 page of games vertically (may need to reduce the # of horizontal games)
                int counter = 0;
                // Finds the largest power of two not above visibleGamesVert and limits the columns
                // to that exponent. Example: 5 rows and 4 columns stop at counter 3 (5 < 8),
                // giving 4 rows and 3 columns, since 3 columns already reach 4 games. The search
                // also stops once counter reaches maxScoringRound. A single column always takes
                // this branch.
                bool loop = true;
                while (loop)
                {
                    if (visibleGamesVert < (int)Math.Pow(2, counter))
                    {
                        visibleGamesVert = (int)Math.Pow(2, (counter - 1));
                        if (visibleGamesHorz > counter)
                            visibleGamesHorz = counter; // if NOT opening round partial, this is still fine. continue the loop.                        
                        
                        loop = false;
                    } 
                    counter++;
                    if (counter >= maxScoringRound)
                        loop = false;                    
                }
            }
            // A single column with several games becomes a 2 by 2 view: two games on the left and
            // one to their right.
            if(visibleGamesHorz == 1 && visibleGamesVert > 1)
            {
                visibleGamesHorz = 2;
                visibleGamesVert = 2;
            }

            // Assign and refine Bracket and Team Heights - one goal:  prevent any horizontal scrollbar,
            // and scrap the layout and start over, if we encounter column layout(s) where size is becoming
            // smaller than the size of the actual Game View (which is set to 100% prefixed size of MinHeight
            // and Min Width.
            bool bracketReCalcNeeded = true;
            // Each pass picks a formula that spreads remainingHeight over the visible games for
            // this column count and opening-round case. If the resulting game is shorter than a
            // GameView's minimum height, it drops to one game (single column) or one fewer column,
            // re-clamps the games per column and tries again. Passes continue until the game fits
            // or no columns remain.
            while (bracketReCalcNeeded)
            {
                double sizeForOpeningRoundBuffer = 0;
                // Starting value is the bracket of a minimum-size game. The two-column
                // partial-opening case sizes its top buffer from it before bracketHeight is
                // replaced.
                bracketHeight = gameMinHeight - bracketVertElementsSize;
                if (visibleGamesHorz == 1)
                {
                    sizeForOpeningRoundBuffer = CalcBufferHeightForRound(0);
                    // Single column: the caption allowance (CalcBufferHeightForRound(0) returns 44
                    // here) and the panel are taken off, the rest is split across the games, and
                    // the per-game padding is subtracted.
                    bracketHeight = (int)((remainingHeight - movementCntrlHeight - sizeForOpeningRoundBuffer) / visibleGamesVert) - bracketVertElementsSize;
                }
                else if (visibleGamesHorz == 2 && openingRoundPartial)
                {
                    sizeForOpeningRoundBuffer = (Math.Truncate(bracketHeight * 0.5 + 2.0));
                    // Partial opening round in two columns: the height left after the panel, the
                    // top buffer, four team rows and four line widths is split between two
                    // brackets.
                    bracketHeight = (int)((remainingHeight - movementCntrlHeight - sizeForOpeningRoundBuffer - bracketNormTeamHeight * 4 - bracketLineWidth*4) / 2.0);
                }
                else if (visibleGamesHorz == 2)
                {
                    // Worked example: remainingHeight 474 gives (474 - 86 - 96 - 14) / 1.5 =
                    // 185.33, stored as 185. The checks below may replace it.
                    bracketHeight = (int)((remainingHeight - movementCntrlHeight - bracketNormTeamHeight * 4 - bracketLineWidth*3.5) / 1.5);
                    if (0.5 * bracketHeight + 2 < champLabelHeight)  // must be large enough to support championship buffer
                    {
                        // Falls back to reserving the full caption height separately from the
                        // bracket.
                        bracketHeight = (int)(remainingHeight - movementCntrlHeight - champLabelHeight - bracketNormTeamHeight * 4 - bracketLineWidth*3);
                    }
                    else if (0.5 * bracketHeight + bracketLineWidth + bracketNormTeamHeight > movementCntrlHeight) // must not have line cross without enough room to turn corner
                    {
                        // This alternative keeps a 10 px margin instead of reserving the movement
                        // panel height.
                        bracketHeight = (int)((remainingHeight - 10.0 - bracketNormTeamHeight * 4 - bracketLineWidth*4) / 2.0);
                    }
                }
                else if (visibleGamesHorz == 3 && openingRoundPartial) // Since gameHorz can only = 3 if maxRoundNum > 3
                {
                    bracketHeight = (int)((remainingHeight - movementCntrlHeight - 2 * bracketNormTeamHeight * 4 - bracketLineWidth*7.5) / 3.5);
                }
                else if (visibleGamesHorz == 3)
                {
                    // Each of visibleGamesVert games needs two team rows and two line widths, and
                    // the rest is divided by visibleGamesVert + 0.5. Example: 474 px with 4 rows
                    // gives (474 - 192 - 32) / 4.5 = 55.
                    bracketHeight = (int)((remainingHeight - 2 * visibleGamesVert * bracketNormTeamHeight - 2 * visibleGamesVert * bracketLineWidth) / (0.5 + visibleGamesVert));
                }
                else if (openingRoundPartial)
                {
                    bracketHeight = (int)((remainingHeight - bracketNormTeamHeight - 2 * visibleGamesVert * bracketNormTeamHeight - 2 * visibleGamesVert * bracketLineWidth) / (0.5 + visibleGamesVert));
                }
                else
                {
                    // Four or more full-bracket columns use the same per-game deduction but divide
                    // by visibleGamesVert alone.
                    bracketHeight = (int)((remainingHeight - 2 * visibleGamesVert * bracketNormTeamHeight - 2 * visibleGamesVert * bracketLineWidth) / visibleGamesVert);
                }
                if(bracketHeight + bracketVertElementsSize < gameMinHeight)
                {
                    if (visibleGamesHorz == 1 && visibleGamesVert > 1)
                        visibleGamesVert = 1;
                    else if (--visibleGamesHorz == 0)
                        bracketReCalcNeeded = false;

                    // At zero columns, 2^-1 truncates to 0, but the visibleGamesHorz > 1 test
                    // leaves the rows alone, and the check below then shows the message.
                    maxGamesVert = (int)Math.Pow(2, visibleGamesHorz - 1);
                    if (visibleGamesVert > maxGamesVert && visibleGamesHorz > 1)
                        visibleGamesVert = maxGamesVert;
                }
                else                
                    bracketReCalcNeeded = false;                
            }
            // Shrinking may leave no columns, in which case the grid shows the same message as
            // above.
            if (visibleGamesVert < 1 || visibleGamesHorz < 1)
            {
                Label messageLabel = new Label
                {
                    Text = "Apologies!: Not enough screen area. Rotate screen or resize window and try again.Also try using collapse header arrow button.",
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.Red,
                    FontSize = 12.0
                };

                RemoveGridRowsCols();

                RowDefinition championRow = new RowDefinition { Height = champLabelHeight };
                gameGrid.RowDefinitions.Add(championRow);

                ColumnDefinition championColumn = new ColumnDefinition { Width = pageWidth };
                gameGrid.ColumnDefinitions.Add(championColumn);

                gameGrid.Children.Add(messageLabel, 0, 0);

                return;
            }
            // For example, 73 becomes 72, so half a bracket is a whole number of pixels.
            this.bracketHeight = (int)(bracketHeight / 2.0) * 2; // makes bracket for even # so it is a nice even split
            // Each column gets an equal share of the width less 80 px of fixed elements; for
            // example, 546 px over 3 columns gives 182 - 80 = 102 for team names.
            teamNameWidth  = (int) (pageWidth / visibleGamesHorz) - bracketHorzElementsSize;

            // SetFocalGame needs the final column and row counts, and it must run before
            // RefreshGrid so that leftmostRoundNum and topmostGameNum are valid.
            SetFocalGame();
            RemoveGridRowsCols();

            // Recreate Grid Row Definitions 
            RowDefinition roundLabelRow = new RowDefinition {Height = roundLabelHeight};
            // Row 0 holds the round labels; row 1 holds every column's game stack and the region
            // labels.
            gameGrid.RowDefinitions.Add(roundLabelRow);

            RowDefinition bracketRow = new RowDefinition {Height = remainingHeight};
            gameGrid.RowDefinitions.Add(bracketRow);

            ColumnDefinition regionColumn = new ColumnDefinition { Width = regionLabelWidth};
            gameGrid.ColumnDefinitions.Add(regionColumn);

            // Column 0 is the region label column, followed by one equal column per visible round.
            for (int i = visibleGamesHorz; i > 0; i--)
            {
                ColumnDefinition roundColumn = new ColumnDefinition { Width = teamNameWidth + bracketHorzElementsSize };
                gameGrid.ColumnDefinitions.Add(roundColumn);
            }

            // Connect Layouts to Grid
            for (int i = 0; i < visibleGamesHorz; i++)
            {
                StackLayout gameListLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical, 
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0, 0, 0, 0),
                    Spacing = 0
                };
                // Layout i goes to grid column i + 1, row 1, matching PopulateGridForRound's
                // lookup by leftRoundNum - roundNum.
                layoutList.Add(gameListLayout);

                gameGrid.Children.Add(gameListLayout, i + 1, 1);
            }

            // Add Back-end Control View for Champion Round
            movementView = new MovementView
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.EndAndExpand
            };

            // PopulateGridForRound inserts games above the panel, and RemoveGridChildren leaves
            // the panel in place.
            layoutList[visibleGamesHorz - 1].Children.Add(movementView);
            // Each resize creates a new panel and subscribes to its events; the previous panel
            // leaves the grid together with its layout in RemoveGridRowsCols.
            movementView.UpClicked += MovementView_OnMoveUpButton;
            movementView.DownClicked += MovementView_OnMoveDownButton;
            movementView.LeftClicked += MovementView_OnMoveLeftButton;
            movementView.RightClicked += MovementView_OnMoveRightButton;

            RefreshGrid();
        }

        /// <summary>
        /// Fills one round's column: its round label, top buffer and optional champion caption,
        /// then the visible games with spacers between them. For the rightmost column it also sets
        /// the movement buttons' enabled state. The offset d = leftRoundNum - roundNum, this
        /// column's distance from the leftmost, drives every formula below.
        /// </summary>
        private void PopulateGridForRound(int roundNum, int leftRoundNum, int topGameNum)
        {
            // Label View
            Binding roundLabelBinding = new Binding($"Round{roundNum}");
            // The label text comes from the binding context path "Round{n}", for example "Round3".
            var roundLabel =  new Label
            {
                FontSize = 16,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            roundLabel.SetBinding(Label.TextProperty, roundLabelBinding);

            // The leftmost round lands in column 1, and each lower round number moves one column
            // to the right.
            gameGrid.Children.Add(roundLabel, leftRoundNum - roundNum + 1, 0);

            StackLayout gameListLayout = layoutList[leftRoundNum - roundNum];
            // counter is the insertion index: children go in at the front in order, so the
            // movement panel already at the end stays below the games.
            int counter = 0;

            // Calculate Buffer at top of Round
            double bufferHeight = 0;

            // The top buffer grows with the column's offset (see CalcBufferHeightForRound). When a
            // partial opening round is leftmost, the other columns count their offset one less
            // because that opening column is compact.
            if (openingRoundPartial)
            {
                if (leftRoundNum == maxRoundNum && roundNum == maxRoundNum) // differs from normal calc for which round type has seed3,4 vs 1,2
                {
                    if (visibleGamesVert == 1)
                    {
                        bufferHeight = CalcBufferHeightForRound(1);
                    }
                    else
                    {
                        // With several opening games stacked, the buffer gains half of
                        // bracketHeight less one team row.
                        bufferHeight = CalcBufferHeightForRound(1) + (bracketHeight - bracketNormTeamHeight) / 2;
                    }
                }
                else if(leftRoundNum == maxRoundNum)
                {
                    bufferHeight = CalcBufferHeightForRound(leftRoundNum - roundNum - 1);
                }
                else
                {
                    bufferHeight = CalcBufferHeightForRound(leftRoundNum - roundNum);
                }
            }
            else
            {
                bufferHeight = CalcBufferHeightForRound(leftRoundNum - roundNum);
            }

            // Add Championship Buffer and Champion for 1st (left most) round
            if (roundNum == 1)
            {
                // The buffer is split around the caption: half above it, then the "Your
                // Champion"/"National Champion" label and the bound champion name, then the other
                // half as the normal buffer. For example, 144 gives two 50 px spacers. Below 44 px
                // the caption is omitted and the full buffer is used.
                double buffer = (bufferHeight - champLabelHeight) / 2.0;
                if (buffer >= 0)
                {
                    bufferHeight = buffer;
                    BoxView champLabelBuffer = new BoxView() {HeightRequest = bufferHeight, VerticalOptions = LayoutOptions.Start};
                    gameListLayout.Children.Insert(counter++, champLabelBuffer);

                    var championText = string.Empty;
                    if (ShowPickCntrl)
                        championText = "Your Champion";
                    else
                        championText = "National Champion";
                    Label championLabel = new Label
                    {
                        FontSize = 16,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Start,
                        Text = championText,
                        TextColor = Color.Black,
                        LineBreakMode = LineBreakMode.TailTruncation

                    };

                    Label roundOneLabel = new Label
                    {
                        FontSize = 16,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Start,
                        TextColor = Color.DarkGreen,
                        LineBreakMode = LineBreakMode.TailTruncation
                    };


                    // The champion's name comes from the "Champion" path on the binding context.
                    Binding champLabelBinding = new Binding("Champion");
                    roundOneLabel.SetBinding(Label.TextProperty, champLabelBinding);


                    gameListLayout.Children.Insert(counter++, championLabel);
                    gameListLayout.Children.Insert(counter++, roundOneLabel);
                }
            }

            // On all rounds but the right most - add Buffer at top of Round
            BoxView boxView = new BoxView() {HeightRequest = bufferHeight,VerticalOptions = LayoutOptions.Start};
            // Inserted after any caption, so for round 1 this is the lower half of the split
            // buffer.
            gameListLayout.Children.Insert(counter++, boxView);

            // The bracket height handed to every game in this column.
            double gameBracketHeight = bracketHeight;
            int gameNum = topGameNum;

            #region Calc GameBracketHeight & GameNum for Opening Round opt
            // A column d steps right spans 2^d team rows, 2^(d-1) base brackets and 2^d - 1 gaps
            // of 4 px; for example, d = 1 with bracketHeight 40 gives 48 + 40 + 4 = 92. Its first
            // game is topGameNum / 2^d + 1, so leftmost game 9 maps to game 5. With a partial
            // opening round leftmost, that column gets a one-row bracket and the exponents use d -
            // 1.
            if(openingRoundPartial)
            {
                if (leftRoundNum == maxRoundNum && roundNum == maxRoundNum )
                {
                    gameBracketHeight = bracketNormTeamHeight;
                }
                else if (leftRoundNum == maxRoundNum && roundNum == maxRoundNum-1)
                {
                    gameBracketHeight = bracketHeight;
                }
                else if (leftRoundNum == maxRoundNum)
                {                    
                    gameBracketHeight = bracketNormTeamHeight * Math.Pow(2, leftRoundNum - roundNum - 1) + bracketHeight * Math.Pow(2, leftRoundNum - roundNum - 2) + ((Math.Pow(2, leftRoundNum-roundNum-1) -1.0) * 4);
                    if (topGameNum > 1)
                        gameNum = (topGameNum / (int)Math.Pow(2, leftRoundNum - roundNum - 1)) + 1;
                }
                else if (leftRoundNum - roundNum > 0)
                {                    
                    gameBracketHeight = bracketNormTeamHeight * Math.Pow(2, leftRoundNum - roundNum) + bracketHeight * Math.Pow(2, leftRoundNum - roundNum - 1) + ((Math.Pow(2, leftRoundNum - roundNum) - 1.0) * 4);
                    if (topGameNum > 1)
                        gameNum = (topGameNum / (int)Math.Pow(2, leftRoundNum - roundNum)) + 1;
                }
            }
            else if (leftRoundNum - roundNum > 0)
            {
                gameBracketHeight = bracketNormTeamHeight * Math.Pow(2, leftRoundNum - roundNum) + bracketHeight * Math.Pow(2, leftRoundNum - roundNum - 1) + ((Math.Pow(2, leftRoundNum - roundNum) - 1.0) * 4);
                if (topGameNum > 1)
                    gameNum = (topGameNum / (int)Math.Pow(2, leftRoundNum - roundNum)) + 1;
            }
            #endregion


            // Games drawn here: visibleGamesVert halved per step (d - 1 steps with a partial
            // opening round leftmost), capped by the round's size. Example: 8 rows, d = 2, round 3
            // gives min(2, 4) = 2.
            int maxGamesInRound = visibleGamesVert;
            int leftRoundMaxGameInRounds = (int)Math.Pow(2, maxRoundNum - 1);
            if (openingRoundPartial)
                leftRoundMaxGameInRounds = (int)Math.Pow(2, maxRoundNum - 2);

            if (roundNum != maxRoundNum)
            {
                if (leftRoundNum == maxRoundNum && openingRoundPartial)
                    maxGamesInRound = visibleGamesVert / (int)Math.Pow(2, leftRoundNum - roundNum - 1);
                else
                    maxGamesInRound = visibleGamesVert / (int)Math.Pow(2, leftRoundNum - roundNum);

                leftRoundMaxGameInRounds = (int)Math.Pow(2, roundNum - 1);
            }
            if (maxGamesInRound > leftRoundMaxGameInRounds)
                maxGamesInRound = leftRoundMaxGameInRounds;

            // Before every game but the first, a spacer is inserted if its height is positive. In
            // compact opening games it is bracketHeight less one team row; further right it is the
            // column's bracket less two team rows plus 2 px per extra step. The first full-height
            // column gets none.
            for (int i = gameNum; i < maxGamesInRound + gameNum; i++)
            {
                if (i != gameNum)
                {
                    double vertLineHeight = 0;
                    if (openingRoundPartial)
                    {
                        if (leftRoundNum == maxRoundNum)
                        { 
                            if (roundNum == maxRoundNum)
                                vertLineHeight = bracketHeight - bracketNormTeamHeight;
                            else if (leftRoundNum - roundNum - 1 > 0)
                                vertLineHeight = gameBracketHeight - (bracketNormTeamHeight*2) + (leftRoundNum - roundNum - 1) * 0.5 * 4;
                        }
                        else if(leftRoundNum - roundNum > 0)
                            vertLineHeight = gameBracketHeight - (bracketNormTeamHeight * 2) + (leftRoundNum - roundNum - 1) * 0.5 * 4;
                    }
                    else if (leftRoundNum - roundNum > 0)
                        vertLineHeight = gameBracketHeight - (bracketNormTeamHeight * 2) + (leftRoundNum - roundNum - 1) * 0.5 * 4;

                    if (vertLineHeight > 0)
                    {
                        BoxView vertLine = new BoxView() {HeightRequest = vertLineHeight, VerticalOptions = LayoutOptions.Start};
                        gameListLayout.Children.Insert(counter++, vertLine);
                    }
                }

                // Both tile kinds get the same bracket height and name width and bind Game to a
                // path such as "R3G5". They show the game only for rounds below maxScoringRound;
                // pick tiles also wire the pick events.
                if (ShowPickCntrl)
                {
                    GamePickView gameView = new GamePickView
                    {
                        BracketHeight = gameBracketHeight,
                        TeamNameWidth = teamNameWidth,
                        VerticalOptions = LayoutOptions.Start
                    };
                    gameView.Seed1Tapped += GamePickView_Seed1Tapped;
                    gameView.Seed2Tapped += GamePickView_Seed2Tapped;
                    gameView.Seed1Picked += GamePickView_Seed1Picked;
                    gameView.Seed2Picked += GamePickView_Seed2Picked;
                    
                    if(roundNum < maxScoringRound)
                        gameView.ShowGame = true;
                    
                    Binding gameViewBinding = new Binding($"R{roundNum}G{i}");
                    gameView.SetBinding(GamePickView.GameProperty, gameViewBinding);
                    gameListLayout.Children.Insert(counter++, gameView);
                }
                else
                {
                    GameView gameView = new GameView
                    {
                        BracketHeight = gameBracketHeight,
                        TeamNameWidth = teamNameWidth,
                        VerticalOptions = LayoutOptions.Start
                    };
                    gameView.Seed1Tapped += GameView_Seed1Tapped;
                    gameView.Seed2Tapped += GameView_Seed2Tapped;
                    
                    if(roundNum < maxScoringRound)
                        gameView.ShowGame = true;
                    
                    Binding gameViewBinding = new Binding($"R{roundNum}G{i}");
                    gameView.SetBinding(GameView.GameProperty, gameViewBinding);
                    gameListLayout.Children.Insert(counter++, gameView);
                }
            }

            // This branch runs for the rightmost column, the last one RefreshGrid draws. Right is
            // off when the rightmost round is 1, Left when the opening round is leftmost, and Up
            // at game 1. Down is off when another page would pass the leftmost round's game count,
            // for example 25 + 8 > 32.
            if(leftRoundNum - visibleGamesHorz == roundNum - 1)  // If this is the rightmost round, place control buttons for movement
            {
                // Right Button
                if (leftRoundNum <= visibleGamesHorz)
                    movementView.RightIsEnabled = false;
                else
                    movementView.RightIsEnabled = true;

                // Left Button
                if (leftRoundNum == maxRoundNum)
                    movementView.LeftIsEnabled = false;
                else
                    movementView.LeftIsEnabled = true;

                // Up Button
                if (topmostGameNum == 1)
                    movementView.UpIsEnabled = false;
                else
                    movementView.UpIsEnabled = true;

                // Down Button
                int maxGameInRounds = (int)Math.Pow(2, leftmostRoundNum - 1);
                if (openingRoundPartial && leftmostRoundNum == maxRoundNum)
                    maxGameInRounds = (int)Math.Pow(2, leftmostRoundNum - 2);

                if (topmostGameNum + visibleGamesVert > maxGameInRounds)
                    movementView.DownIsEnabled = false;
                else
                    movementView.DownIsEnabled = true;
            }
        }

        /// <summary>
        /// Empties the columns (keeping their StackLayouts and the panel), then draws each visible
        /// round from leftmostRoundNum toward the right, then adds region labels. It depends on
        /// OnPageSizeChanged having built layoutList and movementView.
        /// </summary>
        public void RefreshGrid()
        {
            RemoveGridChildren();

            for (int i = leftmostRoundNum; i > leftmostRoundNum - visibleGamesHorz; i--)            
                PopulateGridForRound(i, leftmostRoundNum, topmostGameNum);

            PlaceRegionLabels();
        }

        /// <summary>
        /// Turns FocalTeamRound and FocalTeamGameIdx into leftmostRoundNum and topmostGameNum, with
        /// the focal round as the rightmost column. The index is rounded down to a page start, then
        /// mapped left one round at a time by n to 2n - 1. Example: 8 rows, 3 columns, focal round
        /// 3, index 3, full bracket gives leftmost round 5; 8 / 2 / 2 = 2 games per page, then 3,
        /// 5, 9.
        /// </summary>
        public void SetFocalGame()
        {
            // The default position is moved so that maxScoringRound becomes the leftmost column,
            // before clamping to maxRoundNum.
            if (FocalTeamRound == maxScoringRound && FocalTeamGameIdx == 0)
            {
                FocalTeamRound = maxScoringRound - visibleGamesHorz + 1;
            }
            int rightMostRoundNum = FocalTeamRound;
            leftmostRoundNum = rightMostRoundNum + visibleGamesHorz - 1;
            if (leftmostRoundNum > maxRoundNum)
                leftmostRoundNum = maxRoundNum;

            int gamesInLeftMostRound = visibleGamesVert;
            if (openingRoundPartial)
            {
                // A partial opening round has as many games as the round after it, so stepping
                // into it does not halve the count.
                for (int round = FocalTeamRound; (round < leftmostRoundNum && round < maxRoundNum - 1); round++)
                    gamesInLeftMostRound = gamesInLeftMostRound / 2;
            }
            else
            {
                for (int round = FocalTeamRound; round < leftmostRoundNum; round++)
                    gamesInLeftMostRound = gamesInLeftMostRound / 2;
            }
            // Integer division rounds the index down to a multiple of the page size, and + 1 makes
            // it one-based.
            topmostGameNum = FocalTeamGameIdx / gamesInLeftMostRound * gamesInLeftMostRound + 1;

            if (topmostGameNum > 1)
            {
                if (openingRoundPartial)
                {
                    for (int round = FocalTeamRound; ( round < leftmostRoundNum && round < maxRoundNum-1 ); round++)
                        topmostGameNum = topmostGameNum * 2 - 1;
                }
                else
                {
                    for (int round = FocalTeamRound; round < leftmostRoundNum; round++)
                        topmostGameNum = topmostGameNum * 2 - 1;
                }
            }
        }

        /// <summary>
        /// Returns the blank height above a column's first game for a given distance from the
        /// leftmost column. Offset 0 gets only the caption allowance, offset 1 gets half a bracket
        /// plus 2, and offset k gets (2^(k-1) - 1) team rows plus 2^(k-2) brackets plus one line
        /// width. One column adds 44 px; two columns add only what half a bracket falls short of
        /// 44. Example: bracketHeight 40, three columns, offset 2 gives 24 + 40 + 4 = 68.
        /// </summary>
        private double CalcBufferHeightForRound(int columnOffset)
        {            
            double bufferHeight = 0;
            double champLabel = 0;
            if (visibleGamesHorz == 1)
            {
                champLabel = champLabelHeight;
            }
            else if (visibleGamesHorz == 2)
            {
                double champBuffer = (Math.Truncate(bracketHeight * 0.5 + 2.0));
                if (champBuffer < champLabelHeight)
                {
                    champLabel = champLabelHeight - champBuffer;
                }
            }
             
            if (columnOffset == 0)
                bufferHeight = champLabel;
            else if (columnOffset == 1)
                bufferHeight = (Math.Truncate(bracketHeight * 0.5 + 2.0 + champLabel));
            else if (columnOffset > 1)                
                bufferHeight = Math.Truncate((Math.Pow(2, columnOffset - 1) - 1.0) * bracketNormTeamHeight + Math.Pow(2, columnOffset - 2) * bracketHeight + bracketLineWidth + champLabel);

            return bufferHeight;
        }

        /// <summary>
        /// Builds a one-column Grid in cell (0,1) with rotated region names, skipped when the
        /// leftmost round is below 3. regionsShown is rows times regions divided by the leftmost
        /// round's games (at least 1), and the first region is topmostGameNum divided by
        /// gamesPerRegion, rounded up. Example: 32 games, 4 regions, 8 rows, topmost 9 gives one
        /// region bound to "Region2".
        /// </summary>
        private void PlaceRegionLabels()
        {
            if (leftmostRoundNum < 3)
                return;

            int leftRoundMaxGameInRounds = (int)Math.Pow(2, maxRoundNum - 1);
            if (openingRoundPartial)
                leftRoundMaxGameInRounds = (int)Math.Pow(2, maxRoundNum - 2);
            if(leftmostRoundNum < maxRoundNum)
                leftRoundMaxGameInRounds = (int)Math.Pow(2, leftmostRoundNum - 1);

            int regionsShown = (visibleGamesVert * numberOfRegions) / leftRoundMaxGameInRounds;
            if (regionsShown < 1)
                regionsShown = 1;
            int gamesPerRegion = leftRoundMaxGameInRounds / numberOfRegions;
            int regionStart = (topmostGameNum + gamesPerRegion - 1) / gamesPerRegion;


            // Add Layout To Blank Column
            Grid regionLayout = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 0
            };            

            ColumnDefinition bracketColumn = new ColumnDefinition { Width = regionLabelWidth };
            regionLayout.ColumnDefinitions.Add(bracketColumn);

            // Assign 1st bracket Row to match curly lines of a normal bracket
            int regionCounter = 0;
            // The first row repeats the offset-0 buffer so the labels start below the same top
            // space as the leftmost column.
            double rowHeight = CalcBufferHeightForRound(0);
            if (rowHeight > 0)
            {
                RowDefinition regionRow = new RowDefinition { Height = rowHeight };
                regionLayout.RowDefinitions.Add(regionRow);
                regionCounter++;
            }

            for (int i = regionStart; i < regionStart + regionsShown; i++)
            {
                // Between regions, a 2 px black BoxView in its own row marks the boundary. Each
                // region row is its games' full height less that 2 px.
                if (i > regionStart)
                {
                    RowDefinition lineRow = new RowDefinition { Height = bracketLineWidth * 0.5 };
                    regionLayout.RowDefinitions.Add(lineRow);
                    
                    BoxView vertLine = new BoxView() { HeightRequest = bracketLineWidth * 0.5, Color = Color.Black };
                    regionLayout.Children.Add(vertLine, 0, regionCounter++);
                }

                RowDefinition regionRow = new RowDefinition
                {
                    Height = (bracketHeight + bracketVertElementsSize) * (visibleGamesVert / regionsShown) - bracketLineWidth*0.5
                };
                regionLayout.RowDefinitions.Add(regionRow);

                Label regionLabel = new Label
                {
                    FontSize = 14,
                    Style =  (Style)Application.Current.Resources["LabelFontCondRes"],
                    TextColor = Color.Black,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Rotation = 270,
                    AnchorX = 0.5,
                    AnchorY = 0.5
                };
                Binding regionLabelBinding = new Binding($"Region{i}");
                regionLabel.SetBinding(Label.TextProperty, regionLabelBinding);

                regionLayout.Children.Add(regionLabel, 0, regionCounter++);
            }

            gameGrid.Children.Add(regionLayout, 0, 1);
        }

        /// <summary>
        /// Clears content but keeps the grid structure: stacks lose everything except the
        /// MovementView, while the round labels and region grid are removed outright. The loop runs
        /// over a reversed copy of the children, so removing inside it is allowed.
        /// </summary>
        private void RemoveGridChildren()
        {
            foreach (View child in gameGrid.Children.Reverse())
            {
                if (child.GetType() == typeof(StackLayout))
                {
                    foreach (View nestChild in ((StackLayout)child).Children.Reverse())
                    {                        
                        if (nestChild.GetType() != typeof(MovementView))
                            ((StackLayout)child).Children.Remove(nestChild);
                    }
                }
                else
                {
                    // IN CASE VERTICAL LINES WERE ADDED IN GRID
                    gameGrid.Children.Remove(child);
                }
            }
        }

        /// <summary>
        /// Full reset before a rebuild: removes every grid child, forgets the column stacks and
        /// drops the rows. Columns are removed only when at least one row existed.
        /// </summary>
        private void RemoveGridRowsCols()
        {
            // Remove All Children
            foreach (View child in gameGrid.Children.Reverse())
            {
                gameGrid.Children.Remove(child);
            }
            layoutList.Clear();

            // Remove All Rows, including the single row and column of the not-enough-area message
            if (gameGrid.RowDefinitions.Count > 0)
            {
                foreach (RowDefinition rowDef in gameGrid.RowDefinitions.Reverse())
                {
                    gameGrid.RowDefinitions.Remove(rowDef);
                }
                // Remove All Columns
                foreach (ColumnDefinition colDef in gameGrid.ColumnDefinitions.Reverse())
                {
                    gameGrid.ColumnDefinitions.Remove(colDef);
                }
            }
        }
            

        /// <summary>
        /// Moves up one page of visibleGamesVert games (for example, 9 becomes 1 with 8 rows),
        /// saves the new focal values and redraws.
        /// </summary>
        private void MovementView_OnMoveUpButton(object sender, EventArgs args)
        {
            if (topmostGameNum > 1)
            {
                topmostGameNum -= visibleGamesVert;
                UpdateFocalGame();
                RefreshGrid();
            }
        }

        /// <summary>
        /// Moves down only while the next page starts within the leftmost round. With 32 games and
        /// 8 rows, 17 moves to 25, but 25 cannot move.
        /// </summary>
        private void MovementView_OnMoveDownButton(object sender, EventArgs args)
        {
            int maxGameInRounds = (int)Math.Pow(2, maxRoundNum - 1);
            if (openingRoundPartial)
                maxGameInRounds = (int)Math.Pow(2, maxRoundNum - 2);
            if (leftmostRoundNum < maxRoundNum)
                maxGameInRounds = (int)Math.Pow(2, leftmostRoundNum - 1);

            if (topmostGameNum + visibleGamesVert <= maxGameInRounds)
            {
                topmostGameNum += visibleGamesVert;
                UpdateFocalGame();                
                RefreshGrid();
            }
        }

        /// <summary>
        /// Adds the next higher round on the left, and the first game maps by n to 2n - 1 (for
        /// example, 5 becomes 9). Entering a partial opening round skips that mapping because its
        /// numbering matches the round after it.
        /// </summary>
        private void MovementView_OnMoveLeftButton(object sender, EventArgs args)
        {
            if (leftmostRoundNum < maxRoundNum)
            {
                leftmostRoundNum++;
                if (topmostGameNum > 1)
                {
                    if (!openingRoundPartial || leftmostRoundNum != maxRoundNum)
                        topmostGameNum = topmostGameNum * 2 - 1;
                }
                UpdateFocalGame();
                RefreshGrid();
            }
        }

        /// <summary>
        /// Drops the leftmost round while more rounds exist than columns. The first game becomes
        /// ((n - 1) / rows / 2) * rows + 1; with 8 rows, 17 becomes 9 and 9 becomes 1. This mapping
        /// is skipped when leaving a partial opening round.
        /// </summary>
        private void MovementView_OnMoveRightButton(object sender, EventArgs args)
        {
            if (leftmostRoundNum > visibleGamesHorz)
            {
                leftmostRoundNum--;
                if (topmostGameNum > 1)
                {
                    if (!openingRoundPartial || leftmostRoundNum != maxRoundNum - 1)
                        topmostGameNum = ((topmostGameNum - 1) / visibleGamesVert / 2) * visibleGamesVert + 1;
                }
                UpdateFocalGame();
                RefreshGrid();
            }
        }
        
        /// <summary>
        /// Writes the window back as the rightmost round and a game index so a later resize can
        /// restore it through SetFocalGame. For a first game n above 1, the index is n / 2^(columns
        /// - 1) (for example, 9 with 3 columns gives 2), or uses columns - 2 when a partial opening
        /// round is leftmost.
        /// </summary>
        private void UpdateFocalGame()
        {
            FocalTeamRound = leftmostRoundNum - visibleGamesHorz + 1;
            FocalTeamGameIdx = topmostGameNum - 1;

            if (topmostGameNum > 1)
            {
                if (!openingRoundPartial || leftmostRoundNum != maxRoundNum)
                {
                    if(visibleGamesHorz > 1)
                    {
                        FocalTeamGameIdx = topmostGameNum / (int)Math.Pow(2, visibleGamesHorz - 1);
                    }
                }
                else
                {
                    if (visibleGamesHorz > 2)
                    {
                        FocalTeamGameIdx = topmostGameNum / (int)Math.Pow(2, visibleGamesHorz - 2);
                    }

                }
            }
        }

        /// <summary>
        /// Opens TeamBracketPage for team 1 when it has a positive Id. If Seed1NameShortOrig is
        /// non-empty, the page gets the ShallowCopy result with NameShort set to that name instead
        /// of Team1 itself.
        /// </summary>
        private async void GameView_Seed1Tapped(object sender, EventArgs args)
        {
            GameView tappedView = sender as GameView;
            if (tappedView == null) return;

            if (tappedView?.Game.Team1.Id > 0)
            {
                TourneyYear tourneyYear = new TourneyYear {Year = tappedView.Game.Year};

                if (tappedView.Game.Seed1NameShortOrig.Length > 0)
                {
                    tourneyYear.Team = tappedView.Game.Team1.ShallowCopy();
                    tourneyYear.Team.NameShort = tappedView.Game.Seed1NameShortOrig;
                }
                else
                {
                    tourneyYear.Team = tappedView.Game.Team1;
                }

                await Navigation.PushAsync(new TeamBracketPage(tourneyYear));
            }
        }

        /// <summary>
        /// Same as the team 1 handler, for team 2 and Seed2NameShortOrig.
        /// </summary>
        private async void GameView_Seed2Tapped(object sender, EventArgs args)
        {
            GameView tappedView = sender as GameView;
            if (tappedView == null) return;

            if (tappedView?.Game.Team2.Id > 0)
            {
                TourneyYear tourneyYear = new TourneyYear {Year = tappedView.Game.Year};

                if (tappedView.Game.Seed2NameShortOrig.Length > 0)
                {
                    tourneyYear.Team = tappedView.Game.Team2.ShallowCopy();
                    tourneyYear.Team.NameShort = tappedView.Game.Seed2NameShortOrig;
                }
                else
                {
                    tourneyYear.Team = tappedView.Game.Team2;
                }

                await Navigation.PushAsync(new TeamBracketPage(tourneyYear));
            }
        }

        /// <summary>
        /// In pick mode, a tap with both teams present opens a TeamComparisonPage for the game.
        /// With only team 1 present, it opens that team's bracket page like the GameView handler.
        /// </summary>
        private async void GamePickView_Seed1Tapped(object sender, EventArgs args)
        {
            GamePickView tappedView = sender as GamePickView;
            if (tappedView == null) return;

            if (tappedView?.Game.Team1.Id > 0)
            {
                if (tappedView.Game.Team2.Id > 0)
                {
                    await Navigation.PushAsync(new TeamComparisonPage(new TeamComparisonViewModel(tappedView.Game)));
                }
                else
                {
                    TourneyYear tourneyYear = new TourneyYear { Year = tappedView.Game.Year };

                    if (tappedView.Game.Seed1NameShortOrig.Length > 0)
                    {
                        tourneyYear.Team = tappedView.Game.Team1.ShallowCopy();
                        tourneyYear.Team.NameShort = tappedView.Game.Seed1NameShortOrig;
                    }
                    else
                    {
                        tourneyYear.Team = tappedView.Game.Team1;
                    }

                    await Navigation.PushAsync(new TeamBracketPage(tourneyYear));
                }
            }
        }

        /// <summary>
        /// Mirrors the team 1 pick tap: a comparison page when both teams are present, otherwise
        /// team 2's bracket page.
        /// </summary>
        private async void GamePickView_Seed2Tapped(object sender, EventArgs args)
        {
            GamePickView tappedView = sender as GamePickView;
            if (tappedView == null) return;

            if (tappedView?.Game.Team2.Id > 0)
            {
                if (tappedView.Game.Team1.Id > 0)
                {
                    await Navigation.PushAsync(new TeamComparisonPage(new TeamComparisonViewModel(tappedView.Game)));
                }
                else
                {
                    TourneyYear tourneyYear = new TourneyYear { Year = tappedView.Game.Year };

                    if (tappedView.Game.Seed2NameShortOrig.Length > 0)
                    {
                        tourneyYear.Team = tappedView.Game.Team2.ShallowCopy();
                        tourneyYear.Team.NameShort = tappedView.Game.Seed2NameShortOrig;
                    }
                    else
                    {
                        tourneyYear.Team = tappedView.Game.Team2;
                    }

                    await Navigation.PushAsync(new TeamBracketPage(tourneyYear));
                }
            }
        }

        /// <summary>
        /// Forwards the pick to GamePickChanged only when team 1 has a positive Id.
        /// </summary>
        private void GamePickView_Seed1Picked(object sender, EventArgs e)
        {
            GamePickView tappedView = sender as GamePickView;
            if (tappedView == null) return;

            if (tappedView?.Game.Team1.Id > 0)
            {
                GamePickChanged?.Invoke(this, tappedView.Game);
            }
        }
        /// <summary>
        /// Forwards the pick to GamePickChanged only when team 2 has a positive Id.
        /// </summary>
        private void GamePickView_Seed2Picked(object sender, EventArgs e)
        {
            GamePickView tappedView = sender as GamePickView;
            if (tappedView == null) return;

            if (tappedView?.Game.Team2.Id > 0)
            { 
                GamePickChanged?.Invoke(this, tappedView.Game);
            }
        }

    }
}
