/*
 * Keeps an integer copy of a chess-variant board and caches, for every square, the destinations of
 * the piece standing there. It lets a search play moves, generate a player's moves and take them
 * back. The constructor reads positions from a Board, locates both kings and all knights, and
 * fills the cache. performMove records the move and the current cache on two parallel stacks, then
 * rebuilds the moves of the side to reply. undoMove pops both stacks in the same order.
 * getDestinations removes any destination that leaves the mover's own king attacked, using cheap
 * ray and knight scans or, for king moves, a fresh check test.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DragonChess {
	/// <summary>
	/// Cells of piecePos hold a piece code from piecesEnm, -1 for an empty square, or -2 for a
	/// square that pieces neither enter nor pass through. Code 0 to 6 is white and 7 to 13 is
	/// black.
	/// </summary>
	class AIBoard {
		public int width;
		public int height;
		/// <summary>
		/// Indexed [x, y]. White pawns advance toward smaller y and black pawns toward larger y.
		/// </summary>
		public int[,] piecePos;

		/// <summary>
		/// Cached destinations per square, valid for the position they were built from. Entries are
		/// only ever replaced with new lists, never edited in place, so a shallow array copy can
		/// share lists with a saved array.
		/// </summary>
		LinkedList<Vector2>[,] pieceMoves;

		/// <summary>
		/// Stack of earlier pieceMoves arrays, one pushed per performMove and popped by undoMove,
		/// kept in step with moveHistory.
		/// </summary>
		LinkedList<LinkedList<Vector2>[,]> pieceMovesHistory;

		/// <summary>
		/// Only the first numWhiteKnights or numBlackKnights slots of each knight array are live. A
		/// captured knight is swapped to a slot past the count.
		/// </summary>
		int numWhiteKnights;
		int numBlackKnights;
		Vector2[] blackKnight = new Vector2[12];
		Vector2[] whiteKnight = new Vector2[12];

		public Vector2 whiteKing;
		public Vector2 blackKing;
		/// <summary>
		/// Incremented when the king moves and decremented when that move is undone, so each count
		/// is the net number of king moves on the current line.
		/// </summary>
		public int numWhiteKingMoves;
		public int numBlackKingMoves;

		/// <summary>
		/// Moves played through performMove. Each one carries the moved and captured codes that
		/// undoMove needs to restore the board.
		/// </summary>
		LinkedList<Move> moveHistory;

		Board board; //For reference to getAllMoves()

		/// <summary>
		/// While this is false, every getDestinations call skips the check filter, even when the
		/// caller asks for it.
		/// </summary>
		bool lookingForCheck = true; //Only have getCheckDestinations() call getDestinations() once

		/// <summary>
		/// Colour tests depend on this order. A code above WhiteRook is black, and a non-negative
		/// code below BlackBishop is white.
		/// </summary>
		enum piecesEnm {WhiteBishop, WhiteDragon, WhiteKing, WhiteKnight, WhitePawn, WhiteQueen, WhiteRook, BlackBishop, BlackDragon, BlackKing, BlackKnight, BlackPawn, BlackQueen, BlackRook}

		/// <summary>
		/// Width and height must be set before findKing, findKnights and getAllPieceMoves run,
		/// because all three loop over them. The cache must be built last, after the king and
		/// knight records exist.
		/// </summary>
		public AIBoard(Board board, int firstPlayer) {
			this.board = board;
			moveHistory = new LinkedList<Move>();
			pieceMovesHistory = new LinkedList<LinkedList<Vector2>[,]>();

			piecePos = board.getPiecePositionsAsArray();

			numWhiteKingMoves = 0;
			numBlackKingMoves = 0;

			width = board.width;
			height = board.height;

			whiteKing = findKing(piecePos, (int) Board.playersEnm.White);
			blackKing = findKing(piecePos, (int) Board.playersEnm.Black);

			findKnights();

			pieceMoves = getAllPieceMoves(board);
		}

		/// <summary>
		/// Fills the first cache through Board.getDestinations rather than this class's own
		/// generator, with the same piecePos array passed in.
		/// </summary>
		LinkedList<Vector2>[,] getAllPieceMoves(Board board) {
			LinkedList<Vector2>[,] allPieceMoves = new LinkedList<Vector2>[width, height];

			for(int x = 0; x < width; x++) {
				for(int y = 0; y < height; y++) {
					allPieceMoves[x, y] = board.getDestinations(x, y, piecePos, true, false);
				}
			}
			return allPieceMoves;
		}


		/// <summary>
		/// Copies only the array of references. The lists stay shared, which works because updates
		/// assign fresh lists instead of changing existing ones.
		/// </summary>
		public LinkedList<Vector2> [,] deepCopyDoubleArray(LinkedList<Vector2> [,] original) {
			LinkedList<Vector2> [,] newArr = new LinkedList<Vector2>[width, height];

			for(int x = 0; x < width; x++) {
				for(int y = 0; y < height; y++) {
					newArr[x, y] = original[x, y];
				}
			}
			return newArr;
		}

		/// <summary>
		/// The current cache array is pushed before anything changes, and pieceTaken and pieceMoved
		/// are read from the board before it is overwritten. Undo depends on both.
		/// </summary>
		public void performMove(Move move, bool lastMove) { 
			moveHistory.AddLast(move);
			pieceMovesHistory.AddLast(pieceMoves);

			//Set pieceTaken
			move.pieceTaken = piecePos[(int) move.to.X, (int) move.to.Y];
			move.pieceMoved = piecePos[(int) move.from.X, (int) move.from.Y];

			//Make the move
			piecePos[(int) move.to.X, (int) move.to.Y] = move.pieceMoved;
			piecePos[(int) move.from.X, (int) move.from.Y] = -1;

			updateKingsPositions(move);
			updateKnightsPositions(move);

			if(lastMove) {
				return;
			}

			// Copying before the update keeps the array saved in pieceMovesHistory untouched. With
			// lastMove set, the method returns before this, so the cache stays as it was. If black
			// moved (code above WhiteRook), white's pieces are rebuilt, otherwise black's: only
			// the side to move next gets fresh, check-filtered destinations.
			pieceMoves = deepCopyDoubleArray(pieceMoves);

			//Update moves
			if(move.pieceMoved > (int) AIBoard.piecesEnm.WhiteRook) {
				updateWhitePlayerMoves();
			} else {
				updateBlackPlayerMoves();
			}
		}

		/// <summary>
		/// Undoes only the most recent performMove. The captured code goes back to the target
		/// square before the mover returns to its origin, and the king and knight records are
		/// rolled back from the same Move.
		/// </summary>
		public void undoMove() {
			Move previousMove = moveHistory.ElementAt(moveHistory.Count - 1);
			pieceMoves = pieceMovesHistory.ElementAt(pieceMovesHistory.Count - 1);

			//Update piece pos
			piecePos[(int) previousMove.to.X, (int) previousMove.to.Y] = previousMove.pieceTaken;
			piecePos[(int) previousMove.from.X, (int) previousMove.from.Y] = previousMove.pieceMoved;

			updateKingPositionsRollBack(previousMove);
			updateKnightPositionsRollBack(previousMove);

			//Revert move history
			moveHistory.RemoveLast();
			pieceMovesHistory.RemoveLast();
		}

		/// <summary>
		/// Refreshes the nearest piece on each of the 8 rays from both the origin and the target
		/// square, every live knight, and the moved piece itself. The passed check flag follows
		/// lookingForCheck.
		/// </summary>
		public void updateMovesAroundMove(Move move) {
			updateMovesAroundPiece((int) move.from.X, (int) move.from.Y);
			updateMovesAroundPiece((int) move.to.X, (int) move.to.Y);

			//Knights must check explicitly for maximum move query speed
			for(int i = 0; i < numWhiteKnights; i++) {
				pieceMoves[(int) whiteKnight[i].X, (int) whiteKnight[i].Y] = getDestinations((int) whiteKnight[i].X, (int) whiteKnight[i].Y, lookingForCheck);
			}

			for(int i = 0; i < numBlackKnights; i++) {
				pieceMoves[(int) blackKnight[i].X, (int) blackKnight[i].Y] = getDestinations((int) blackKnight[i].X, (int) blackKnight[i].Y, lookingForCheck);
			}

			//Knights have already been updated above
			if(move.pieceMoved != (int) AIBoard.piecesEnm.WhiteKnight && move.pieceMoved != (int) AIBoard.piecesEnm.BlackKnight) {
				// A moved knight was already refreshed in the knight loops, so only a non-knight
				// needs its new square rebuilt here.
				int x = (int) move.to.X;
				int y = (int) move.to.Y;
				pieceMoves[x, y] = getDestinations(x, y, lookingForCheck);
			}
		}

		/// <summary>
		/// Rebuilds every black piece's destinations with the check filter, scanning the whole
		/// board in row order.
		/// </summary>
		public void updateBlackPlayerMoves() {
			for(int y = 0; y < height; y++) {
				for(int x = 0; x < width; x++) {
					if(piecePos[x, y] > (int) AIBoard.piecesEnm.WhiteRook) {
						pieceMoves[x, y] = getDestinations(x, y, true);
					}
				}
			}
		}

		/// <summary>
		/// The range 0 to BlackBishop-1 selects white pieces. Empty (-1) and blocked (-2) cells are
		/// excluded by the lower bound.
		/// </summary>
		public void updateWhitePlayerMoves() {
			for(int y = 0; y < height; y++) {
				for(int x = 0; x < width; x++) {
					if(piecePos[x, y] > -1 && piecePos[x, y] < (int) AIBoard.piecesEnm.BlackBishop) {
						pieceMoves[x, y] = getDestinations(x, y, true);
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds one king's cached destinations with the check filter applied.
		/// </summary>
		private void updateKingMoves(Vector2 king) {
			pieceMoves[(int) king.X, (int) king.Y] = getDestinations((int) king.X, (int) king.Y, true);
		}

		/// <summary>
		/// Moves of any other piece leave both king records and counts unchanged.
		/// </summary>
		void updateKingsPositions(Move move) {
			if(move.pieceMoved == (int) AIBoard.piecesEnm.WhiteKing) {
				whiteKing = move.to;
				numWhiteKingMoves++;
			} else if(move.pieceMoved == (int) AIBoard.piecesEnm.BlackKing) {
				blackKing = move.to;
				numBlackKingMoves++;
			}
		}

		void updateKingPositionsRollBack(Move move) {
			if(move.pieceMoved == (int) AIBoard.piecesEnm.WhiteKing) {
				whiteKing = move.from;
				numWhiteKingMoves--;
			} else if(move.pieceMoved == (int) AIBoard.piecesEnm.BlackKing) {
				blackKing = move.from;
				numBlackKingMoves--;
			}
		}

		/// <summary>
		/// A capture is handled first, so the slot order is settled before the moving knight is
		/// matched. The moving knight is matched against slot 0 by its origin square, and any other
		/// knight move is written to slot 1.
		/// </summary>
		void updateKnightsPositions(Move move) {
			handleKnightCaptured(move);

			if(move.pieceMoved == (int) AIBoard.piecesEnm.WhiteKnight) {
				if(move.from.X == whiteKnight[0].X && move.from.Y == whiteKnight[0].Y) {
					whiteKnight[0] = move.to;
				} else {
					whiteKnight[1] = move.to;
				}
			} else if(move.pieceMoved == (int) AIBoard.piecesEnm.BlackKnight) {
				if(move.from.X == blackKnight[0].X && move.from.Y == blackKnight[0].Y) {
					blackKnight[0] = move.to;
				} else {
					blackKnight[1] = move.to;
				}
			}
		}

		/// <summary>
		/// Reverses handleKnightCaptured through handleKnightRestored. The live knight is then
		/// found by its current square, which is move.to.
		/// </summary>
		void updateKnightPositionsRollBack(Move move) {
			handleKnightRestored(move);

			if(move.pieceMoved == (int) AIBoard.piecesEnm.WhiteKnight) {
				if(move.to.X == whiteKnight[0].X && move.to.Y == whiteKnight[0].Y) {
					whiteKnight[0] = move.from;
				} else {
					whiteKnight[1] = move.from;
				}
			} else if(move.pieceMoved == (int) AIBoard.piecesEnm.BlackKnight) {
				if(move.to.X == blackKnight[0].X && move.to.Y == blackKnight[0].Y) {
					blackKnight[0] = move.from;
				} else {
					blackKnight[1] = move.from;
				}
			}
		}

		/// <summary>
		/// Example: with two white knights, when the knight in slot 0 is taken, the two slots swap
		/// and the count drops to 1. The surviving knight is now in slot 0 and the taken one sits
		/// in slot 1, outside the live range. If the taken knight was already in slot 1, no swap is
		/// needed.
		/// </summary>
		void handleKnightCaptured(Move move) {
			if(move.pieceTaken == (int) AIBoard.piecesEnm.WhiteKnight) {
				numWhiteKnights--;

				//Sort knights: have one unaccounted knight position be at the end of array. Else, nothing changes.
				if(move.to.X == whiteKnight[0].X && move.to.Y == whiteKnight[0].Y) {
					Vector2 swap = whiteKnight[0];
					whiteKnight[0] = whiteKnight[1];
					whiteKnight[1] = swap;
				}
			} else if(move.pieceTaken == (int) AIBoard.piecesEnm.BlackKnight) {
				numBlackKnights--;

				if(move.to.X == blackKnight[0].X && move.to.Y == blackKnight[0].Y) {
					Vector2 swap = blackKnight[0];
					blackKnight[0] = blackKnight[1];
					blackKnight[1] = swap;
				}
			}
		}

		/// <summary>
		/// Reverses handleKnightCaptured: restores the count and swaps the restored knight, which
		/// sits in slot 1, back into slot 0, so that it is counted again.
		/// </summary>
		void handleKnightRestored(Move move) {
			if(move.pieceTaken == (int) AIBoard.piecesEnm.WhiteKnight) {
				numWhiteKnights++;

				if(move.to.X == whiteKnight[1].X && move.to.Y == whiteKnight[1].Y) {
					Vector2 swap = whiteKnight[0];
					whiteKnight[0] = whiteKnight[1];
					whiteKnight[1] = swap;
				}
			} else if(move.pieceTaken == (int) AIBoard.piecesEnm.BlackKnight) {
				numBlackKnights++;

				if(move.to.X == blackKnight[1].X && move.to.Y == blackKnight[1].Y) {
					Vector2 swap = blackKnight[0];
					blackKnight[0] = blackKnight[1];
					blackKnight[1] = swap;
				}
			}
		}

		/// <summary>
		/// Pieces whose line of movement runs through this square may have gained or lost
		/// destinations. The nearest piece in each direction is refreshed.
		/// </summary>
		void updateMovesAroundPiece(int x, int y) {
			//Update piece move in all 8 directions
			updatePieceMoveWithDirection(x, y, 0, -1); //Cardinal direction: North
			updatePieceMoveWithDirection(x, y, 0, 1); //Cardinal direction: South
			updatePieceMoveWithDirection(x, y, -1, 0); //Cardinal direction: West
			updatePieceMoveWithDirection(x, y, 1, 0); //Cardinal direction: East
			updatePieceMoveWithDirection(x, y, -1, -1); //Intercardinal direction: NorthWest
			updatePieceMoveWithDirection(x, y, -1, 1); //Intercardinal direction: SouthWest
			updatePieceMoveWithDirection(x, y, 1, -1); //Intercardinal direction: NorthEast
			updatePieceMoveWithDirection(x, y, 1, 1); //Intercardinal direction: SouthEast
		}

		/// <summary>
		/// The walk steps over empty and -2 cells, refreshes the first real piece it finds, and
		/// stops there. If no piece lies before the board edge, nothing changes.
		/// </summary>
		void updatePieceMoveWithDirection(int x, int y, int dx, int dy) {
			//Stagger start
			x += dx;
			y += dy;

			while(x < width && y < height && x >= 0 && y >= 0) {
				if(piecePos[x, y] >= 0) {
					pieceMoves[x, y] = getDestinations(x, y, lookingForCheck);
					return;
				}
				x += dx;
				y += dy;
			}
		}

		/// <summary>
		/// Builds Move objects from the cached destinations, so the result is only as current as
		/// the cache for that player's pieces. Squares are visited row by row. Each move records
		/// the moved and captured codes from the current board.
		/// </summary>
		public LinkedList<Move> getAllPlayerMoves(int player) {
			LinkedList<Move> allMoves = new LinkedList<Move>();

			
			for(int y = 0; y < height; y++) {
				for(int x = 0; x < width; x++) {
					//Black player
					if((piecePos[x, y] >= (int) AIBoard.piecesEnm.BlackBishop && player == (int) Board.playersEnm.Black) || (piecePos[x, y] > -1 && piecePos[x, y] < (int) AIBoard.piecesEnm.BlackBishop && player == (int) Board.playersEnm.White)) {
						// A capture's pieceTaken is the target's code. A quiet move gets -1.
						foreach(Vector2 move in pieceMoves[x, y]) {
							Move newMove = new Move(new Vector2(x, y), move);
							newMove.pieceTaken = piecePos[(int) newMove.to.X, (int) newMove.to.Y];
							newMove.pieceMoved = piecePos[(int) newMove.from.X, (int) newMove.from.Y];
							allMoves.AddLast(newMove);
						}
					}
				}
			}
			

			return allMoves;
		}


		/// <summary>
		/// Generates pseudo-legal destinations from the current piecePos, ignoring the cache. The
		/// result is then check-filtered only when both the argument and lookingForCheck are true.
		/// An empty or -2 square returns an empty list.
		/// </summary>
		LinkedList<Vector2> getDestinations(int x, int y, bool lookForCheck) {
			LinkedList<Vector2> moves = new LinkedList<Vector2>();

			if(piecePos[x, y] < 0) {
				return moves;
			}

			// player is 0 for white and 1 for black. The check tests below use this value.
			int player = 1;
			if(piecePos[x, y] < (int) AIBoard.piecesEnm.BlackBishop) {
				player = 0;
			}

			if(piecePos[x, y] == (int) AIBoard.piecesEnm.WhiteBishop || piecePos[x, y] == (int) AIBoard.piecesEnm.BlackBishop) {
				// The step limit 10000 is larger than any board line, so bishops, queens and rooks
				// slide until they are blocked. The dragon uses 3 and the king 1.
				getStandardMoves(moves, -1, -1, x, y, 10000, piecePos);
				getStandardMoves(moves, -1, 1, x, y, 10000, piecePos);
				getStandardMoves(moves, 1, -1, x, y, 10000, piecePos);
				getStandardMoves(moves, 1, 1, x, y, 10000, piecePos);
			} else if(piecePos[x, y] == (int) AIBoard.piecesEnm.WhiteDragon || piecePos[x, y] == (int) AIBoard.piecesEnm.BlackDragon) {
				getStandardMoves(moves, -1, -1, x, y, 3, piecePos);
				getStandardMoves(moves, -1, 1, x, y, 3, piecePos);
				getStandardMoves(moves, 1, -1, x, y, 3, piecePos);
				getStandardMoves(moves, 1, 1, x, y, 3, piecePos);
				getStandardMoves(moves, 0, -1, x, y, 3, piecePos);
				getStandardMoves(moves, 0, 1, x, y, 3, piecePos);
				getStandardMoves(moves, 1, 0, x, y, 3, piecePos);
				getStandardMoves(moves, -1, 0, x, y, 3, piecePos);
			} else if(piecePos[x, y] == (int) AIBoard.piecesEnm.WhiteKing || piecePos[x, y] == (int) AIBoard.piecesEnm.BlackKing) {
				getStandardMoves(moves, -1, -1, x, y, 1, piecePos);
				getStandardMoves(moves, -1, 1, x, y, 1, piecePos);
				getStandardMoves(moves, 1, -1, x, y, 1, piecePos);
				getStandardMoves(moves, 1, 1, x, y, 1, piecePos);
				getStandardMoves(moves, 0, -1, x, y, 1, piecePos);
				getStandardMoves(moves, 0, 1, x, y, 1, piecePos);
				getStandardMoves(moves, 1, 0, x, y, 1, piecePos);
				getStandardMoves(moves, -1, 0, x, y, 1, piecePos);
			} else if(piecePos[x, y] == (int) AIBoard.piecesEnm.WhiteKnight || piecePos[x, y] == (int) AIBoard.piecesEnm.BlackKnight) {
				getKnightMoves(moves, x, y, piecePos);
			} else if(piecePos[x, y] == (int) AIBoard.piecesEnm.WhitePawn) {
				// Example: a white pawn on row height-2 with both squares ahead empty gets (x,
				// y-1) and (x, y-2). A pawn that is blocked directly ahead gets neither move.
				// Captures are added only onto black pieces.
				if(y > 0) {
					if(piecePos[x, y - 1] == -1) {
						moves.AddLast(new Vector2(x, y - 1));

						if(y == height - 2 && piecePos[x, y - 2] == -1) {
							moves.AddLast(new Vector2(x, y - 2));
						}
					}

					if(x - 1 >= 0 && y - 1 >= 0 && piecePos[x - 1, y - 1] > (int) AIBoard.piecesEnm.WhiteRook) {
						moves.AddLast(new Vector2(x - 1, y - 1));
					}

					if(x + 1 < width && y - 1 >= 0 && piecePos[x + 1, y - 1] > (int) AIBoard.piecesEnm.WhiteRook) {
						moves.AddLast(new Vector2(x + 1, y - 1));
					}
				}
			} else if(piecePos[x, y] == (int) AIBoard.piecesEnm.BlackPawn) {
				// Black pawns mirror white: they step to y+1, double-step from row 1, and capture
				// only white codes 0 to 6 diagonally forward.
				if(y < height - 1) {
					if(piecePos[x, y + 1] == -1) {
						moves.AddLast(new Vector2(x, y + 1));

						if(y == 1 && piecePos[x, y + 2] == -1) {
							moves.AddLast(new Vector2(x, y + 2));
						}
					}

					if(x - 1 >= 0 && y + 1 < height && piecePos[x - 1, y + 1] >= 0 && piecePos[x - 1, y + 1] < (int) AIBoard.piecesEnm.BlackBishop) {
						moves.AddLast(new Vector2(x - 1, y + 1));
					}

					if(x + 1 < width && y + 1 < height && piecePos[x + 1, y + 1] >= 0 && piecePos[x + 1, y + 1] < (int) AIBoard.piecesEnm.BlackBishop) {
						moves.AddLast(new Vector2(x + 1, y + 1));
					}
				}
			} else if(piecePos[x, y] == (int) AIBoard.piecesEnm.WhiteQueen || piecePos[x, y] == (int) AIBoard.piecesEnm.BlackQueen) {
				getStandardMoves(moves, -1, -1, x, y, 10000, piecePos);
				getStandardMoves(moves, -1, 1, x, y, 10000, piecePos);
				getStandardMoves(moves, 1, -1, x, y, 10000, piecePos);
				getStandardMoves(moves, 1, 1, x, y, 10000, piecePos);
				getStandardMoves(moves, 0, -1, x, y, 10000, piecePos);
				getStandardMoves(moves, 0, 1, x, y, 10000, piecePos);
				getStandardMoves(moves, 1, 0, x, y, 10000, piecePos);
				getStandardMoves(moves, -1, 0, x, y, 10000, piecePos);
			} else if(piecePos[x, y] == (int) AIBoard.piecesEnm.WhiteRook || piecePos[x, y] == (int) AIBoard.piecesEnm.BlackRook) {
				getStandardMoves(moves, 0, -1, x, y, 10000, piecePos);
				getStandardMoves(moves, 0, 1, x, y, 10000, piecePos);
				getStandardMoves(moves, 1, 0, x, y, 10000, piecePos);
				getStandardMoves(moves, -1, 0, x, y, 10000, piecePos);
			}

			// Each destination is tested by playing it. The flag is cleared first, so the
			// getDestinations calls made during testing cannot start another filter round.
			if(lookForCheck && lookingForCheck) {
				if(moves.Count > 0) {
					LinkedList<Vector2> nonCheckDestinations = new LinkedList<Vector2>();

					lookingForCheck = false;
					Move move;
					bool isCheck;

					foreach(Vector2 destination in moves) {
						move = new Move(new Vector2(x, y), destination);
						isCheck = false;

						//The move must be done normally only if a king is being moved
						if(piecePos[x, y] == (int) AIBoard.piecesEnm.WhiteKing || piecePos[x, y] == (int) AIBoard.piecesEnm.BlackKing) {
							// A king move changes the square being attacked, so the move is played
							// for real. lastMove keeps the cache unchanged, and undoMove restores
							// it. The cache predates this move and the opponent's last one, so the
							// attacks on the new king square are generated afresh.
							performMove(new Move(new Vector2(x, y), destination), true);

							// The new king square comes from whiteKing or blackKing, which
							// performMove has just updated. Any destination that lands in an
							// attacked square joins the removal list.
							if(FRESHisCheckForPlayer(player, player == (int) Board.playersEnm.White ? whiteKing : blackKing)) {
								nonCheckDestinations.AddLast(destination);
							}

							undoMove();

						} else { //Non-King moves can be handled more efficiently
							// A non-king move leaves the king square fixed. The soft test only
							// changes piecePos and runs its scans from that fixed square.
							isCheck = isCheckSoftCheck(player, move);
						}

						//Lengthy operation
						if(isCheck) {
							nonCheckDestinations.AddLast(destination);
						}

						//Get rid of destinations. Land this way to avoid linked list iteration error.
					}
					// Destinations are removed only after the loop has finished, because removing
					// nodes from a LinkedList during its foreach would invalidate the enumerator.
					lookingForCheck = true;

					foreach(Vector2 badMove in nonCheckDestinations) {
						moves.Remove(badMove);
					}
				}
			}

			return moves;
		}

		/// <summary>
		/// Returns true when the move would leave the player's king attacked by a knight or by the
		/// first piece on any of the 8 rays. The move is applied to piecePos only, and the cache
		/// and king records stay untouched.
		/// </summary>
		public bool isCheckSoftCheck(int player, Move m) {
			bool isCheck = false;

			//Find the king of the player
			Vector2 kingLocation;
			if(player == (int) Board.playersEnm.White) {
				kingLocation = whiteKing;
			} else {
				kingLocation = blackKing;
			}

			// performSoftMove also fills m.pieceTaken, which handleKnightCaptured and undoSoftMove
			// then read.
			performSoftMove(m);

			// While the capture stands, the captured knight is moved past the lowered knight count
			// so that its slot is not probed. Both are restored before the line scans.
			handleKnightCaptured(m);

			//Check for knight check
			if(player == (int) Board.playersEnm.White) {
				// Knight destinations are generated fresh and unfiltered from the board after the
				// move, so the moving piece's new square can block or be captured.
				for(int i = 0; i < numBlackKnights; i++) {
					//Staggered to reduce some operations
					LinkedList<Vector2> availableMoves = getDestinations((int) blackKnight[i].X, (int) blackKnight[i].Y, false);
					isCheck = movefallsonLocation(kingLocation, availableMoves);

					if(isCheck) {
						break;
					}
				}
			} else {
				for(int i = 0; i < numWhiteKnights; i++) {
					//Staggered to reduce some operations
					LinkedList<Vector2> availableMoves = getDestinations((int) whiteKnight[i].X, (int) whiteKnight[i].Y, false);
					isCheck = movefallsonLocation(kingLocation, availableMoves);

					if(isCheck) {
						break;
					}
				}
			}

			// Knight counts and slot order must be back in their normal state before the board is
			// restored. Otherwise a later undo would start from the wrong counts.
			handleKnightRestored(m);

			//Check in each board direction
			if(!isCheck) isCheck = nextPieceInDirectionCanHitKing(kingLocation, player, 0, 1); //South
			if(!isCheck) isCheck = nextPieceInDirectionCanHitKing(kingLocation, player, 0, -1); //North
			if(!isCheck) isCheck = nextPieceInDirectionCanHitKing(kingLocation, player, 1, 1); //SouthEast
			if(!isCheck) isCheck = nextPieceInDirectionCanHitKing(kingLocation, player, 1, 0); //East
			if(!isCheck) isCheck = nextPieceInDirectionCanHitKing(kingLocation, player, 1, -1); //NorthEast
			if(!isCheck) isCheck = nextPieceInDirectionCanHitKing(kingLocation, player, -1, 1); //SouthWest
			if(!isCheck) isCheck = nextPieceInDirectionCanHitKing(kingLocation, player, -1, 0); //West
			if(!isCheck) isCheck = nextPieceInDirectionCanHitKing(kingLocation, player, -1, -1); //NorthWest

			//Undo the soft move
			undoSoftMove(m);

			return isCheck;
		}

		/// <summary>
		/// Compares coordinates exactly. Returns false for an empty list.
		/// </summary>
		bool movefallsonLocation(Vector2 location, LinkedList<Vector2> moves) {
			foreach(Vector2 destination in moves) {
				if(destination.X == location.X && destination.Y == location.Y) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Touches only piecePos. The king and knight records, the histories and the cache stay
		/// unchanged, so it must be paired with undoSoftMove.
		/// </summary>
		void performSoftMove(Move move) {
			//Set pieceTaken
			move.pieceTaken = piecePos[(int) move.to.X, (int) move.to.Y];
			move.pieceMoved = piecePos[(int) move.from.X, (int) move.from.Y];

			//Make the move
			piecePos[(int) move.to.X, (int) move.to.Y] = move.pieceMoved;
			piecePos[(int) move.from.X, (int) move.from.Y] = -1;
		}

		/// <summary>
		/// The target is restored first so that the move's two squares get their original codes
		/// back.
		/// </summary>
		void undoSoftMove(Move move) {
			//Update piece pos
			piecePos[(int) move.to.X, (int) move.to.Y] = move.pieceTaken;
			piecePos[(int) move.from.X, (int) move.from.Y] = move.pieceMoved;
		}

		/// <summary>
		/// Follows one ray from the king to the first square that is not empty. It reports whether
		/// that piece attacks along this ray: a queen at any distance, a dragon within 3 steps, a
		/// rook on a straight line, a bishop on a diagonal, or an adjacent pawn facing the right
		/// way.
		/// </summary>
		bool nextPieceInDirectionCanHitKing(Vector2 king, int kingColour, int dx, int dy) {
			//Target the first piece in a direction, check for a queen or fireball attack
			int distanceFromKing = 1;
			int x = (int) king.X + dx;
			int y = (int) king.Y + dy;

			// The walk also stops on a -2 cell. No piece code matches -2, so that ray returns
			// false.
			while(checkTileIsClear(x, y, piecePos)) {
				x += dx;
				y += dy;
				distanceFromKing++;
			}

			if(x < 0 || x >= width || y < 0 || y >= height) {
				return false;
			}

			if(kingColour == (int) Board.playersEnm.White) { //Player is is white: look for black
				if(piecePos[x, y] == (int) AIBoard.piecesEnm.BlackQueen) {
					return true;
				}

				//Dragon
				if(piecePos[x, y] == (int) AIBoard.piecesEnm.BlackDragon && distanceFromKing <= 3) {
					return true;
				}

				//Also run queen checks
				if(dx == 0 || dy == 0) { //Cardinal direction
					if(piecePos[x, y] == (int) AIBoard.piecesEnm.BlackRook) {
						return true;
					}
				} else { //Intercardinal direction
					if(piecePos[x, y] == (int) AIBoard.piecesEnm.BlackBishop) {
						return true;
					}
					// A black pawn takes toward larger y, so it must stand on the row above.
					if(piecePos[x, y] == (int) AIBoard.piecesEnm.BlackPawn && distanceFromKing == 1 && dy == -1) {
						return true;
					}
				}
			} else { //Player is black: look for white
				if(piecePos[x, y] == (int) AIBoard.piecesEnm.WhiteQueen) {
					return true;
				}

				//Dragon
				if(piecePos[x, y] == (int) AIBoard.piecesEnm.WhiteDragon && distanceFromKing <= 3) {
					
					return true;
				}

				if(dx == 0 || dy == 0) { //Cardinal direction
					if(piecePos[x, y] == (int) AIBoard.piecesEnm.WhiteRook) {
						return true;
					}
				} else { //Intercardinal direction
					if(piecePos[x, y] == (int) AIBoard.piecesEnm.WhiteBishop) {
						return true;
					}
					// A white pawn takes toward smaller y, so it must stand on the row below the
					// king, one step away.
					if(piecePos[x, y] == (int) AIBoard.piecesEnm.WhitePawn && distanceFromKing == 1 && dy == 1) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// distance counts every square entered, including a capture square. Example: with limit 3
		/// and three empty squares ahead, the limit runs out, so a piece on the fourth square
		/// cannot be taken.
		/// </summary>
		void getStandardMoves(LinkedList<Vector2> moves, int dirX, int dirY, int xStart, int yStart, int distance, int[,] board) {
			int x = xStart + dirX;
			int y = yStart + dirY;

			while(checkTileIsClear(x, y, board) && distance > 0) {
				moves.AddLast(new Vector2(x, y));

				x += dirX;
				y += dirY;
				distance--;
			}


			// After the empty squares, the first occupied square is added only if it is on the
			// board, inside the limit, and holds an opposing piece.
			if(distance > 0 && x >= 0 && y >= 0 && x < width && y < height && checkOppositeColour(x, y, xStart, yStart, board)) {
				moves.AddLast(new Vector2(x, y));
			}
		}

		/// <summary>
		/// dx runs over -2, -1, 1, 2. offsetY = dy * (3 - |dx|) gives ±1 when |dx| is 2 and ±2 when
		/// |dx| is 1, which makes the 8 L-shaped jumps.
		/// </summary>
		void getKnightMoves(LinkedList<Vector2> moves, int xStart, int yStart, int[,] board) {
			for(int dx = -2; dx <= 2; dx++) {
				if(dx == 0) continue;

				for(int dy = -1; dy <= 1; dy += 2) {
					int offsetY = dy * (3 - System.Math.Abs(dx));

					int x = xStart + dx;
					int y = yStart + offsetY;

					// Jumps that leave the board or land on -2 are skipped. Squares in between are
					// never examined.
					if(x < 0 || y < 0 || x >= width || y >= height || board[x, y] == -2) {
						 continue;
					}

					// checkOppositeColour takes the knight's own square first, since it tests the
					// first square's colour against the second.
					if(board[x, y] == -1 || checkOppositeColour(xStart, yStart, x, y, board)) {
						moves.AddLast(new Vector2(x, y));
					}
				}
			}
		}


		/// <summary>
		/// Returns false when the first square is empty or -2. Returns false when the second is
		/// empty or -2, since neither reaches the other colour's range.
		/// </summary>
		public bool checkOppositeColour(int x1, int y1, int x2, int y2, int[,] board) {
			//Check if 1 is white
			if(board[x1, y1] >= (int) AIBoard.piecesEnm.WhiteBishop && board[x1, y1] <= (int) AIBoard.piecesEnm.WhiteRook) {
				if(board[x2, y2] >= (int) AIBoard.piecesEnm.BlackBishop) {
					return true;
				} else {
					return false;
				}
			}

			//Check if 1 is black
			if(board[x1, y1] >= (int) AIBoard.piecesEnm.BlackBishop) {
				if(board[x2, y2] >= (int) AIBoard.piecesEnm.WhiteBishop && board[x2, y2] <= (int) AIBoard.piecesEnm.WhiteRook) {
					return true;
				} else {
					return false;
				}
			}

			return false;
		}

		//Check if a tile is empty
		bool checkTileIsClear(int x, int y, int[,] board) {
			// Only -1 counts as clear. Off-board squares, -2 squares and any piece return false.
			if(x < 0 || y < 0) return false;
			if(x >= width || y >= height) return false;
			if(board[x, y] == -2) return false;
			if(board[x, y] != -1) return false;

			return true;
		}

		//Check if a tile is white
		bool pieceIsWhite(int x, int y, int[,] board) {
			if(board[x, y] >= 0 && board[x, y] < (int) AIBoard.piecesEnm.BlackBishop) {
				return true;
			} else {
				return false;
			}
		}

		//Check if a tile is black
		bool pieceIsBlack(int x, int y, int[,] board) {
			if(board[x, y] > (int) AIBoard.piecesEnm.WhiteRook) {
				return true;
			} else {
				return false;
			}
		}

		//Assumes that tile is not empty
		bool isOppositeColour(int player, int x, int y) {
			// The literals 6 and 7 are WhiteRook and BlackBishop. Player 0 is white and 1 is
			// black.
			if(piecePos[x, y] < 0) return false;

			if(player == 0 && piecePos[x, y] > 6) {
				return true;
			}

			if(player == 1 && piecePos[x, y] > -1 && piecePos[x, y] < 7) {
				return true;
			}

			return false;
		}

		//Generic method to check if our player is in check
		public bool isCheckForPlayer(int player) {
			// Reads the cached destinations of the nearest piece on each ray and of the knights.
			// It gives a correct answer only when the cache matches the current position.
			Vector2 kingLocation;
			if(player == 0) {
				kingLocation = whiteKing;
			} else {
				kingLocation = blackKing;
			}

			int x = (int) kingLocation.X;
			int y = (int) kingLocation.Y;

			//Check in each board direction
			if(checkUnderAttackInDirection(player, x, y, 0, -1, kingLocation)) return true; //North
			if(checkUnderAttackInDirection(player, x, y, 0, 1, kingLocation)) return true; //South
			if(checkUnderAttackInDirection(player, x, y, -1, 0, kingLocation)) return true; //West
			if(checkUnderAttackInDirection(player, x, y, 1, 0, kingLocation)) return true; //East
			if(checkUnderAttackInDirection(player, x, y, -1, -1, kingLocation)) return true; //NorthWest
			if(checkUnderAttackInDirection(player, x, y, -1, 1, kingLocation)) return true; //SouthWest
			if(checkUnderAttackInDirection(player, x, y, 1, -1, kingLocation)) return true; //NorthEast
			if(checkUnderAttackInDirection(player, x, y, 1, 1, kingLocation)) return true; //SouthEast

			//Check for knight check
			if(isCheckFromKnights(player, kingLocation)) return true;

			return false;
		}

		/// <summary>
		/// Tests the opposing knights' cached destinations against the king square.
		/// </summary>
		bool isCheckFromKnights(int player, Vector2 kingLocation) {
			if(player == (int) Board.playersEnm.Black) {
				for(int i = 0; i < numWhiteKnights; i++) {
					foreach(Vector2 move in pieceMoves[(int) whiteKnight[i].X, (int) whiteKnight[i].Y]) {
						if(move.X == kingLocation.X && move.Y == kingLocation.Y) {
							return true;
						}
					}
				}
			} else {
				for(int i = 0; i < numBlackKnights; i++) {
					foreach(Vector2 move in pieceMoves[(int) blackKnight[i].X, (int) blackKnight[i].Y]) {
						if(move.X == kingLocation.X && move.Y == kingLocation.Y) {
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Only the first piece on the ray matters. An own piece, or an opposing piece whose cached
		/// moves miss the king, ends the search with false.
		/// </summary>
		bool checkUnderAttackInDirection(int player, int x, int y, int dx, int dy, Vector2 kingLocation) {
			//Stagger start
			x += dx;
			y += dy;

			// A -2 cell does not stop this walk. The loop only stops at a real piece or the board
			// edge.
			while(x < width && y < height && x >= 0 && y > -1) {
				if(piecePos[x, y] > -1) {
					if(isOppositeColour(player, x, y)) {
						//Check if any of the opposing pieces' moves aim at the king
						foreach(Vector2 move in pieceMoves[x, y]) {
							if(move.X == kingLocation.X && move.Y == kingLocation.Y) {
								return true;
							}
						}
					}
					return false;
				}
				x += dx;
				y += dy;
			}

			return false;
		}

		/// <summary>
		/// The variable holds the king's piece code. Adding 7 turns WhiteKing (2) into BlackKing
		/// (9).
		/// </summary>
		public Vector2 findKing(int[,] board, int player) {
			int direction = (int) AIBoard.piecesEnm.WhiteKing;

			if(player == (int) Board.playersEnm.Black) {
				direction += 7;
			}

			int x = 0;
			int y = 0;

			//For loop makes use of short circuit to halt search
			for(y = 0; y < height; y++) {
				// An inner break leaves x below width, which triggers the outer break. Without a
				// match, both loops finish with y equal to height.
				for(x = 0; x < width; x++) {
					if(board[x, y] == direction) {
						break;
					}
				}
				if(x < width) {
					break;
				}
			}

			//If king is not found, return dummy coords
			if(y >= height) {
				// Example: when no black king is on the board, the result is (-1, -1).
				return new Vector2(-1, -1);
			}

			return new Vector2(x, y);
		}

		/// <summary>
		/// Records every knight in row order and sets the live counts.
		/// </summary>
		void findKnights() {
			numWhiteKnights = 0;
			numBlackKnights = 0;

			for(int y = 0; y < height; y++) {
				for(int x = 0; x < width; x++) {
					if(piecePos[x, y] == (int) AIBoard.piecesEnm.WhiteKnight) {
						whiteKnight[numWhiteKnights] = new Vector2(x, y);
						numWhiteKnights++;
					} else if(piecePos[x, y] == (int) AIBoard.piecesEnm.BlackKnight) {
						blackKnight[numBlackKnights] = new Vector2(x, y);
						numBlackKnights++;
					}
				}
			}
		}



		/// <summary>
		/// Same ray and knight scheme as isCheckForPlayer, but destinations are generated from the
		/// current piecePos. This suits positions that differ from the cached one, such as a trial
		/// king move.
		/// </summary>
		public bool FRESHisCheckForPlayer(int player, Vector2 kingLocation) {
			int x = (int) kingLocation.X;
			int y = (int) kingLocation.Y;

			//Check in each board direction
			if(FRESHDirection(player, x, y, 0, -1, kingLocation)) return true; //North
			if(FRESHDirection(player, x, y, 0, 1, kingLocation)) return true; //South
			if(FRESHDirection(player, x, y, -1, 0, kingLocation)) return true; //West
			if(FRESHDirection(player, x, y, 1, 0, kingLocation)) return true; //East
			if(FRESHDirection(player, x, y, -1, -1, kingLocation)) return true; //NorthWest
			if(FRESHDirection(player, x, y, -1, 1, kingLocation)) return true; //SouthWest
			if(FRESHDirection(player, x, y, 1, -1, kingLocation)) return true; //NorthEast
			if(FRESHDirection(player, x, y, 1, 1, kingLocation)) return true; //SouthEast

			//Check for knight check
			if(FRESHKnights(player, kingLocation)) return true;

			return false;
		}

		/// <summary>
		/// player 1 (black) is tested against white knights, and any other value against black
		/// knights.
		/// </summary>
		bool FRESHKnights(int player, Vector2 kingLocation) {
			int x = 0;
			int y = 0;

			if(player == (int) Board.playersEnm.Black) {
				for(int i = 0; i < numWhiteKnights; i++) {
					x = (int) whiteKnight[i].X;
					y = (int) whiteKnight[i].Y;

					//Get moves without recursive check test
					LinkedList<Vector2> possibleMoves = getDestinations(x, y, false);
					foreach(Vector2 move in possibleMoves) {
						if(move.X == kingLocation.X && move.Y == kingLocation.Y) {
							return true;
						}
					}
				}
			} else {
				for(int i = 0; i < numBlackKnights; i++) {
					x = (int) blackKnight[i].X;
					y = (int) blackKnight[i].Y;

					//Get moves without recursive check test
					LinkedList<Vector2> possibleMoves = getDestinations(x, y, false);
					foreach(Vector2 move in possibleMoves) {
						if(move.X == kingLocation.X && move.Y == kingLocation.Y) {
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Generates the first piece's destinations without the check filter, so this test cannot
		/// recurse into another check test.
		/// </summary>
		bool FRESHDirection(int player, int x, int y, int dx, int dy, Vector2 kingLocation) {
			//Stagger start
			x += dx;
			y += dy;

			while(x < width && y < height && x >= 0 && y > -1) {
				if(piecePos[x, y] > -1) {
					if(isOppositeColour(player, x, y)) {
						//Check if any of the opposing pieces' moves aim at the king
						LinkedList<Vector2> oppMoves = getDestinations(x, y, false);
						foreach(Vector2 move in oppMoves) {
							if(move.X == kingLocation.X && move.Y == kingLocation.Y) {
								return true;
							}
						}
					}
					// The first piece blocks the ray, so farther pieces are never examined.
					return false;
				}
				x += dx;
				y += dy;
			}

			return false;
		}
	}
}
