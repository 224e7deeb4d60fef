/*
 * Chooses a move for the computer side by playing each candidate given to setMoves on a shared
 * AIBoard, scoring the result with a depth-limited minimax search and keeping the highest score.
 * Every search step pairs performMove with undoMove, so the board is back in its starting state
 * after each branch. getMove binds its thread to the core in CPU, and callers read progress and
 * results through isThinking, movesChecked, totalMoves, getBestMove and getBestScore. setMoves
 * must come before getMove, which reads the list's Count.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Threading;
using System.Linq;

namespace DragonChess
{
    class AI2
    {
        bool thinking;
        AIBoard aiBoard;
        LinkedList<Move> moves;
        Move bestMove;

        Random ran = new Random();

        /// <summary>
        /// CPU is the core index given to SetProcessorAffinity; ply is the search depth counted
        /// from the root move, so ply 1 scores each candidate straight after playing it;
        /// playerColor is the side the search maximizes for.
        /// </summary>
        int CPU = 3,
            ply = 1,
            playerColor;

        public int movesChecked =0,
                   totalMoves =0;

        int eval = -999999;


        public AI2(AIBoard board, int CPU,int ply, int playerColor)
        {
            aiBoard = board;
            this.CPU = CPU;
            this.ply = ply;
            this.playerColor = playerColor;
        }


        public void getMove()
        {
            Thread.CurrentThread.SetProcessorAffinity(CPU); //bind thread to the given core

            if (moves.Count == 0)
                return;

            thinking = true;
            // With a random start and eval at minimax's loss score, a move replaces the pick only
            // by scoring higher or through the one-in-eight tie rule, so a random move is still
            // returned when every line loses.
            bestMove = moves.ElementAt(ran.Next(0, moves.Count));
            eval = -999999999;
            foreach (Move m in moves)
            {
                aiBoard.performMove(m,ply == 1);

                // The remaining ply-1 levels start with the opponent, since minimax flips the
                // player on entry.
                int tempEval = minimax(ply-1,playerColor,m.pieceMoved ) ;

                aiBoard.undoMove();

                // An equal score replaces the current best one time in eight, so the choice among
                // tied moves varies between games.
                if (tempEval > eval || (tempEval == eval && ran.Next(8) == 0))
                {
                        eval = tempEval;
                        bestMove = m;
                }
                movesChecked++;
                
            }
            thinking = false;
        }




        int minimax(int depth, int player, int pieceMoved)
        {
            if (depth == 0)
            {
                return evaluateBoard(aiBoard.piecePos);
            }
            // Flip to the side moving at this level; getMove passes playerColor, so the first
            // level searched is the opponent's.
            player = (player + 1) % 2;

            LinkedList<Move> newMoves = aiBoard.getAllPlayerMoves(player);

            // A side with no moves ends the line: the opponent stuck scores as the AI's best
            // result and the AI stuck as its worst, whether or not a king is in check.
            if (newMoves.Count == 0)
            {
                if (player != playerColor)
                    return 999999999;
                return -999999999;
            }
            int result;

            if (player != playerColor)
                result = 999999999;
            else
                result = -999999999;


            foreach (Move m in newMoves)
            {
                
                aiBoard.performMove(m, depth == 1);

                if (player != playerColor)
                    result = Math.Min(result, minimax(depth - 1, player, m.pieceMoved));
                else
                    result = Math.Max(result, minimax(depth - 1, player, m.pieceMoved));


                aiBoard.undoMove();
            }
            return result;
        }

        

        int alphabeta(int depth, int player, int pieceMoved, int alpha, int beta)
        {
            if (depth == 0)
            {
                return evaluateBoard(aiBoard.piecePos);
            }

            player = (player + 1) % 2;

            LinkedList<Move> moves = aiBoard.getAllPlayerMoves(player);

            // Keeps the smallest move count seen in slot CPU-3, so core 3 writes slot 0.
            Globals.numMoves [CPU-3]= Math.Min(Globals.numMoves[CPU-3], moves.Count) ;
            if (moves.Count == 0)
            {
                if (player != playerColor)
                    return 9999999;
                return -9999999;
            }
            int temp;
            foreach (Move m in moves)
            {

                aiBoard.performMove(m, depth == 1);
                temp = alphabeta(depth - 1, player, m.pieceMoved, alpha, beta);

                aiBoard.undoMove();


                if (player == playerColor)
                {
                    if (temp < beta)
                        beta = temp;
                    if (alpha > beta)
                        break;
                }
                else
                {
                    if (temp > alpha)
                        alpha = temp;
                    if (beta < alpha)
                        break;
                }
            }

            if (player == playerColor)
                return beta;
            return alpha;
        }
        public int evaluateBoard(int[,] intBoard)
        {
            // Piece codes 0 to 6 count against the score and 7 to 13 for it, in matching sizes; a
            // negative code is an empty square and adds nothing.
            int[] valOfPieces = { -3000, -6000, -500, -3000, -1000, -9000, -5000, 3000, 6000, 500, 3000, 1000, 9000, 5000 };

            int eval = 0;
            // Each counted king move shifts the score by 25, down for the black count and up for
            // the white; each check found below shifts it by 500.
            eval = -aiBoard.numBlackKingMoves * 25;
            eval += aiBoard.numWhiteKingMoves * 25;
            if (aiBoard.FRESHisCheckForPlayer(0,aiBoard.whiteKing))
                eval += 500;
            if (aiBoard.FRESHisCheckForPlayer(1, aiBoard.blackKing))
                eval -= 500;

            for (int y = 0; y < intBoard.GetLength(1); y++)
            {
                for (int x = 0; x < intBoard.GetLength(0); x++)
                {
                    if (intBoard[x, y] >= 0)
                    {
                        eval += valOfPieces[intBoard[x, y]];
                        #region New
                        // The dragon bonuses add up. From y = height - 4 both the first two tests
                        // hold, giving +300. On the last row they and the 6500 test hold.
                        if (intBoard[x, y] == (int) Globals.pieces.WhiteDragon)
                        {
                            if (y >= aiBoard.height - 6 )
                                eval += 100;
                            if (y >= aiBoard.height - 4 )
                                eval += 200;
                            if (y == aiBoard.height - 2 )
                                eval += 300;
                            if (y == aiBoard.height - 1 )
                                eval += 6500;
                        }
                        else if (intBoard[x, y] == (int)Globals.pieces.BlackDragon)
                        {
                            // Mirrors the white dragon from row 0: row 0 costs 100 + 200 + 6500 =
                            // 6800, row 1 costs 100 + 200 + 300 = 600, rows 2 and 3 cost 300, rows
                            // 4 and 5 cost 100.
                            if (y <= 5 )
                                eval -= 100;
                            if (y <= 3 )
                                eval -= 200;
                            if (y == 1)
                                eval -= 300;
                            if  (y == 0)
                                eval -= 6500 ;

                        }
                        else if (intBoard[x, y] == (int)Globals.pieces.BlackQueen)
                        {
                            // A black queen costs 100 off its last two rows and another 100 in the
                            // central columns; with width 8, x from 2 to 5 counts as central.
                            if (y< aiBoard.height-2)
                                eval -= 100;
                            if (x < aiBoard.width - 2 && x > 1) //subtract value if queen is in center
                                eval -= 100;
                        }
                        else if (intBoard[x, y] == (int)Globals.pieces.WhiteQueen)
                        {
                            if (y > 1)
                                eval += 100 ;
                            if (x < aiBoard.width - 2 && x > 1)
                                eval += 100;
                        }
                        #endregion
                    }
                }
            }
            // Flips the sign when the AI plays color 0, since the search maximizes this value for
            // playerColor.
            if (playerColor == 0)
                return -eval;
            return eval;
        }

        public void setMoves(LinkedList<Move> moves)
        {
            this.moves = moves;
            this.totalMoves = moves.Count;
        }

        public bool isThinking()
        {
            return this.thinking;
        }

        public Move getBestMove()
        {
            return bestMove;
        }
        public int getBestScore()
        {
            return eval;
        }
    }
}
