/*
 * Checks the chess rules of Board, the search board AIBoard, AI2's scoring and the camera classes
 * through xUnit facts, each building its own position from the shared fixture's content. Most
 * facts place a few pieces on an otherwise emptied 8×8 or 16×10 board with Setup, then ask for
 * destinations or play moves with movePiece, and compare square sets so that order does not
 * matter. The AIBoard facts either play a line of moves and undo it all, or compare AIBoard's own
 * check filtering with Board's move list for the same position. Non-public members are read
 * through GameFixture.Get or reflection, so renaming those fields or getCameraState breaks these
 * tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;
using P = DragonChess.Globals.pieces;

namespace DragonChess.Tests
{
    /// <summary>The rules the jobs rest on: Board, AIBoard, AI2's evaluation and the camera.</summary>
    public class RulesTests : IClassFixture<GameFixture>
    {
        /// <summary>
        /// xUnit creates one GameFixture for the whole class and passes it to every test instance,
        /// so any change a test makes to it is seen by the tests that follow.
        /// </summary>
        private readonly GameFixture f;

        public RulesTests(GameFixture fixture)
        {
            f = fixture;
        }

        /// <summary>A board of the given size with the given pieces only, as (x, y, piece) triples.</summary>
        private Board Setup(int width, int height, params (int x, int y, P piece)[] pieces)
        {
            // The constructor lays out a full starting position, which the loop below wipes; null
            // tiles are the squares the board lacks, so they are skipped and stay off the board.
            Board board = new Board(f.Game.Content, width, height);
            foreach (Tile tile in board.getTiles())
                if (tile != null)
                    tile.piece = -1;
            // Pieces are written by tile index, bypassing movePiece; if a square is listed twice,
            // the last piece wins.
            foreach (var (x, y, piece) in pieces)
                board.getTiles()[x, y].piece = (int)piece;
            return board;
        }

        private static HashSet<Vector2> Set(params (int x, int y)[] squares)
        {
            // Vector2 compares by components, so the set matches destinations in any order, and
            // duplicates collapse.
            return new HashSet<Vector2>(squares.Select(s => new Vector2(s.x, s.y)));
        }

        private static HashSet<string> Moves(IEnumerable<Move> moves)
        {
            // Each move becomes "from>to" in Vector2's string form, so two move lists compare as
            // sets of text, ignoring order and repeats.
            return new HashSet<string>(moves.Select(m => m.from + ">" + m.to));
        }

        [Fact]
        public void EachPieceMovesByItsRulesOnBothBoards()
        {
            // On the starting 8×8 board White stands on rows 6 and 7 and moves towards row 0; each
            // pawn may step one or two squares.
            Board start = new Board(f.Game.Content, 8, 8);
            Assert.Equal(Set((0, 5), (2, 5)), start.getDestinations(1, 7).ToHashSet());
            Assert.Equal(Set((3, 5), (3, 4)), start.getDestinations(3, 6).ToHashSet());
            Assert.Equal(Set((3, 2), (3, 3)), start.getDestinations(3, 1).ToHashSet());
            Assert.Empty(start.getDestinations(0, 7)); // the rook is boxed in

            Board open = Setup(8, 8, (3, 3, P.WhiteQueen), (0, 0, P.WhiteBishop), (7, 0, P.WhiteRook), (5, 5, P.WhiteKing), (6, 4, P.BlackKnight));
            // Worked count: 7 squares along the row and 7 along the column make 14. The diagonals
            // towards (0,6) and (6,0) add 3 each. The bishop on (0,0) leaves (2,2) and (1,1), and
            // the king on (5,5) leaves only (4,4): 14+3+3+2+1 = 23.
            Assert.Equal(23, open.getDestinations(3, 3).Count); // all lines, short of the own bishop and king
            Assert.Equal(2, open.getDestinations(0, 0).Count);  // stopped by its own queen
            // Six squares left to (1,0) before the bishop on (0,0), plus seven down to (7,7), give
            // 13.
            Assert.Equal(13, open.getDestinations(7, 0).Count); // stopped by its own bishop
            // The king's eight neighbours include taking the knight on (6,4). This overload leaves
            // out (4,5) and (5,6), both knight jumps from (6,4).
            Assert.Equal(Set((4, 4), (5, 4), (6, 4), (6, 5), (4, 6), (6, 6)), // not where the knight reaches
                open.getDestinations(5, 5, open.getPiecePositionsAsArray(), true, false).ToHashSet());

            // The dragon: like a queen up to 3 squares, taking on the third, never into a missing corner.
            Board dragon = Setup(16, 10, (7, 5, P.WhiteDragon), (10, 5, P.BlackPawn), (7, 1, P.BlackPawn), (4, 1, P.BlackDragon));
            // Eight directions of three squares give 24 from (7,5). The pawn on (10,5) sits on the
            // third square and is taken, while the pawn on (7,1) is four squares away.
            LinkedList<Vector2> reach = dragon.getDestinations(7, 5);
            Assert.Equal(24, reach.Count);
            Assert.Contains(new Vector2(10, 5), reach);
            Assert.DoesNotContain(new Vector2(7, 1), reach);
            // From (4,1), beside a corner, the dragon still reaches (3,1), and every square
            // returned must be a real, non-null tile.
            LinkedList<Vector2> byCorner = dragon.getDestinations(4, 1);
            Assert.Contains(new Vector2(3, 1), byCorner);
            Assert.All(byCorner, d => Assert.NotNull(dragon.getTiles()[(int)d.X, (int)d.Y]));

            // A knight jumps over the missing corner but never lands in it.
            Board knight = Setup(16, 10, (3, 1, P.BlackKnight));
            // Of the six on-board jumps from (3,1), (1,0) and (1,2) are absent because they fall
            // in the missing corner; (2,-1) and (4,-1) are off the board.
            Assert.Equal(Set((5, 0), (5, 2), (2, 3), (4, 3)), knight.getDestinations(3, 1).ToHashSet());
        }

        [Fact]
        public void MovesThatLeaveTheOwnKingAttackedAreRemoved()
        {
            Board board = Setup(8, 8, (3, 7, P.WhiteKing), (3, 5, P.WhiteRook), (3, 0, P.BlackRook), (4, 0, P.BlackRook), (0, 0, P.BlackKing));

            // The rook on (3,0) pins the white rook on (3,5), so only its file remains, up to and
            // including taking that rook.
            Assert.Equal(Set((3, 6), (3, 4), (3, 3), (3, 2), (3, 1), (3, 0)), board.getDestinations(3, 5).ToHashSet());
            // The rook on (4,0) covers all of file 4, so (4,6) and (4,7) drop out; (3,6) stays
            // because the white rook still blocks the file.
            Assert.Equal(Set((2, 7), (2, 6), (3, 6)), board.getDestinations(3, 7, board.getPiecePositionsAsArray(), true, false).ToHashSet());
        }

        [Fact]
        public void CastlingToEitherSideOnBothBoardsIsRefusedThroughAttackOrAfterTheKingOrThatRookMoved()
        {
            Board small = Setup(8, 8, (3, 7, P.WhiteKing), (0, 7, P.WhiteRook), (7, 7, P.WhiteRook), (3, 0, P.BlackKing));
            // Superset allows for the king's ordinary steps; castling moves the king two squares,
            // to (1,7) or (5,7).
            Assert.Superset(Set((1, 7), (5, 7)), small.getDestinations(3, 7).ToHashSet());
            Board large = Setup(16, 10, (7, 9, P.WhiteKing), (4, 9, P.WhiteRook), (11, 9, P.WhiteRook),
                                        (7, 0, P.BlackKing), (4, 0, P.BlackRook), (11, 0, P.BlackRook));
            // On the 16×10 board both colours castle from file 7 to files 5 and 9, with rooks on
            // files 4 and 11.
            Assert.Superset(Set((5, 9), (9, 9)), large.getDestinations(7, 9).ToHashSet());
            Assert.Superset(Set((5, 0), (9, 0)), large.getDestinations(7, 0).ToHashSet());

            // Only the kingside run crosses file 4, so only that side is refused while the rook
            // stands there.
            small.getTiles()[4, 0].piece = (int)P.BlackRook; // attacks (4,7), which the king passes
            Assert.DoesNotContain(new Vector2(5, 7), small.getDestinations(3, 7));
            Assert.Contains(new Vector2(1, 7), small.getDestinations(3, 7));
            small.getTiles()[4, 0].piece = -1;

            // The rook moves out and back, leaving the same position, yet kingside castling is
            // then refused, so the right follows the moves made rather than the squares; queenside
            // is unaffected.
            small.movePiece(new Move(new Vector2(7, 7), new Vector2(7, 6)));
            small.movePiece(new Move(new Vector2(7, 6), new Vector2(7, 7)));
            Assert.DoesNotContain(new Vector2(5, 7), small.getDestinations(3, 7));
            Assert.Contains(new Vector2(1, 7), small.getDestinations(3, 7));
            // Moving the king out and back refuses castling to both sides.
            large.movePiece(new Move(new Vector2(7, 0), new Vector2(7, 1)));
            large.movePiece(new Move(new Vector2(7, 1), new Vector2(7, 0)));
            Assert.DoesNotContain(new Vector2(5, 0), large.getDestinations(7, 0));
            Assert.DoesNotContain(new Vector2(9, 0), large.getDestinations(7, 0));

            small.getTiles()[0, 1].piece = (int)P.BlackRook; // takes the other rook where it stands, then leaves
            small.movePiece(new Move(new Vector2(0, 1), new Vector2(0, 7)));
            small.movePiece(new Move(new Vector2(0, 7), new Vector2(0, 1)));
            // The queenside rook is gone and (0,7) is empty, so castling towards (1,7) is no
            // longer offered.
            Assert.DoesNotContain(new Vector2(1, 7), small.getDestinations(3, 7));

            // The rook's run starts from its own square on the frame that the king's run ends.
            Animation castle = new Animation { castling = true, duration = 1000, castle = 6,
                move = new Move(new Vector2(3, 7), new Vector2(5, 7)), move2 = new Move(new Vector2(7, 7), new Vector2(4, 7)) };
            // The first call comes at 10 s. The second, 1.001 s later and just past the 1000
            // duration, must already report the rook on its own square (7,7) at height 0.
            castle.getMovingPiecePosition(new GameTime(System.TimeSpan.FromSeconds(10), System.TimeSpan.Zero));
            Assert.Equal(new Vector3(7, 7, 0), castle.getMovingPiecePosition(new GameTime(System.TimeSpan.FromSeconds(11.001), System.TimeSpan.Zero)));
        }

        [Fact]
        public void EnPassantIsOfferedForOneReplyOnlyAndRemovesThePassedPawn()
        {
            Board board = Setup(8, 8, (4, 3, P.WhitePawn), (3, 1, P.BlackPawn), (6, 1, P.BlackPawn), (3, 7, P.WhiteKing), (3, 0, P.BlackKing));
            // Black's double step from (3,1) to (3,3) lands beside the white pawn on (4,3), which
            // may then take diagonally onto the skipped square (3,2).
            board.movePiece(new Move(new Vector2(3, 1), new Vector2(3, 3)));
            Assert.Contains(new Vector2(3, 2), board.getDestinations(4, 3));
            board.movePiece(new Move(new Vector2(4, 3), new Vector2(3, 2)));
            // The capturing pawn lands on an empty square, so the passed pawn on (3,3) has to be
            // removed separately.
            Assert.Equal(-1, board.getTiles()[3, 3].piece);

            // Two other moves follow this double step before a white pawn appears on (5,3), so the
            // chance has lapsed and (6,2) is not offered.
            board.movePiece(new Move(new Vector2(6, 1), new Vector2(6, 3)));
            board.movePiece(new Move(new Vector2(3, 7), new Vector2(2, 7)));
            board.movePiece(new Move(new Vector2(3, 0), new Vector2(2, 0)));
            board.getTiles()[5, 3].piece = (int)P.WhitePawn;
            Assert.DoesNotContain(new Vector2(6, 2), board.getDestinations(5, 3));

            // Black takes en passant on the taller board, from row height - 4.
            Board large = Setup(16, 10, (5, 6, P.BlackPawn), (6, 8, P.WhitePawn), (7, 9, P.WhiteKing), (7, 0, P.BlackKing));
            // White's double step from row 8 to row 6 passes (6,7), where the black pawn from
            // (5,6) lands to take it.
            large.movePiece(new Move(new Vector2(6, 8), new Vector2(6, 6)));
            large.movePiece(new Move(new Vector2(5, 6), new Vector2(6, 7)));
            Assert.Equal(-1, large.getTiles()[6, 6].piece);
        }

        [Fact]
        public void CapturesFillThePrisonOfTheCapturingSide()
        {
            Board board = Setup(8, 8, (0, 7, P.WhiteRook), (0, 0, P.BlackQueen), (3, 7, P.WhiteKing), (5, 0, P.BlackKing), (7, 7, P.WhiteKnight));

            // whitePrison collects what White takes, so the queen captured on (0,0) fills slot 0.
            board.movePiece(new Move(new Vector2(0, 7), new Vector2(0, 0)));
            board.movePiece(new Move(new Vector2(5, 0), new Vector2(6, 0)));
            // A move to an empty square captures nothing, so slot 1 stays -1 and Black's prison
            // stays empty.
            board.movePiece(new Move(new Vector2(0, 0), new Vector2(0, 1)));

            Assert.Equal((int)P.BlackQueen, board.whitePrison[0]);
            Assert.Equal(-1, board.whitePrison[1]);
            Assert.Equal(-1, board.blackPrison[0]);
            Board black = Setup(8, 8, (0, 7, P.WhiteRook), (0, 0, P.BlackQueen), (3, 7, P.WhiteKing), (5, 0, P.BlackKing));
            // The black queen takes the rook down file 0, filling blackPrison slot 0.
            black.movePiece(new Move(new Vector2(0, 0), new Vector2(0, 7)));
            Assert.Equal((int)P.WhiteRook, black.blackPrison[0]);
        }

        [Fact]
        public void CheckAndCheckmateAreDetected()
        {
            // Back-rank mate: the rook on (4,0) checks along row 0, the three pawns block the
            // king's forward squares, and (6,0) and (8,0) lie on the rook's row.
            Board board = Setup(16, 10, (7, 0, P.BlackKing), (6, 1, P.BlackPawn), (7, 1, P.BlackPawn), (8, 1, P.BlackPawn),
                                        (4, 0, P.WhiteRook), (7, 9, P.WhiteKing));
            int[,] position = board.getPiecePositionsAsArray();
            // Player 1 is Black and player 0 is White.
            Assert.True(board.isCheckForPlayer(position, 1));
            Assert.False(board.isCheckForPlayer(position, 0));
            Assert.True(board.getIsCheckMateForPlayer(1, position));

            // With (8,1) empty the king has a safe square; (8,0) is still excluded because, once
            // the king leaves (7,0), the rook's row reaches it.
            board.getTiles()[8, 1].piece = -1; // a way out
            Assert.False(board.getIsCheckMateForPlayer(1, board.getPiecePositionsAsArray()));
            Assert.Equal(Set((8, 1)), board.getDestinations(7, 0).ToHashSet());
        }

        [Fact]
        public void AIBoardUndoRestoresThePositionKingsAndKnights()
        {
            Board board = Setup(16, 10, (7, 9, P.WhiteKing), (5, 9, P.WhiteKnight), (10, 9, P.WhiteKnight),
                                        (7, 0, P.BlackKing), (6, 7, P.BlackKnight), (9, 3, P.BlackRook));
            AIBoard ai = new AIBoard(board, 0);
            // The clone keeps the position from before any move for the final comparison.
            int[,] position = (int[,])ai.piecePos.Clone();
            string[] records = { "whiteKnight", "blackKnight", "numWhiteKnights", "numBlackKnights" };
            // Each record is read by name through GameFixture.Get; Vector2 arrays are joined
            // element by element, so their contents are compared rather than their references.
            string Records() => string.Join("|", records.Select(r => GameFixture.Get<object>(ai, r) is Vector2[] v ? string.Join(",", v) : GameFixture.Get<object>(ai, r).ToString()));
            string before = Records();

            Move[] line = {
                new Move(new Vector2(7, 9), new Vector2(7, 8)),   // king
                new Move(new Vector2(6, 7), new Vector2(5, 9)),   // black knight takes a knight
                new Move(new Vector2(10, 9), new Vector2(9, 7)),  // the other knight
                new Move(new Vector2(9, 3), new Vector2(9, 7)) }; // the rook takes it
            foreach (Move move in line)
                ai.performMove(move, false);
            Assert.Equal(new Vector2(7, 8), ai.whiteKing);
            // After the black knight takes on (5,9) and the rook takes on (9,7), White has no
            // knights left.
            Assert.Equal(0, GameFixture.Get<int>(ai, "numWhiteKnights"));
            ai.undoMove();
            Assert.Equal(new Vector2(9, 7), GameFixture.Get<Vector2[]>(ai, "whiteKnight")[0]); // the restored knight is counted
            // Undoing the other three moves in reverse order must restore the king on (7,9), its
            // move count of 0 and the captured first knight.
            for (int i = 1; i < line.Length; i++)
                ai.undoMove();

            // Both arrays are flattened, so every square is compared in order.
            Assert.Equal(position.Cast<int>(), ai.piecePos.Cast<int>());
            Assert.Equal(new Vector2(7, 9), ai.whiteKing);
            Assert.Equal(0, ai.numWhiteKingMoves);
            Assert.Equal(before, Records());
        }

        [Fact]
        public void AIBoardCheckFilterAgreesWithBoards()
        {
            // Black plays the move on an AIBoard, which then filters White's moves itself.
            AIBoard Agree(Board board, Move black)
            {
                // Board.getAllMovesForPlayer is given ai.piecePos after Black's move, so both
                // filters see identical pieces and must return the same set of moves.
                AIBoard ai = new AIBoard(board, 1);
                ai.performMove(black, false);
                Assert.Equal(Moves(board.getAllMovesForPlayer(0, ai.piecePos, true, false)), Moves(ai.getAllPlayerMoves(0)));
                return ai;
            }

            AIBoard pinned = Agree(Setup(8, 8, (3, 7, P.WhiteKing), (3, 5, P.WhiteRook), (6, 6, P.WhiteKnight), (1, 5, P.WhiteBishop),
                              (0, 0, P.BlackRook), (5, 4, P.BlackKnight), (7, 0, P.BlackKing), (1, 3, P.BlackQueen)),
                  new Move(new Vector2(0, 0), new Vector2(3, 0))); // pins the white rook
            // While pinned, every move of the white rook from (3,5) must stay on file 3.
            Assert.True(pinned.getAllPlayerMoves(0).All(m => m.from != new Vector2(3, 5) || m.to.X == 3));
            // checks down the file, which the king may not step along
            Agree(Setup(8, 8, (3, 6, P.WhiteKing), (0, 0, P.BlackRook), (7, 0, P.BlackKing)), new Move(new Vector2(0, 0), new Vector2(3, 0)));
            // the second knight checks, so taking the first knight does not answer it
            Agree(Setup(8, 8, (3, 7, P.WhiteKing), (1, 1, P.WhiteBishop), (0, 2, P.BlackKnight), (5, 3, P.BlackKnight), (7, 0, P.BlackKing)),
                  new Move(new Vector2(5, 3), new Vector2(4, 5)));
            // a black pawn beside the king but past it gives no check
            Agree(Setup(8, 8, (3, 5, P.WhiteKing), (0, 7, P.WhiteRook), (2, 6, P.BlackPawn), (7, 0, P.BlackKing)), new Move(new Vector2(7, 0), new Vector2(7, 1)));
        }

        [Fact]
        public void EvaluationFavoursTheSideAheadAndWeighsEachDragonByItsDistanceFromHome()
        {
            Board board = Setup(16, 10, (7, 9, P.WhiteKing), (7, 0, P.BlackKing), (5, 5, P.WhiteQueen));
            // Each call builds a fresh AIBoard and AI2 for the given colour and scores the Board's
            // own position array.
            int Score(int colour) => new AI2(new AIBoard(board, colour), 3, 1, colour).evaluateBoard(board.getPiecePositionsAsArray());
            int white = Score(0), black = Score(1);
            Assert.True(white > 0);
            // White, a queen up, scores positive, and Black gets exactly the negative, so the
            // evaluation is symmetric between colours.
            Assert.Equal(-white, black);

            for (int rows = 0; rows < 10; rows++) // two dragons as far from their home rows cancel out
            {
                // White's home row is 9 and Black's is 0, so at each distance the dragons stand
                // equally far from home. For example, rows = 2 puts White on row 7 and Black on
                // row 2, and the score matches the one without them.
                board.getTiles()[3, 9 - rows].piece = (int)P.WhiteDragon;
                board.getTiles()[12, rows].piece = (int)P.BlackDragon;
                Assert.Equal(white, Score(0));
                board.getTiles()[3, 9 - rows].piece = board.getTiles()[12, rows].piece = -1;
            }

            board.getTiles()[3, 7].piece = (int)P.WhiteDragon;
            int near = Score(0);
            board.getTiles()[3, 7].piece = -1;
            board.getTiles()[3, 9].piece = (int)P.WhiteDragon;
            // Worked: a white dragon on row 7, two rows from home, gives near; on home row 9 it
            // scores 6500 less. The black case below mirrors this with rows 2 and 0.
            Assert.Equal(near - 6500, Score(0)); // two rows from home, then on the home row
            board.getTiles()[12, 2].piece = (int)P.BlackDragon;
            near = Score(1);
            board.getTiles()[12, 2].piece = -1;
            board.getTiles()[12, 0].piece = (int)P.BlackDragon;
            Assert.Equal(near - 6500, Score(1));
        }

        [Fact]
        public void CameraOrbitWrapsIntoOneTurnZoomAndHeightStopAtTheirBoundsAndQuartersFollowTheAngle()
        {
            CameraManager camera = new CameraManager();
            // Worked: the expected start angle 4.7166986 minus 5 is about -0.283, and adding 2π
            // gives about 6.000, inside one turn.
            camera.circleCamera(-5);
            Assert.InRange(camera.getAngle(), 0, MathHelper.TwoPi);
            Assert.Equal(4.7166986f - 5 + MathHelper.TwoPi, camera.getAngle(), 4);
            // A turn of 20 radians must also wrap back into one turn.
            camera.circleCamera(20);
            Assert.InRange(camera.getAngle(), 0, MathHelper.TwoPi);
            for (int i = 0; i < 100; i++)
                camera.zoomCamera(1);
            Assert.InRange(GameFixture.Get<float>(camera, "radius"), 1800, 1830);
            for (int i = 0; i < 100; i++)
                camera.zoomCamera(-1);
            Assert.InRange(GameFixture.Get<float>(camera, "radius"), 70, 100);
            // However far height is pushed, the camera stops at 2000 above and 75 below.
            camera.changeCameraHeight(5000);
            Assert.Equal(2000, camera.getCameraPosition().Y);
            camera.changeCameraHeight(-5000);
            Assert.Equal(75, camera.getCameraPosition().Y);

            ChessGame chess = new ChessGame(f.Game.Content, 8, 8, false, 1);
            // getCameraState is not public, so reflection finds it, and it is invoked with no
            // arguments.
            MethodInfo quarter = typeof(ChessGame).GetMethod("getCameraState", BindingFlags.Instance | BindingFlags.NonPublic);
            float[] angles = { 0.1f, 1.5f, 3.1f, 4.7f, 6.2f };
            int[] quarters = { 0, 1, 2, 3, 0 };
            for (int i = 0; i < angles.Length; i++)
            {
                CameraManager view = chess.getPlayer(0).camera;
                // Turning by the difference from the current angle puts player 0's camera at each
                // target. The angles 0.1 and 6.2 both give quarter 0.
                view.circleCamera(angles[i] - view.getAngle());
                Assert.Equal(quarters[i], (int)quarter.Invoke(chess, null));
            }
        }
    }
}
