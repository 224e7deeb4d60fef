using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace DragonChess
{
    /// <summary>
    /// Owns the board and both players, switches turns, announces check and decides the end of the
    /// game.
    /// </summary>
    class ChessGame
    {
		
        //time of the last press of the start button
        private double lastStartPress = 1;

        private int tileSet;
        public int playerTurn;
        public int playerWinner;
        private Player[] players = new Player[2];
        public OverlayMenuManager overlays;
        private Board board;
        public Texture2D[] hilightedTile = new Texture2D[2];
        public Texture2D[] possibleMovesTile = new Texture2D[2];
        public Texture2D[] regularTile = new Texture2D[2];
        public Texture2D[] lockedTile = new Texture2D[2];
        private SoundEffect soundCheck;
        public string[] playerMessage = new string[2];
        private bool vsComputer;
        private int compNum;
        public bool gameOver;
        public bool gamePaused;
        private ContentManager c2;
		
		//constructor for the game class - passed the width, height (white and black tiles)
		//and players (human and/or AI)
        public ChessGame(ContentManager content, int width, int height, bool vsComputer, int compPlayer)
        {
            // Kept so setComputerDifficulty can cast the right player; that cast fails in a
            // two-human game.
            compNum = compPlayer;
			
			//sound for check
            soundCheck = content.Load<SoundEffect>("Sounds/Final/gui-drum-roll - Checkmate");
			this.vsComputer = vsComputer;
			
			//initialise the board and game variables
            gameOver = false;
            board = new Board(content, width, height);
            Globals.playerIsHuman[0] = true;
            Globals.playerIsHuman[1] = true;
            Globals.playerIndexes = new PlayerIndex[2];

			//determine if the game is human vs human
            if (!vsComputer)
            {
                players[0] = new PlayerHuman(0, Globals.P1Index, content);//player 1 is white
                Globals.playerIndexes[0] = Globals.P1Index;
                players[0].camera = new CameraManager();
 
                players[1] = new PlayerHuman(1, Globals.P2Index, content);
                Globals.playerIndexes[1] = Globals.P2Index;
                players[1].camera = new CameraManager();
                players[1].camera.changeToBlackCamera();
                

            }
			//else, create an AI player
            else
            {
                CameraManager cameraTemp = new CameraManager();

                // Against the computer both players share one camera, and the gamepad is read from
                // P1Index only; the computer is given PlayerIndex.Four.
                players[compPlayer] = new PlayerComputer(compPlayer, content);
                Globals.playerIsHuman[compPlayer] = false;
                int humanPlayer = (compPlayer + 1) % 2;
                players[humanPlayer] = new PlayerHuman(humanPlayer, Globals.P1Index, content);
                Globals.playerIndexes[humanPlayer] = Globals.P1Index;

                Globals.playerIndexes[compPlayer] = PlayerIndex.Four;


                players[0].camera = cameraTemp;
                players[1].camera = cameraTemp;
                if (humanPlayer == 1) players[1].camera.changeToBlackCamera();

            }
            playerMessage[0] = "";
            playerMessage[1] = "";
            loadSpecialTiles(content);
            players[0].playerOponent = players[1];
            players[1].playerOponent = players[0];
			
			//game player always starts first with white pieces
            players[0].setThinking(true);
        }
		
		//sets the difficulty of the AI player
        public void setComputerDifficulty(int ply)
        {
            ((PlayerComputer)(players[compNum])).ply = ply;
        }
		
		//loads the game tiles...
        public void loadSpecialTiles(ContentManager content)
        {
            c2 = content;
            hilightedTile[0] = content.Load<Texture2D>("Tiles/DC Cursor Logo 2");
            hilightedTile[1] = content.Load<Texture2D>("Tiles/DC Cursor Logo 3");
            possibleMovesTile[0] = content.Load<Texture2D>("Tiles/DC Possible Move 2");
            possibleMovesTile[1] = content.Load<Texture2D>("Tiles/DC Possible Move 4");
            lockedTile[0] = content.Load<Texture2D>("Tiles/DC Possible Move 3");
            lockedTile[1] = content.Load<Texture2D>("Tiles/DC Possible Move 5");
            regularTile[0] = content.Load<Texture2D>("Tiles/Brown Tile");
            regularTile[1] = content.Load<Texture2D>("Tiles/White Tile");
        }
		
		//changes the appearance of the game tiles
        public void changeTiles()
        {
            tileSet++;
            // Cycles through five tile sets, 0 to 4, wrapping back to 0.
            if (tileSet > 4) tileSet = 0;

            if (tileSet == 0)
            {
                regularTile[0] = c2.Load<Texture2D>("Tiles/Brown Tile");
                regularTile[1] = c2.Load<Texture2D>("Tiles/White Tile");
            }
            else if (tileSet == 1)
            {
                regularTile[0] = c2.Load<Texture2D>("Tiles/WhiteTile");
                regularTile[1] = c2.Load<Texture2D>("Tiles/BlackTile");
            }
            else if (tileSet == 2)
            {
                regularTile[0] = c2.Load<Texture2D>("Tiles/WhiteTile1");
                regularTile[1] = c2.Load<Texture2D>("Tiles/BlackTile1");
            }
            else if (tileSet == 3)
            {
                regularTile[0] = c2.Load<Texture2D>("Tiles/WhiteTile2");
                regularTile[1] = c2.Load<Texture2D>("Tiles/BlackTile2");
            }
            else if (tileSet == 4)
            {
                regularTile[0] = c2.Load<Texture2D>("Tiles/WhiteTile3");
                regularTile[1] = c2.Load<Texture2D>("Tiles/BlackTile3");
            }

        }

        public void Update(GameTime gameTime)
        {
			//this is where players can change their options during the game
			//such as camera angle and game pausing before their next move
            UpdateGamePad(gameTime);
			
			//if the game is still running
			if (!gameOver)
			{
				if (!gamePaused)
				{
					//update the players
					for (int i = 0; i < players.Length; i++)
						players[i].Update(gameTime, board, i == playerTurn, getCameraState());
						
					//if this player has finished their move
					if (!players[playerTurn].isThinking() && !players[playerTurn].animating)
					{
						//reset messages and change to the next players turn
						playerMessage[playerTurn] = "";
						// The turn passes only after the current player has both finished thinking
						// and finished animating its move.
						playerTurn = (playerTurn+1) % 2;
						
						//if the current player is now in check...
						if (board.isCheckForPlayer(board.getPiecePositionsAsArray(), playerTurn))
						{
							playerMessage[playerTurn] = "CHECK";
							soundCheck.Play();
						}
						else if (!Globals.playerIsHuman[playerTurn])
							playerMessage[playerTurn] = "THINKING";

						//find out if the game is over...
						if (board.getAllMovesForPlayer(playerTurn, true, true).Count < 1)
						{
							gameOver = true;
							if (board.isCheckForPlayer(board.getPiecePositionsAsArray(), playerTurn))
								playerWinner = (playerTurn + 1) % 2;
							else playerWinner = -1;
						}

						players[playerTurn].setThinking(true);
					}
				}
				else
				{
					//else if the game is paused, continue moving players' pieces - but don't let them play
					for (int i = 0; i < players.Length; i++)
					{
						// While paused, moves already under way keep animating, and each player's
						// last press time is refreshed so input held during the pause is not taken
						// as a move after resuming.
						players[i].updateAnimation(gameTime, board);
						players[i].lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
					}
				}
			}			
        }

        private void UpdateGamePad(GameTime gameTime)
        {
			if (vsComputer) moveCamera(GamePad.GetState(Globals.P1Index));
			else
			{
				GamePadState gamepadState = GamePad.GetState(Globals.playerIndexes[playerTurn]);
				moveCamera(gamepadState);
			}
			
			//check if the game needs to be paused
			checkForPause(gameTime);
        }
		
		//normal camera controls using the right joystick and triggers on the gamepad
        private void moveCamera(GamePadState gamepadState)
        {
            // Stick and trigger values, each in -1..1 or 0..1, are scaled per frame; full right
            // stick turns the camera by 1/45 radian each update.
            players[playerTurn].camera.circleCamera(-gamepadState.ThumbSticks.Right.X / 45);
            players[playerTurn].camera.changeCameraHeight(gamepadState.ThumbSticks.Right.Y*14);
            players[playerTurn].camera.zoomCamera(gamepadState.Triggers.Left * 0.35f);
            players[playerTurn].camera.zoomCamera(-gamepadState.Triggers.Right * 0.35f);
        }
        
		//checks both players to see if the game needs to be paused...
		private void checkForPause(GameTime gameTime)
        {
            double time = gameTime.TotalGameTime.TotalMilliseconds - lastStartPress;
            // lastStartPress starts at 1, so Start is ignored during the first 501 ms of real
            // time.
            if (time >= 500)//only allow start button to work once every 500ms
            {
                for (int i = 0; i < Globals.playerIndexes.Length; i++)
                {
                    GamePadState gamepadState = GamePad.GetState(Globals.playerIndexes[i]);
                    // Anyone may pause, but only the player who paused can resume.
                    if (gamepadState.Buttons.Start == ButtonState.Pressed && (!gamePaused || i == Globals.playerWhoPaused))
                    {
                        Globals.playerWhoPaused = i;
                        lastStartPress = gameTime.TotalGameTime.TotalMilliseconds;
                        gamePaused = !gamePaused;
                        
                        break;
                    }
                }
            }
        }

        //returns the game board object
        public Board getBoard()
        {
            return board;
        }

        //returns a given player
        public Player getPlayer(int i)
        {
            return players[i];
        }

        //returns the current player
        public Player getCurrentPlayer()
        {
            return players[playerTurn];
        }

        //returns the current player number
        public int getCurrentPlayerNumber()
        {
            return playerTurn;
        }

        //returns the available moves for the selected piece
        public LinkedList<Vector2> getDestinations()
        {
            return players[playerTurn].getDesitinations();
        }

        //determines if the current player is already animating a move
        public bool getIsAnimating()
        {
            return players[playerTurn].animating;
        }

        //gets the current animation for the player
        public Animation getAnimation()
        {
            return players[playerTurn].animation;
        }

        //gets the state of the player's camera
        private int getCameraState()
        {
            float cameraAngle = players[playerTurn].camera.getAngle();
            float fullCircle = MathHelper.TwoPi;
            float sectionCircle = MathHelper.PiOver4;

            // Splits the camera angle, in 0..2π, into four quarter-turn sectors centred on 0, π/2,
            // π and 3π/2; any angle outside those ranges returns 6.
            if (cameraAngle < sectionCircle || cameraAngle > fullCircle - sectionCircle) return 0;
            if (cameraAngle < 3 * sectionCircle) return 1;
            if (cameraAngle < 5 * sectionCircle) return 2;
            if (cameraAngle < 7 * sectionCircle) return 3;
            return 6;
        }

        public string[] getRunningThreads()
        {
            int MAXTHREADS = 4;
            int THREADINFOS = 4;

            string[] threadInfo = new string[MAXTHREADS*THREADINFOS];

            // Assumes player 1 is the computer; in any other setup this cast throws.
            PlayerComputer pc = ((PlayerComputer)(players[1]));
            if (playerTurn == 1 && pc.ai != null)
            {
                for (int i = 0; i < pc.ai.Length; i++)
                {
                    if (pc.ai[i].isThinking())
                        threadInfo[((i + 1) * THREADINFOS) - THREADINFOS] = "T";
                    else
                        threadInfo[((i + 1) * THREADINFOS) - THREADINFOS] = "X";

                    threadInfo[((i + 1) * THREADINFOS) - THREADINFOS + 1] = Convert.ToString(pc.ai[i].totalMoves);
                    threadInfo[((i + 1) * THREADINFOS) - THREADINFOS + 2] = Convert.ToString(pc.ai[i].movesChecked);
                    threadInfo[((i + 1) * THREADINFOS) - THREADINFOS + 3] = Convert.ToString(pc.ai[i].totalMoves - pc.ai[i].movesChecked);
                }
                // Slots for threads beyond pc.ai.Length are filled with placeholders, so four
                // threads fit at most.
                for (int i = pc.ai.Length; i < MAXTHREADS; i++)
                {
                    threadInfo[(i + 1) * THREADINFOS - THREADINFOS] = "X";
                    threadInfo[(i + 1) * THREADINFOS - THREADINFOS + 1] = "-";
                    threadInfo[(i + 1) * THREADINFOS - THREADINFOS + 2] = "-";
                    threadInfo[(i + 1) * THREADINFOS - THREADINFOS + 3] = "-";
                }

            }
            else
            {
                for (int i = 0; i < MAXTHREADS; i++)
                {
                    threadInfo[i * THREADINFOS] = "X";
                    threadInfo[i * THREADINFOS + 1] = "-";
                    threadInfo[i * THREADINFOS + 2] = "-";
                    threadInfo[i * THREADINFOS + 3] = "-";
                }
            }

            return threadInfo;
        }
    }
}
