/*
 * Tests promotion, checkmate and stalemate. Each constructor starts a new Dragon Chess match on
 * the trial options; the test then rearranges the tiles directly and plays the deciding move with
 * the simulated controller.
 */
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DragonChess.Tests
{
    /// <summary>Promotion and the end of the game, on the dragon board against Dragon Squire.</summary>
    public class EndgameTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture f;

        public EndgameTests(GameFixture fixture)
        {
            f = fixture;
            f.StartComputerGame(0, 0, 0);
        }

        [Fact]
        public void HumanPawnPromotesThroughTheMenuAndTheComputersPawnBecomesAQueen()
        {
            // This puts a white pawn one step from Black's back row, with the square ahead of it
            // emptied.
            f.Put(5, 1, Globals.pieces.WhitePawn);
            f.Board.getTiles()[5, 0].piece = -1;
            // With White's queen on (10,9), this capture lands on White's back row, so Black's
            // pawn promotes.
            f.Put(11, 8, Globals.pieces.BlackPawn); // can take a queen on the last row
            f.Put(10, 9, Globals.pieces.WhiteQueen);

            f.PlayMove(5, 1, 5, 0);
            f.Until(() => GameFixture.Get<PromotionMenu>(f.Game, "promoMenu") != null);
            Assert.Equal(new[] { "Queen", "Knight", "Dragon", "Rook", "Bishop" },
                GameFixture.Get<string[]>(GameFixture.Get<PromotionMenu>(f.Game, "promoMenu"), "options"));
            // Down and then A choose the second option, Knight.
            f.Press(Keys.Down, Keys.A);

            Assert.False(Globals.promotion);
            Assert.Equal((int)Globals.pieces.WhiteKnight, f.Board.getTiles()[5, 0].piece);
            // The computer's pawn becomes a queen without any menu, so promotion stays off.
            f.AfterComputerMove(1, out _);
            Assert.Equal((int)Globals.pieces.BlackQueen, f.Board.getTiles()[10, 9].piece);
            Assert.False(Globals.promotion);
        }

        [Fact]
        public void CheckmateEndsTheGameNamingTheWinnerAndAGoesBackToPressStart()
        {
            f.ClearBoard();
            // Black's king on (7,0) is boxed in by its own pawns on row 1, so the rook's move
            // along column 4 to the back row is mate.
            f.Put(7, 0, Globals.pieces.BlackKing);
            foreach (int x in new[] { 6, 7, 8 })
                f.Put(x, 1, Globals.pieces.BlackPawn);
            f.Put(7, 9, Globals.pieces.WhiteKing);
            f.Put(4, 9, Globals.pieces.WhiteRook);

            f.PlayMove(4, 9, 4, 0);
            // Chess is still read below, so the held button must not dismiss the game-over screen.
            f.Hold(Keys.A, Keys.LeftShift); // the second controller's A is held as the game ends
            f.Until(() => GameFixture.Get<GameOver>(f.Game, "gameOver") != null);
            f.Frames(2);
            f.Hold();
            f.Frames(2);

            Assert.Equal("CHECK", f.Chess.playerMessage[1]);
            Assert.Equal("White Wins", GameFixture.Get<string[]>(GameFixture.Get<GameOver>(f.Game, "gameOver"), "options")[1]);
            // Controller One's A then leaves the match.
            f.Press(Keys.A);
            Assert.Null(f.Chess);
            f.Frames(2);
            Assert.True(f.PressStartOn);
        }

        [Fact]
        public void NoLegalMoveWithoutCheckIsAStalemate()
        {
            f.ClearBoard();
            // Black's king on (3,0) has the missing tiles (2,0) and (2,1) beside it. The queen's
            // move to (5,1) covers (4,1) and (3,1) along row 1 and (4,0) on the diagonal, but
            // leaves the king unattacked.
            f.Put(3, 0, Globals.pieces.BlackKing);
            f.Put(7, 9, Globals.pieces.WhiteKing);
            f.Put(5, 5, Globals.pieces.WhiteQueen);

            f.PlayMove(5, 5, 5, 1);
            f.Until(() => GameFixture.Get<GameOver>(f.Game, "gameOver") != null);

            // A winner of -1 means neither player won.
            Assert.Equal(-1, f.Chess.playerWinner);
            Assert.Equal("Stalemate", GameFixture.Get<string[]>(GameFixture.Get<GameOver>(f.Game, "gameOver"), "options")[1]);
        }
    }
}
