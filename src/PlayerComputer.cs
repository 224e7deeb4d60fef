/*
 * Plays the computer side by splitting every legal move for its colour among several AI2 workers
 * that search on background threads, then picking the highest-scoring result. Update drives the
 * whole cycle once per frame: on the first frame of a turn it stores the board, creates the
 * workers, deals out the moves and starts the threads; on later frames it polls the workers' move
 * counters until all have finished. It then builds an animation from the board as it stands,
 * applies the chosen move and discards the workers. A null ai array marks that no search is
 * running, so the next turn starts a fresh search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace DragonChess
{
    class PlayerComputer : Player
    {
        //threading variables
        public int numCPUs = 3;
        public AI2[] ai;
        private Thread[] aiThread;
        private Board board;

        /// <summary>
        /// Search depth handed to each new AI2 in initialiseAI; a change takes effect at the next
        /// search, not one already running.
        /// </summary>
        public int ply = 1;

        /// <summary>
        /// Loads the collision, pick and place sound sets and the dragon sounds into arrays from
        /// the base class, then records which colour this player controls.
        /// </summary>
        public PlayerComputer(int playerColour, ContentManager content)
        {
            isHuman = false;
            for (int i = 0; i < 7; i++)
                if (i < 9)
                    this.collide[i] = content.Load<SoundEffect>("Sounds/Final/std_collision-0" + (i + 1));
                else
                    this.collide[i] = content.Load<SoundEffect>("Sounds/Final/std_collision-" + (i + 1));
            for (int i = 0; i < 14; i++)
                if (i < 9)
                    this.select[i] = content.Load<SoundEffect>("Sounds/Final/std_pick-0" + (i + 1));
                else
                    this.select[i] = content.Load<SoundEffect>("Sounds/Final/std_pick-" + (i + 1));
            for (int i = 0; i < 10; i++)
                if (i < 9)
                    this.place[i] = content.Load<SoundEffect>("Sounds/Final/std_place-0" + (i + 1));
                else
                    this.place[i] = content.Load<SoundEffect>("Sounds/Final/std_place-" + (i + 1));

            this.dragonSound[0] = content.Load<SoundEffect>("Sounds/dce_dragon-footstep2");
            this.dragonSound[1] = content.Load<SoundEffect>("Sounds/dce_dragon-attack-roar");

            this.playerColour = playerColour;

            selectedTile.X = 0;
            selectedTile.Y = 0;
        }

        public override void Update(GameTime gameTime, Board board, bool playerTurn, int cameraAngle)
        {
            // The avatar animation advances every frame, whether or not it is this player's turn.
            avatarAnimation.Update(gameTime.ElapsedGameTime, true);

            if (playerTurn)//if it's this players turn
            {
                if (thinking && ai == null)//if the AI threads need to be started
                {
                    // The board must be stored before the moves are gathered, because getMoves
                    // reads its size and destinations from this field.
                    this.board = board;
                    initialiseAI();
                    distributeMoves(getMoves(board.getPiecePositionsAsArray(), playerColour));
                    startThreads();
                }
                else if (thinking && !isAIrunning())//if the AI threads have checked all their moves
                {
                    // The animation is built before board.movePiece, so createAnimation still sees
                    // the moving piece on its start square and any captured piece on the
                    // destination.
                    Move m = getBestMoveFromAIs();
                    thinking = false;
                    animating = true;
                    animation = createAnimation(m);
                    Globals.pieceTaken = animation.destroyedPiece;
                    changeAnimations(animation.destroyedPiece);
                    board.movePiece(m);
                    // Clearing the workers resets ai to null, which makes the next turn's first
                    // Update start a new search.
                    destroyAIs();
                    // Plays one of the 14 pick sounds at random, at full volume with pitch and pan
                    // both 0.5.
                    select[ran.Next(0, 14)].Play(1.0f, 0.5f, 0.5f);    

                }
                if (animating)
                    updateAnimation(gameTime, board);
            }

        }

        public override Vector2 getPreviousSelected()
        {
            return Vector2.Zero;
        }

        public override double getTimeOfNewSelection()
        {
            return 0.0;
        }

        /// <summary>
        /// Builds a one-second animation for a move and, when the piece counts as a king and moves
        /// more than one column, adds a second move for the partner piece. For example, a king
        /// going from column 3 to 5 gives 3 - 5 = -2, so the piece at column 7 moves to column 4;
        /// going from 3 to 1 moves the piece at column 0 to column 2.
        /// </summary>
        private Animation createAnimation(Move move)
        {
            Animation animation = new Animation();

            if (board.getTiles()[(int)move.from.X, (int)move.from.Y].piece == 2 || board.getTiles()[(int)move.from.X, (int)move.from.Y].piece == 9) //if it's a king
            {
                if ((int)move.from.Y == 0)
                {
                    animation.castle = 13;
                }
                else
                {
                    animation.castle = 6;
                }

                if ((int)move.from.X - (int)move.to.X < -1)//if right
                {
                    animation.move2 = new Move(new Vector2(move.from.X + 4, move.from.Y), new Vector2(move.from.X + 1, move.from.Y));
                    animation.castling = true;
                }
                else if ((int)move.from.X - (int)move.to.X > 1)//if left
                {
                    animation.move2 = new Move(new Vector2(move.from.X - 3, move.from.Y), new Vector2(move.from.X - 1, move.from.Y));
                    animation.castling = true;
                }
            }
            
            animation.duration = 1000f;
            animation.move = move;
            animation.movingPiece = board.getTiles()[(int)move.from.X, (int)move.from.Y].piece;
            animation.destroyedPiece = board.getTiles()[(int)move.to.X, (int)move.to.Y].piece;

            return animation;
        }

        /// <summary>
        /// Aborts each worker thread, catching and ignoring any exception the abort raises, then
        /// drops every reference so the workers can be collected.
        /// </summary>
        private void destroyAIs()
        {
            for (int i = 0; i < numCPUs; i++)
            {
                
                try
                {
                    aiThread[i].Abort();
                }
                catch (Exception e) { e.ToString(); }
                try
                {
                    aiThread[i] = null;
                }
                catch (Exception e) { e.ToString(); }
                ai[i] = null;
            }
            aiThread = null;
            ai = null;
        }

        /// <summary>
        /// A worker counts as running until its checked-move count equals its total, so the search
        /// is finished only when every worker has reached its total.
        /// </summary>
        private bool isAIrunning()
        {
            bool running = false;

            for (int i = 0; i < numCPUs; i++)
            {
                if (ai[i].movesChecked != ai[i].totalMoves)
                {
                    running = true;
                    break;
                }
            }
            return running;
        }

        private void initialiseAI()
        {
            ai = new AI2[numCPUs];
            for (int i = 0; i < numCPUs; i++)
            {

                int p = i + 3;
                ai[i] = new AI2(new AIBoard(board, playerColour), p, ply, playerColour);
            }
        }

        /// <summary>
        /// Deals moves round-robin starting at worker 1: with three workers and seven moves, worker
        /// 1 gets moves 0, 3 and 6, worker 2 gets 1 and 4, and worker 0 gets 2 and 5.
        /// </summary>
        private void distributeMoves(LinkedList<Move> moves)
        {
            for (int i = 0; i < 3; i++)
                Globals.numMoves[i] = 99999;

            LinkedList<Move>[] distributedMoves = new LinkedList<Move>[numCPUs];
            for (int i = 0; i < numCPUs; i++)
            {
                distributedMoves[i] = new LinkedList<Move>();
            }
            for (int i = 0; i < moves.Count; i++)
            {
                distributedMoves[(i + 1) % numCPUs].AddLast(moves.ElementAt<Move>(i));
            }
            for (int i = 0; i < numCPUs; i++)
            {
                ai[i].setMoves(distributedMoves[i]);

            }
        }

        private void startThreads()
        {
            // The array is stored before any thread starts, so destroyAIs can reach every thread
            // that has been created.
            Thread[] t = new Thread[numCPUs];
            aiThread = t;
            for (int i = 0; i < numCPUs; i++)
            {
                // Completion is detected through the workers' move counters rather than by
                // joining threads. Background threads do not keep the game alive on exit.
                t[i] = new Thread(ai[i].getMove);
                t[i].IsBackground = true;
                t[i].Start();
            }
        }

        /// <summary>
        /// Skips workers that have no best move, then takes the first one that does as the
        /// baseline. A later worker replaces it only with a strictly higher score, so ties go to
        /// the lower-numbered worker.
        /// </summary>
        private Move getBestMoveFromAIs()
        {
            Move move = null;
            int i = -1;
            do
            {
                i++;
                move = ai[i].getBestMove();
            } while (move == null);

            int score = ai[i].getBestScore();
            for (int j = i + 1; j < numCPUs; j++)
            {
                if (ai[j].getBestMove() != null && ai[j].getBestScore() > score)
                {
                    score = ai[j].getBestScore();
                    move = ai[j].getBestMove();
                }
            }

            return move;
        }

        public override void setThinking(bool thinking)
        {
            this.thinking = thinking;
        }

        /// <summary>
        /// Collects a move for every destination of every piece whose value matches the player:
        /// values of 7 or more belong to player 1, smaller values to player 0.
        /// </summary>
        public LinkedList<Move> getMoves(int[,] intBoard, int player)
        {
            LinkedList<Move> moves = new LinkedList<Move>();
            for (int y = 0; y < board.getHeight(); y++)
            {
                for (int x = 0; x < board.getWidth(); x++)
                {
                    if ((intBoard[x, y] >= 7 && player == 1) || (intBoard[x, y] < 7 && player == 0))//if the piece matches the player
                    {
                        LinkedList<Vector2> tempDestinations = board.getDestinations(x, y, intBoard, true, false);
                        foreach (Vector2 d in tempDestinations)//with the new move
                        {
                            moves.AddLast(new Move(new Vector2(x, y), d));

                        }//end foreach
                    }//end if
                }//end for
            }//end for
            return moves;
        }

        /// <summary>
        /// Copies the grid element by element into a new array of the same dimensions, so changes
        /// to the copy leave the original unchanged.
        /// </summary>
        private int[,] copyBoard(int[,] oldBoard)
        {
            int[,] newBoard = new int[oldBoard.GetLength(0), oldBoard.GetLength(1)];
            for (int y = 0; y < oldBoard.GetLength(1); y++)//copy the new board...
            {
                for (int x = 0; x < oldBoard.GetLength(0); x++)
                {
                    newBoard[x, y] = oldBoard[x, y];
                }
            }
            return newBoard;
        }

       
    }
}
