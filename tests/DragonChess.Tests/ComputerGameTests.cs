/*
 * Plays Dragon Chess against the computer through the fixture's simulated controllers, with the
 * human as player 0 and the computer as player 1. All tests in the class share one running game.
 * Each test's constructor walks back through the menus and starts a fresh match, so every test
 * begins from the opening position. The tests move the cursor and pieces with held keys, then read
 * the game's private state by reflection to check the tiles, the camera and the computer's worker
 * threads.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DragonChess.Tests
{
    /// <summary>Dragon Chess against the computer (Dragon Squire, playing White), as the trial allows.</summary>
    public class ComputerGameTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture f;

        public ComputerGameTests(GameFixture fixture)
        {
            f = fixture;
            // The zeros pick the first entry of each menu: Dragon Chess, the computer's first
            // level (Dragon Squire), and the side that moves first for the human.
            f.StartComputerGame(0, 0, 0);
        }

        /// <summary>
        /// Calls the private getCameraState to learn which of the four camera quarters, 0 to 3, the
        /// cursor keys follow; a new game starts in quarter 3.
        /// </summary>
        private int Quarter => (int)typeof(ChessGame).GetMethod("getCameraState", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f.Chess, null);

        [Fact]
        public void DragonBoardHumanMovesAndTheComputerAnswersLegally()
        {
            Tile[,] tiles = f.Board.getTiles();
            Assert.Equal(16, f.Board.width);
            Assert.Equal(10, f.Board.height);
            // Each of the six columns is paired with each of the six rows, so all four missing
            // 3-by-3 corners of the 16-by-10 board are checked, 36 tiles in all.
            foreach (int x in new[] { 0, 1, 2, 13, 14, 15 })
                foreach (int y in new[] { 0, 1, 2, 7, 8, 9 })
                    Assert.Null(tiles[x, y]);
            foreach (int x in new[] { 3, 12 })
            {
                // The dragons stand on columns 3 and 12, the outermost columns that reach the back
                // rows: Black's on row 0 and White's on row 9.
                Assert.Equal((int)Globals.pieces.BlackDragon, tiles[x, 0].piece);
                Assert.Equal((int)Globals.pieces.WhiteDragon, tiles[x, 9].piece);
            }
            Assert.Equal("Player 1", f.Chess.getPlayer(0).name);
            Assert.Equal("Dragon Squire", f.Chess.getPlayer(1).name);

            f.PlayMove(4, 8, 4, 6);
            // Waits for player 1's turn, snapshots the board and its legal moves, then waits until
            // its move has finished animating.
            int[,] before = f.AfterComputerMove(1, out LinkedList<Move> legal);

            Assert.Equal((int)Globals.pieces.WhitePawn, tiles[4, 6].piece);
            // Played applies a candidate move to the snapshot and compares every square, so this
            // passes only if the board matches one of the computer's legal moves.
            Assert.Contains(legal, move => f.Played(before, move));
        }

        [Fact]
        public void CursorMovesByCameraQuarterWrapsAndSkipsMissingCorners()
        {
            Player human = f.Chess.getPlayer(0);
            Assert.Equal(3, Quarter);
            Vector2 start = human.selectedTile;
            f.Press(Keys.Down);
            Assert.Equal(start + new Vector2(0, 1), human.selectedTile);
            f.CursorTo(human, 0, 3);
            f.Press(Keys.Up);
            // From (0,3), Up passes the missing rows 2 to 0, wraps past the missing rows 9 to 7,
            // and lands on row 6.
            Assert.Equal(new Vector2(0, 6), human.selectedTile); // over the missing corner and round the edge
            f.Press(Keys.Right);
            // In this quarter Right lowers X, so from column 0 the cursor wraps to 15.
            Assert.Equal(new Vector2(15, 6), human.selectedTile); // round the edge

            // Holding L turns the camera through quarters 2, 1 and 0; in each, Down should move by
            // the matching entry of down, for example -X in quarter 2.
            int[] quarters = { 2, 1, 0 };
            Vector2[] down = { new Vector2(-1, 0), new Vector2(0, -1), new Vector2(1, 0) };
            for (int i = 0; i < quarters.Length; i++)
            {
                f.Hold(Keys.L);
                f.Until(() => Quarter == quarters[i]);
                // The stick is released before Down is pressed, so the held L does not go on
                // turning the camera.
                f.Hold();
                f.Frames(2);
                Vector2 before = human.selectedTile;
                f.Press(Keys.Down);
                Assert.Equal(before + down[i], human.selectedTile);
                if (quarters[i] == 1)
                {
                    // Black's side: Left is -X and Down is -Y, and the missing corners are skipped the same way.
                    for (int j = 0; j < 20 && human.selectedTile.X != 3; j++)
                        f.Press(Keys.Left);
                    for (int j = 0; j < 20 && human.selectedTile.Y != 1; j++)
                        f.Press(Keys.Down);
                    Assert.Equal(new Vector2(3, 1), human.selectedTile);
                    f.Press(Keys.Left);
                    // From (3,1), Left passes the missing columns 2 to 0, wraps past 15 to 13, and
                    // stops at 12.
                    Assert.Equal(new Vector2(12, 1), human.selectedTile);
                    // Up adds to Y here and leaves the cursor on (12,5). In quarter 0, Down adds
                    // to X, and from (12,1) it would reach the missing tile (13,1) and skip it,
                    // failing the one-step check.
                    f.Press(Keys.Up, Keys.Up, Keys.Up, Keys.Up);
                }
            }
            // R, the right-stick click, returns the camera to quarter 3.
            f.Press(Keys.R);
            Assert.Equal(3, Quarter);
        }

        [Fact]
        public void CameraOrbitsLiftsZoomsWithinBoundsResetsAndXSwitchesTheView()
        {
            CameraManager camera = f.Chess.getPlayer(0).camera;
            float angle = camera.getAngle();
            // J pushes the right stick left, which raises the orbit angle.
            f.Hold(Keys.J);
            f.Frames(3);
            Assert.True(camera.getAngle() > angle);
            f.Hold(Keys.I);
            f.Frames(150);
            Assert.Equal(2000, camera.getCameraPosition().Y);
            f.Hold(Keys.K);
            f.Frames(150);
            Assert.Equal(75, camera.getCameraPosition().Y);
            // Z, the left trigger, widens the radius to about 1800, and C, the right trigger,
            // narrows it to about 100.
            f.Hold(Keys.Z);
            f.Frames(80);
            float radius = GameFixture.Get<float>(camera, "radius");
            Assert.InRange(radius, 1800, 1811);
            f.Hold(Keys.C);
            f.Frames(200);
            radius = GameFixture.Get<float>(camera, "radius");
            Assert.InRange(radius, 89, 100);
            f.Press(Keys.R);
            Assert.Equal(4.7166986f, camera.getAngle());

            Assert.True(f.Chess.getPlayer(0).centerBoard);
            f.Press(Keys.X);
            Assert.False(f.Chess.getPlayer(0).centerBoard);
            Vector2 tile = f.Chess.getPlayer(0).selectedTile;
            // With the board off centre, sX follows the cursor column: at X 4 it is -400 + 800 -
            // 50 = 350.
            Assert.Equal(-100 * tile.X + 50 * 16 - 50, f.Game.sX); // the view follows the cursor
            f.Press(Keys.X);
            Assert.True(f.Chess.getPlayer(0).centerBoard);
            Assert.Equal(0, f.Game.sX);
        }

        [Fact]
        public void HoverPreviewsPickLocksBDropsAndAMovesWithAHopAndACapture()
        {
            // This black pawn stands diagonally ahead of the white pawn on (4,8), which gives that
            // pawn a capture.
            f.Put(5, 7, Globals.pieces.BlackPawn);
            Player human = f.Chess.getPlayer(0);
            f.Press(Keys.B);
            f.CursorTo(human, 4, 8);
            Assert.Equal("White Pawn", GameFixture.Get<string>(f.Game, "selectedTile"));
            // While only hovering, the destinations are the one-step, the two-step and the capture
            // squares.
            Assert.Equal(new[] { new Vector2(4, 7), new Vector2(4, 6), new Vector2(5, 7) }, f.Chess.getDestinations());
            Assert.False(Globals.holdPose);
            // A picks the pawn up and turns holdPose on; B puts it down again.
            f.Press(Keys.A);
            Assert.True(Globals.holdPose);
            f.Press(Keys.B);
            Assert.False(Globals.holdPose); // back to the preview colour

            f.Press(Keys.A);
            f.CursorTo(human, 5, 7);
            // Picking the pawn again and choosing (5,7) captures the black pawn.
            f.Press(Keys.A);
            f.Frames(20);

            Assert.True(human.animating);
            // Twenty frames into the move, the piece is still animating above the board.
            Assert.True(GameFixture.Get<float>(human.animation, "pz") > 0); // drawn in the air, a third of the way
            Assert.Equal("Black Pawn", GameFixture.Get<ModelPieceManager>(f.Game, "pieceManager").getName(Globals.pieceTaken));
            // The captured pawn fills the first slot of White's prison.
            Assert.Equal((int)Globals.pieces.BlackPawn, f.Board.whitePrison[0]);
            f.Until(() => f.Chess.playerTurn == 1);
            Assert.Equal("THINKING", f.Chess.playerMessage[1]);
        }

        [Fact]
        public void CastlingMovesTheKingTwoSquaresAndTheRookBesideIt()
        {
            // Emptying columns 8 to 10 of row 9 clears the way between White's king on column 7
            // and its rook on column 11.
            foreach (int x in new[] { 8, 9, 10 })
                f.Board.getTiles()[x, 9].piece = -1;

            f.PlayMove(7, 9, 9, 9);
            f.Until(() => f.Chess.playerTurn == 1);

            Tile[,] tiles = f.Board.getTiles();
            Assert.Equal((int)Globals.pieces.WhiteKing, tiles[9, 9].piece);
            // The rook lands on column 8, the square the king crossed, and its own square on
            // column 11 is left empty.
            Assert.Equal((int)Globals.pieces.WhiteRook, tiles[8, 9].piece);
            Assert.Equal(-1, tiles[11, 9].piece);
        }

        [Fact]
        public void StartPausesOnlyThePausingPlayerResumesBuyNowIsRefusedAndQuitGoesToPressStart()
        {
            // Space is Start: it pauses the game and records controller One as the player who
            // paused.
            f.Press(Keys.Space);
            Assert.True(f.Chess.gamePaused);
            Assert.Equal(0, Globals.playerWhoPaused);
            // B on controller Two is ignored, because only the player who paused may resume.
            f.Press(Keys.B, 1, shift: true);
            Assert.True(f.Chess.gamePaused);
            f.Press(Keys.B);
            Assert.False(f.Chess.gamePaused);

            f.Frames(35);
            f.Press(Keys.Space);
            Assert.True(f.Chess.gamePaused);
            f.Press(Keys.Down);
            string shown = GameFixture.Console(() => f.Press(Keys.A));
            Assert.Contains("Please Sign In", shown);
            Assert.True(f.Chess.gamePaused);
            // Down to Quit Game and then A ends the match at once; the press-start screen shows
            // after two more frames.
            f.Press(Keys.Down, Keys.A);

            Assert.Null(f.Chess);
            f.Frames(2);
            Assert.True(f.PressStartOn);
        }

        [Fact]
        public void ComputerDealsTheMovesToThreeWorkersOnTheirOwnThreadsAndPlaysTheBestScore()
        {
            f.PlayMove(4, 8, 4, 6);
            f.Until(() => f.Chess.playerTurn == 1);
            int[,] before = f.Board.getPiecePositionsAsArray();
            PlayerComputer computer = (PlayerComputer)f.Chess.getPlayer(1);
            // The ai array exists only while the computer is thinking, so its appearance marks the
            // start of the search.
            f.Until(() => computer.ai != null);
            AI2[] workers = computer.ai;

            // The game loop is not stepped: the workers finish on their own threads.
            for (int i = 0; i < 500 && workers.Any(w => w.movesChecked != w.totalMoves); i++)
                Thread.Sleep(10);
            // The three workers split player 1's legal moves, and their counts differ by at most
            // one: 20 moves would split as 7, 7 and 6.
            Assert.Equal(3, workers.Length);
            Assert.Equal(f.Board.getAllMovesForPlayer(1, true, false).Count, workers.Sum(w => w.totalMoves));
            Assert.All(workers, w => Assert.InRange(w.totalMoves, workers.Min(o => o.totalMoves), workers.Min(o => o.totalMoves) + 1));
            // At this level each worker searches one ply.
            Assert.All(workers, w => Assert.Equal(1, GameFixture.Get<int>(w, "ply")));
            // The expected move is the top score among workers that found a move; on equal scores,
            // First takes the earliest worker.
            AI2 best = workers.Where(w => w.getBestMove() != null).OrderByDescending(w => w.getBestScore()).First();
            Move chosen = best.getBestMove();

            // ai returning to null marks the end of the computer's turn.
            f.Until(() => computer.ai == null);

            Assert.True(f.Played(before, chosen));
        }
    }
}
