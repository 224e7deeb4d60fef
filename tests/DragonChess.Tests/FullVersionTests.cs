using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DragonChess.Tests
{
    /// <summary>The jobs behind the trial check: each test switches the store stand-in to paid and back.</summary>
    public class FullVersionTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture f;

        public FullVersionTests(GameFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void StandardChessAsBlackAgainstDragonKnightWhoMovesFirst()
        {
            Guide.IsTrialMode = false;
            try
            {
                // Options 1, 1, 1 choose standard chess, the second level (Dragon Knight) and the
                // human as Black, so the computer is player 0 and moves first.
                f.StartComputerGame(1, 1, 1);
                Assert.Equal(8, f.Board.width);
                Assert.Equal(8, f.Board.height);
                Assert.Equal("Dragon Knight", f.Chess.getPlayer(0).name);
                // This level searches two plies.
                Assert.Equal(2, ((PlayerComputer)f.Chess.getPlayer(0)).ply);
                Assert.Equal(1.5756211f, f.Chess.getPlayer(1).camera.getAngle());
                Assert.Equal(0, f.Chess.playerTurn);

                // A new 8-by-8 board gives the starting position, against which each of the
                // computer's possible first moves is replayed.
                Board start = new Board(f.Game.Content, 8, 8);

                f.Until(() => f.Chess.playerTurn == 1);

                Assert.Contains(start.getAllMovesForPlayer(0, true, true), move => f.Played(start.getPiecePositionsAsArray(), move));
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        [Fact]
        public void TwoPlayersEachMoveWithTheirOwnControllerAndCamera()
        {
            Guide.IsTrialMode = false;
            try
            {
                f.ToMainMenu();
                // Entry 0 and then entry 1 choose Dragon Chess and the two-player mode; menu 4
                // then waits for the second controller's Start.
                f.Choose(0);
                f.Choose(1);
                Assert.Equal(4, f.CurrentMenu); // Opponent Press Start
                f.Press(Keys.Space);
                Assert.Null(f.Chess); // player one's Start does not count

                // Start on controller Two joins player two and opens the game.
                f.Press(Keys.Space, 1, shift: true);

                Assert.NotNull(f.Chess);
                Assert.Equal(PlayerIndex.Two, Globals.P2Index);
                Assert.Equal("Player 2", f.Chess.getPlayer(1).name);
                Assert.NotSame(f.Chess.getPlayer(0).camera, f.Chess.getPlayer(1).camera);
                f.PlayMove(4, 8, 4, 6);
                f.Until(() => f.Chess.playerTurn == 1);
                Player black = f.Chess.getPlayer(1);
                f.Press(Keys.Down);
                // On Black's turn, controller One no longer moves Black's cursor, so it stays at
                // (4,4).
                Assert.Equal(new Vector2(4, 4), black.selectedTile); // controller One moves nothing now

                // From (4,4), three Downs reach Black's pawn on (4,1), and two Ups take it to
                // (4,3), a two-square advance.
                f.Press(Keys.Down, 1, true); // Black's camera: Down is towards row 0
                f.Press(Keys.Down, 1, true);
                f.Press(Keys.Down, 1, true);
                f.Press(Keys.A, 1, true);
                f.Press(Keys.Up, 1, true);
                f.Press(Keys.Up, 1, true);
                f.Press(Keys.A, 1, true);

                Assert.Equal((int)Globals.pieces.BlackPawn, f.Board.getTiles()[4, 3].piece);
                f.Until(() => f.Chess.playerTurn == 0);
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }
    }
}
