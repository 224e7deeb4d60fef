/*
 * Runs a chess game in XNA with two modes: a menu mode while menuManager is set, and a play mode
 * once a ChessGame exists. It switches between them by creating or nulling menuManager and chess.
 * Update sends input to whichever screen is on top, and Draw follows the same choice. In play,
 * every board element goes through the DrawModel overloads, which map tile coordinates to world
 * space with startX, startY and tileSize, then shift everything by sX and sY so the selected tile
 * sits at the world origin. Each player also gets a small viewport showing an avatar, a name and a
 * status message.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace DragonChess
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class DragonChess : Microsoft.Xna.Framework.Game
    {
        private const float LightHeight = 600f;
        private const float LightRotationRadius = 800f;
        private const float LightRotationSpeed = 0.5f;

        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;

        /// <summary>
        /// Non-null exactly while the menu mode is active, and Update and Draw test it first to
        /// choose between menus and the board. newChessGame sets it to null, and leaving a game
        /// creates a new one.
        /// </summary>
        private MenuManager menuManager;
        private EnviromentManager enviroment;
        private ModelPieceManager pieceManager;
        /// <summary>
        /// Created on demand in Update or Draw while Globals.promotion is set, and dropped once a
        /// piece is chosen, so each promotion starts with a fresh menu.
        /// </summary>
        private PromotionMenu promoMenu;
        private Instructions instructions;
        private Credits credits;

        /// <summary>
        /// The running game, null in menu mode. Draw's game branch and every DrawModel overload
        /// read the current player's camera from it, so they must run only while it is set.
        /// </summary>
        private ChessGame chess;

        /// <summary>
        /// Like promoMenu, these are created on demand and set back to null when their state ends;
        /// Draw also clears them on each frame their flag is off.
        /// </summary>
        private PauseGameMenu pauseGame;
        private GameOver gameOver;

        /// <summary>
        /// The full back-buffer viewport, captured in LoadContent. Draw restores it after the
        /// avatar boxes have narrowed the viewport.
        /// </summary>
        private Viewport defaultViewport;
        /// <summary>
        /// Avatar boxes for players 0 and 1, placed in LoadContent in the top-left and top-right
        /// corners.
        /// </summary>
        private Viewport[] playerViewport = new Viewport[2];
        /// <summary>
        /// Rasterizer state with the scissor test on, used only around the avatar box clears in
        /// DrawAvatar.
        /// </summary>
        private RasterizerState avatarClearState = new RasterizerState { ScissorTestEnable = true };

        /// <summary>
        /// World units per board square; DrawModel multiplies tile coordinates by it.
        /// </summary>
        private int tileSize = 100;

        /// <summary>
        /// World X and Z of tile (0,0). Update recomputes them from the board size when a game
        /// starts. An 8x8 board gives -350 and 450, and a 16x10 board gives -750 and 550, which
        /// centres columns on X=0 and rows on Z=100, where drawBoardBase places the base.
        /// </summary>
        private int startX = -750;
        private int startY = 500;

        private SpriteFont font;
        private SpriteFont clockfont;
        private SpriteFont updateFont;
        private Texture2D playerBackground;
        private Texture2D playerForeground;
        private Texture2D sky;
        /// <summary>
        /// Whether the computer plays one side. Together with compPlayer, it blanks the tile label
        /// on the computer's turn.
        /// </summary>
        private bool vsComp;

        /// <summary>
        /// Label drawn at the top of the screen by DrawGameInfo and filled by
        /// obtainPieceNameOnSelectedTile.
        /// </summary>
        private string selectedTile = "";
        private int compPlayer = 1;

        Vector4 lightColor = new Vector4(1, 1, 1, 1);
        Vector4 ambientLightColor = new Vector4(0.2f, 0.2f, 0.2f, 1);
        float shininess = 0.3f;
        float specularPower = 4;
        bool rotateLight = true;
        float lightRotation;

        /// <summary>
        /// Added to the Y of every model, with castle models lowered a further 25. With sr it also
        /// sets the fixed look-at point: sr * -Up * raise = 1.8 * (0, 40, 0) = (0, 72, 0).
        /// </summary>
        float raise = -40;
        float sr = 1.8f;

        bool boolio = false;

        /// <summary>
        /// World offsets added to every model's X and Z. Update sets them so the selected tile
        /// lands at the origin, or to zero when the player centres the board.
        /// </summary>
        public float sX = 0;
        public float sY = 0;

        /// <summary>
        /// Texture put on the board base model in drawBoardBase.
        /// </summary>
        Texture2D blacky;

        public DragonChess()
        {
            // Asks for a 1280x720 back buffer; the right-hand avatar box position in LoadContent
            // is derived from the resulting viewport width.
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";

            // The gamer services component must be registered for Gamer.SignedInGamers and avatar
            // rendering, which setPlayerNames and LoadUserAvatar use.
            Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // The menu gets a fresh, zeroed GameTime here. It must exist before base.Initialize,
            // which calls LoadContent and so menuManager.LoadContent.
            menuManager = new MenuManager(new GameTime());
            enviroment = new EnviromentManager(Content);
            pieceManager = new ModelPieceManager(Content);

            font = Content.Load<SpriteFont>("Fonts/HUDFont");
            clockfont = Content.Load<SpriteFont>("Fonts/ClockFont");
            updateFont = Content.Load<SpriteFont>("Fonts/InGameInfo");
            blacky = Content.Load<Texture2D>("Textures/black");
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Captures the full-screen viewport before anything changes it. Box 0 is 200x250 at
            // (60,30). Box 1 copies it and moves to the right edge with the same 60-pixel margin,
            // e.g. 1280 - 200 - 60 = 1020.
            defaultViewport = GraphicsDevice.Viewport;
            playerViewport[0] = defaultViewport;
            playerViewport[0].Width = 200;
            playerViewport[0].Height = 250;
            playerViewport[0].X = 60;
            playerViewport[0].Y = 30;
            playerViewport[1] = playerViewport[0];
            playerViewport[1].X = GraphicsDevice.Viewport.Width - playerViewport[1].Width - 60;
            playerBackground = Content.Load<Texture2D>("Images\\DC_GUI_PlayerBoxBackground");
            playerForeground = Content.Load<Texture2D>("Images\\DC_GUI_PlayerBox");

            menuManager.LoadContent(Content);
        }

        /// <summary>
        /// Unload the game contents.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Menu mode. An open instructions or credits screen takes all input until its quit
            // flag is set, and only then does the main menu update again.
            if (menuManager != null)
            {
                if (instructions != null)
                {
                    instructions.Update(gameTime);
                    if (instructions.quit)
                    {
                        instructions = null;
                    }
                }
                else if (credits != null)
                {
                    credits.Update(gameTime);
                    if (credits.quit)
                    {
                        credits = null;
                    }
                }
                else
                {
                    // systemExit is tested before this frame's menu update, so it reflects what
                    // the menu set on an earlier frame.
                    if (menuManager.systemExit)
                    {
                        this.Exit();
                    }
                    menuManager.Update(gameTime);

                    // Standard chess uses an 8x8 board and the dragon variant a 16x10 one; the
                    // first flag found set wins. newChessGame clears menuManager, so from the next
                    // frame Update takes the game branch.
                    if (menuManager.startChess)
                    {
                        newChessGame(8, 8, gameTime);
                    }
                    else if (menuManager.startDragonChess)
                    {
                        newChessGame(16, 10, gameTime);
                    }
                    else if (menuManager.instructions)
                    {
                        // The request flag is reset before the screen opens, so the screen is not
                        // reopened after it quits.
                        menuManager.instructions = false;
                        instructions = new Instructions(Content, menuManager.controllingPlayer);
                    }
                    else if (menuManager.credits)
                    {
                        menuManager.credits = false;
                        credits = new Credits(Content, menuManager.controllingPlayer);
                    }

                    // startX and startY are computed only here. This still runs in the frame a
                    // game starts, and during play they keep that value until the next game.
                    if (chess != null)
                    {
                        startX = -(chess.getBoard().getWidth() * 50) + 50;
                        startY = (chess.getBoard().getHeight() * 50) + 50;
                    }
                }
            }
            else
            {

                // In game mode a pending promotion blocks everything else, including chess.Update.
                // After it come pause, then game over, and otherwise camera tracking.
                if (Globals.promotion)
                {
                    if (promoMenu == null)
                    {
                        promoMenu = new PromotionMenu(Content, chess, chess.getBoard().width != 8);
                    }
                    promoMenu.Update(gameTime);
                    if (promoMenu.chosen)
                    {
                        Globals.promotion = false;
                        promoMenu = null;
                    }
                }
                else
                {
                    if (chess.gamePaused)
                    {
                        if (pauseGame == null)
                        {
                            // The pause menu is bound to the controller of the player who paused.
                            pauseGame = new PauseGameMenu(Content, Globals.playerIndexes[Globals.playerWhoPaused]);
                        }
                        pauseGame.Update(gameTime);
                        if (pauseGame.unpause)
                        {
                            chess.gamePaused = false;
                            pauseGame = null;
                        }
                        else if (pauseGame.exit)
                        {
                            // Leaving to the menu creates and loads a new MenuManager and forgets
                            // the stored controller assignments so they are chosen again. It also
                            // clears chess, so Draw shows the menu on the next frame.
                            menuManager = new MenuManager(gameTime);
                            Globals.haveP1Index = false;
                            Globals.haveP2Index = false;
                            menuManager.LoadContent(Content);
                            chess = null;

                        }
                    }
                    else if (chess.gameOver)
                    {
                        if (gameOver == null)
                        {
                            gameOver = new GameOver(Content, chess.playerWinner);
                        }
                        gameOver.Update(gameTime);
                        if (gameOver.exit)
                        {
                            menuManager = new MenuManager(gameTime);
                            Globals.haveP1Index = false;
                            Globals.haveP2Index = false;
                            menuManager.LoadContent(Content);
                            chess = null;
                        }
                    }
                    else
                    {
                        // Camera tracking uses the current player. centerBoard aims the camera at
                        // the origin and removes the board shift.
                        Player p = chess.getPlayer(chess.getCurrentPlayerNumber());
                        if (p.centerBoard)
                        {
                            p.camera.setCameraTarget(Vector3.Zero);
                            sX = 0;
                            sY = 0;
                            
                        }
                        else
                        {
                            Player t = chess.getCurrentPlayer();
                            Vector2 sT = t.selectedTile;
                            // The camera target is 50 * (tile + half the board size) on each axis.
                            // For example, tile (2,5) on an 8x8 board gives (300, 0, 450).
                            Vector3 sP = new Vector3(50 * (sT.X + (chess.getBoard().width / 2)), 0, 50 * (sT.Y + (chess.getBoard().height / 2)));
                            t.camera.setCameraTarget(sP);

                            // sX and sY move the board so the selected tile sits at X = Z = 0,
                            // because a tile's X becomes startX + 100x + sX = 100(x - selected x).
                            // For an 8x8 board and tile (2,5), sX = -200 + 400 - 50 = 150 and sY =
                            // 500 - 400 - 50 = 50.
                            sX = -100 * sT.X + 50 * chess.getBoard().width - 50;
                            sY = 100 * sT.Y - 50 * chess.getBoard().height - 50;

                            // After a selection change the shift slides linearly from the previous
                            // tile's offsets over 175 ms, so at 87.5 ms the offsets are halfway.
                            // Once the fraction reaches 1 the flag is cleared and the new offsets
                            // apply directly.
                            if(t.animateCameraShift)
                            {
                                Vector2 pT = t.getPreviousSelected();
                                double time = t.getTimeOfNewSelection();
                                double percentTime = (gameTime.TotalGameTime.TotalMilliseconds - time)/175.0;

                                if(percentTime >= 1)
                                    t.animateCameraShift = false;
                                else
                                {
                                    float sPrev = -100 * pT.X + 50 * chess.getBoard().width - 50;
                                    float sYPrev = 100 * pT.Y - 50 * chess.getBoard().height - 50;

                                    double differenceX = (sX - sPrev)*percentTime;
                                    double differenceY = (sY - sYPrev)*percentTime;

                                    sX = (float)(sPrev + differenceX);
                                    sY = (float)(sYPrev + differenceY);

                                }
                            }
                        }
                    }
                    // chess.Update runs on every frame without a promotion, including while paused
                    // or over. Any exception from it or from the label lookup is caught and
                    // discarded, and the frame goes on to base.Update.
                    try
                    {
                        chess.Update(gameTime);
                        obtainPieceNameOnSelectedTile();
                    }
                    catch (Exception e)
                    {
                        e.ToString();
                    }
                }

            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Sets the HUD label to the name of the piece on the current player's selected tile,
        /// indexing tiles by that tile's integer [x, y]. A null board cell gives "Corner Tile", and
        /// on the computer's turn in a game against it the label is empty.
        /// </summary>
        private void obtainPieceNameOnSelectedTile()
        {
            if (!vsComp || chess.playerTurn != compPlayer)
            {
                Vector2 playerSelectedTile = chess.getCurrentPlayer().selectedTile;
                Tile[,] tiles = chess.getBoard().getTiles();
                Tile tile = tiles[(int)playerSelectedTile.X, (int)playerSelectedTile.Y];
                if (tile == null)
                {
                    selectedTile = "Corner Tile";
                }
                else
                    selectedTile = pieceManager.getName(tile.piece);
            }
            else
            {
                selectedTile = "";
            }
        }

        private void newChessGame(int width, int height, GameTime gameTime)
        {
            // The computer settings are copied out first because menuManager is discarded at the
            // end of this method.
            vsComp = menuManager.vsComputer;
            compPlayer = menuManager.computerPlayerNumber;
            chess = new ChessGame(Content, width, height, vsComp, compPlayer);
            chess.getPlayer(0).avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.MaleSurprised);
            chess.getPlayer(1).avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.FemaleYawn);
            if (menuManager.vsComputer)
            {
                chess.setComputerDifficulty(menuManager.compDifficulty);
            }
            // setPlayerNames reads the menu's difficulty names, so it must run before menuManager
            // is set to null below.
            setPlayerNames();

            // -1 means there is no capture to report, so DrawGameInfo shows no capture line at the
            // start of a game.
            Globals.pieceTaken = -1;
            menuManager.stopMusic();
            menuManager = null;

            LoadUserAvatar(gameTime, 0);
            LoadUserAvatar(gameTime, 1);
        }

        /// <summary>
        /// Players 0 and 1 start with default names. Against the computer, its side takes the
        /// difficulty name at index compDifficulty - 1, so difficulty is 1-based. The human side,
        /// (computer + 1) % 2, is 0 when the computer is 1, and takes the gamertag signed in on
        /// P1Index if there is one. In two-player games each side takes the gamertag for its own
        /// controller. An exception during that lookup is discarded, leaving any name not yet set
        /// at its default.
        /// </summary>
        private void setPlayerNames()
        {
            chess.getPlayer(0).name = "Player 1";
            chess.getPlayer(1).name = "Player 2";
            if (vsComp)
            {
                chess.getPlayer(compPlayer).name = menuManager.aiDifficulties[menuManager.compDifficulty -1];
                int playerNumber = (menuManager.computerPlayerNumber + 1) % 2;
                if (Gamer.SignedInGamers[Globals.P1Index] != null)
                {
                    chess.getPlayer(playerNumber).name = Gamer.SignedInGamers[Globals.P1Index].Gamertag;
                }
            }
            else
            {
                try
                {
                    if (Gamer.SignedInGamers[Globals.P1Index] != null)
                    {
                        chess.getPlayer(0).name = Gamer.SignedInGamers[Globals.P1Index].Gamertag;
                    }
                    if (Gamer.SignedInGamers[Globals.P2Index] != null)
                    {
                        chess.getPlayer(1).name = Gamer.SignedInGamers[Globals.P2Index].Gamertag;
                    }
                }
                catch (Exception e)
                {
                    e.ToString();
                }
            }
        }

        /// <summary>
        /// Gives player i an avatar renderer at most once; if one already exists, nothing happens.
        /// A signed-in gamer on that player's controller supplies their avatar, replaced by a
        /// random one when it is invalid. With no gamer, a random avatar is made only after 3
        /// seconds of total game time. Before that the renderer and description stay null, so
        /// DrawAvatar and DrawPlayerStats skip that player.
        /// </summary>
        private void LoadUserAvatar( GameTime gameTime, int i)
        {
            PlayerIndex currentController;
            currentController = Globals.playerIndexes[i];
            if (chess.getPlayer(i).avatarRenderer != null)
                return;

            if (Gamer.SignedInGamers[currentController] != null)
            {
                chess.getPlayer(i).avatarDescription = Gamer.SignedInGamers[currentController].Avatar;

                if (!chess.getPlayer(i).avatarDescription.IsValid)
                    chess.getPlayer(i).avatarDescription = AvatarDescription.CreateRandom();


                // Set up the helper object we need in order to draw the avatar.
                chess.getPlayer(i).avatarRenderer = new AvatarRenderer(chess.getPlayer(i).avatarDescription);
            }

            else //No gamer is signed in on this controller, use random avatar
            {
                // Wait a few seconds before creating a random avatar.
                if (gameTime.TotalGameTime.TotalSeconds > 3)
                {
                    chess.getPlayer(i).avatarDescription = AvatarDescription.CreateRandom();

                    // Set up the helper object we need in order to draw the avatar.
                    chess.getPlayer(i).avatarRenderer = new AvatarRenderer(chess.getPlayer(i).avatarDescription);
                }
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // SpriteBatch leaves its own blend, depth and sampler states on the device, so the 3D
            // states are restored at the start of every frame. The viewport is reset because
            // DrawAvatar leaves it on a player box.
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
            GraphicsDevice.Viewport = defaultViewport;

            if (menuManager != null)
            {
                // In menu mode the screen is cleared to black, and an open instructions or credits
                // screen is drawn in place of the menu.
                GraphicsDevice.Clear(Color.Black);
                if (instructions != null)
                {
                    instructions.Draw(gameTime, spriteBatch);
                }
                else if (credits != null)
                {
                    credits.Draw(gameTime, spriteBatch);
                }
                else
                    menuManager.Draw(gameTime, spriteBatch);
            }
            else
            {
                
                // Draw order matters here. Environment, tiles, board base, pieces, captured
                // pieces, sky and the moving piece are drawn first, then HUD text and the avatar
                // boxes. The viewport goes back to full screen before the overlays and the pause,
                // game-over and promotion menus, so those cover the whole screen.
                GraphicsDevice.Clear(Color.CornflowerBlue);

                if (enviroment != null)
                {
                    DrawCastle(enviroment.getModel(), null, enviroment.getPosition(), 0);
                }
                drawTiles();
                drawBoardBase();
                drawPieces();
                drawCapturedPieces();
                drawSky();
                drawAnimatingPiece(gameTime);
                DrawGameInfo();
                DrawPlayerStats(0);
                DrawPlayerStats(1);
                DrawAvatar(0);
                DrawAvatar(1);
                GraphicsDevice.Viewport = defaultViewport;
                if (chess.overlays != null)
                    chess.overlays.Draw(gameTime, spriteBatch);
                if (chess.gamePaused)
                {
                    DrawPauseMenu(gameTime, spriteBatch);
                }
                else
                {
                    // Clearing a menu whenever its state is off means the next pause, game over or
                    // promotion opens a fresh one.
                    pauseGame = null;
                }
                if (chess.gameOver)
                {
                    DrawGameOverScreen(gameTime, spriteBatch);
                }
                else
                {
                    gameOver = null;
                }
                if (Globals.promotion)
                {
                    DrawPromotionMenu(gameTime, spriteBatch);
                }
                else
                {
                    promoMenu = null;
                }
            }
            GraphicsDevice.Viewport = defaultViewport;
            base.Draw(gameTime);
        }

        private void drawSky()
        {
            // The six-argument call picks the scaled overload, placing the sky plane at grid (4,4)
            // with height -100 and scale 2.2.
            DrawModel(enviroment.getSkyPlane(), 4, 4, -100, 2.2f, 0);
        }

        private void drawCapturedPieces()
        {
            // Captured pieces are shown only on the wider dragon-variant board.
            if (chess.getBoard().width > 8)
            {
                drawBlackPrison();
                drawWhitePrison();
            }
        }

        /// <summary>
        /// Lays out up to 18 captured black pieces in two 3x3 blocks, filling rows of three. The
        /// first block sits at columns 0-2 facing 135 degrees and the second at columns 13-15
        /// facing 225, both on rows 0-2. The first -1 entry ends the list. For example, the tenth
        /// piece (index 9) is the first of the second block, at column 13, row 0.
        /// </summary>
        private void drawBlackPrison()
        {
            int[] black = chess.getBoard().blackPrison;
            float angle = 135;
            int index = 0;
            for (int x = 0; x < 2; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    for (int z = 0; z < 3; z++)
                    {
                        if (black[index] == -1)
                            return;
                        DrawModel(pieceManager.getPiece(black[index]), z + x * 13, y, angle);
                        index++;
                    }
                }
                angle = 225;
            }
        }

        

        /// <summary>
        /// Uses the same layout as drawBlackPrison for white pieces, mirrored to rows 9, 8 and 7
        /// and facing 45, then 315 degrees.
        /// </summary>
        private void drawWhitePrison()
        {
            int[] white = chess.getBoard().whitePrison;
            float angle = 45;
            int index = 0;
            for (int x = 0; x < 2; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    for (int z = 0; z < 3; z++)
                    {
                        if (white[index] == -1)
                            return;
                        DrawModel(pieceManager.getPiece(white[index]), z + x * 13, 9 - y, angle);
                        index++;
                    }
                }
                angle = 315;
            }
        }

        /// <summary>
        /// Draws up to nine captured black pieces in one 3x3 block at columns and rows 0-2, facing
        /// 120 degrees, and stops at the first -1.
        /// </summary>
        private void drawBlackPrison1()
        {
            int[] black = chess.getBoard().blackPrison;
            for (int y = 0; y < 3; y++)
            {
                for (int x = 0; x < 3; x++)
                {
                    if (black[x + (3 * y)] == -1)
                        return;
                    DrawModel(pieceManager.getPiece(black[x + (3 * y)]), x, y, 120);
                }
            }
        }

        /// <summary>
        /// Draws HUD text in screen space. The selected tile's label goes at the top, and the last
        /// captured piece's name goes near the bottom while Globals.pieceTaken is not -1.
        /// </summary>
        public void DrawGameInfo()
        {
            spriteBatch.Begin();
            spriteBatch.DrawString(updateFont, selectedTile, new Vector2(550, 30), Color.Yellow);
            if (Globals.pieceTaken != -1)
            {
                spriteBatch.DrawString(updateFont, pieceManager.getName(Globals.pieceTaken) + " Captured", new Vector2(480, 630), Color.Yellow);
            }
            spriteBatch.End();
        }

        /// <summary>
        /// Writes the name under player i's avatar box and the player's message 32 pixels below it,
        /// e.g. at Y 280 and 312 for the boxes set in LoadContent. Nothing is drawn until the
        /// player has both a name and an avatar description.
        /// </summary>
        public void DrawPlayerStats(int i)
        {
            Player p = chess.getPlayer(i);
            if (p.name == null || p.avatarDescription == null)
                return;
            spriteBatch.Begin();
            spriteBatch.DrawString(font, p.name, new Vector2(playerViewport[i].X, playerViewport[i].Y + playerViewport[i].Height), Color.Yellow);
            spriteBatch.DrawString(font, chess.playerMessage[i], new Vector2(playerViewport[i].X, playerViewport[i].Y + playerViewport[i].Height + 2 + 30), Color.Yellow);
            spriteBatch.End();
        }

        public void drawDragonChessCornerTiles()
        {
            // Places corner tile models at (1,1), (14,1), (1,8) and (14,8), at height -1.5; the
            // row-8 pair is turned 180 degrees.
            DrawModel(enviroment.getCornerTile(), 1, 1, -1.5f, 0);
            DrawModel(enviroment.getCornerTile(), 14, 1, -1.5f, 0);
            DrawModel(enviroment.getCornerTile(), 1, 8, -1.5f, 180);
            DrawModel(enviroment.getCornerTile(), 14, 8, -1.5f, 180);
        }

        public void drawBoardBase()
        {
            // Both bases sit at (0, 23, 100), the board centre in Z, rotated 90 degrees and
            // textured with blacky. DrawCastle lowers them by a further 25.
            if (chess.getBoard().width > 8)
            {
                DrawCastle(enviroment.getBoardBase(), blacky, new Vector3(0, 23, 100), 90);
            }
            else
            {
                DrawCastle(enviroment.getRegularBoardBase(), blacky, new Vector3(0, 23, 100), 90);
            }
        }

        /// <summary>
        /// Draws every non-null square at height -55. The current player's selected square uses
        /// that player's highlight texture. A square in chess.getDestinations uses the mover's
        /// locked texture while Globals.holdPose is set, and the possible-move texture otherwise.
        /// All other squares alternate by (x + y + 1) % 2, so (0,0) gets regularTile[1] and (1,0)
        /// gets regularTile[0].
        /// </summary>
        public void drawTiles()
        {
            if (chess == null)
                return;
            Board board = chess.getBoard();
            Tile[,] tiles = board.getTiles();
            if (board.getHeight() > 8)
            {
                drawDragonChessCornerTiles();
            }
            for (int y = 0; y < board.getHeight(); y++)
            {
                for (int x = 0; x < board.getWidth(); x++)
                {
                    if (tiles[x, y] != null)
                    {
                        if (!chess.getCurrentPlayer().selectedTile.Equals(new Vector2(x, y)))
                        {
                            int color = (x + y + 1) % 2;
                            bool isDestination = false;
                            LinkedList<Vector2> destinationList = chess.getDestinations();
                            foreach (Vector2 destination in destinationList)
                            {
                                if (x == (int)destination.X && y == (int)destination.Y)
                                {
                                    isDestination = true;
                                    if (Globals.holdPose)
                                    {
                                        DrawModel(tiles[x, y].tileModel, chess.lockedTile[chess.playerTurn], x, y, -55, 0);
                                    }
                                    else
                                        DrawModel(tiles[x, y].tileModel, chess.possibleMovesTile[chess.playerTurn], x, y, -55, 0);
                                    break;
                                }

                            }
                            if (!isDestination)
                            {
                                DrawModel(tiles[x, y].tileModel, chess.regularTile[color], x, y, -55, 0);
                            }
                        }
                        else
                            DrawModel(tiles[x, y].tileModel, chess.hilightedTile[chess.getCurrentPlayerNumber()], x, y, -55, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the piece on every non-null square except the destination square of a running
        /// animation, which drawAnimatingPiece draws in transit. Pieces numbered below 7 face 0
        /// degrees and the rest face 180.
        /// </summary>
        public void drawPieces()
        {
            if (chess == null)
                return;
            Board board = chess.getBoard();
            Tile[,] tiles = board.getTiles();
            for (int y = 0; y < board.getHeight(); y++)
            {
                for (int x = 0; x < board.getWidth(); x++)
                {
                     
                    if (tiles[x, y] != null)
                    {
                        if (!chess.getIsAnimating() ||
                            chess.getAnimation().move.to.X != x ||
                            chess.getAnimation().move.to.Y != y)
                        {
                            float angle = 180;
                            if (tiles[x, y].piece < 7)
                            {
                                angle = 0;
                            }
                            DrawModel(pieceManager.getPiece(tiles[x, y].piece), x, y, angle);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the moving piece at the position the animation reports for this frame, passing it
        /// as grid X, grid Y and height to the float overload. Its facing follows the same below-7
        /// rule as drawPieces.
        /// </summary>
        public void drawAnimatingPiece(GameTime gameTime)
        {
            if (!chess.getIsAnimating())
                return;
            Animation a = chess.getAnimation();
            float angle = 180;
            if (a.movingPiece < 7)
            {
                angle = 0;
            }
            Vector3 pos = a.getMovingPiecePosition(gameTime);
            DrawModel(pieceManager.getPiece(a.movingPiece), pos.X, pos.Y, pos.Z, angle);
        }

        /// <summary>
        /// The int overloads only fill in defaults (no texture, height 0, angle 0) and chain to the
        /// grid-to-world overload below.
        /// </summary>
        public void DrawModel(Model model, int x, int y)
        {
            DrawModel(model, x, y, 0, 0);
        }
        public void DrawModel(Model model, Texture2D texture, int x, int y)
        {
            DrawModel(model, texture, x, y, 0, 0);
        }
        public void DrawModel(Model model, int x, int y, float angle)
        {
            DrawModel(model, x, y, 0, angle);
        }
        public void DrawModel(Model model, Texture2D texture, int x, int y, float angle)
        {
            DrawModel(model, texture, x, y, 0, angle);
        }
        public void DrawModel(Model model, int x, int y, int z, float angle)
        {
            DrawModel(model, null, x, y, z, angle);

        }
        /// <summary>
        /// Converts grid to world coordinates: X = startX + x * tileSize, Z = startY - y *
        /// tileSize, Y = height. With startX -350 and startY 450, tile (3,2) lands at X -50, Z 250.
        /// </summary>
        public void DrawModel(Model model, Texture2D texture, int x, int y, int z, float angle)
        {

            Vector3 modelPosition = Vector3.Zero;
            modelPosition.X = startX + (x * tileSize);
            modelPosition.Z = startY - (y * tileSize);
            modelPosition.Y = z;

            DrawModel(model, texture, modelPosition, angle);
        }
        /// <summary>
        /// Float version of the same mapping, for positions between squares such as an animating
        /// piece.
        /// </summary>
        public void DrawModel(Model model, float x, float y, float z, float angle)
        {

            Vector3 modelPosition = Vector3.Zero;
            modelPosition.X = startX + (x * tileSize);
            modelPosition.Z = startY - (y * tileSize);
            modelPosition.Y = z;
            DrawModel(model, modelPosition, angle);
        }

        /// <summary>
        /// Same mapping, then draws with a uniform scale and no texture.
        /// </summary>
        public void DrawModel(Model model, float x, float y, float z, float scale, float angle)
        {

            Vector3 modelPosition = Vector3.Zero;
            modelPosition.X = startX + (x * tileSize);
            modelPosition.Z = startY - (y * tileSize);
            modelPosition.Y = z;
            DrawModel(model, null, modelPosition, scale, angle);
        }

        public void DrawModel(Model model, Vector3 modelPosition, float angle)
        {
            DrawModel(model, null, modelPosition, angle);
        }

        /// <summary>
        /// Renders each mesh with its bone transform, then a rotation about Y by angle degrees,
        /// then a translation to the position plus the sX/sY shift and raise. The view looks from
        /// the current player's camera at the fixed point (0, 72, 0). The projection uses 45
        /// degrees, the current viewport's aspect ratio and a depth range of 1 to 14000. Every mesh
        /// effect must be a BasicEffect, or the cast throws.
        /// </summary>
        public void DrawModel(Model model, Texture2D texture, Vector3 modelPosition, float angle)
        {
            if (model == null)
                return;
            
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    BasicEffect basicEffect = (BasicEffect)effect;
                    // Only this overload turns on the default lights.
                    basicEffect.EnableDefaultLighting();

                    if (texture != null)
                        basicEffect.Texture = texture;

                    CameraManager player = chess.getCurrentPlayer().camera;

                    basicEffect.World = transforms[mesh.ParentBone.Index] 
                        * Matrix.CreateRotationY(MathHelper.ToRadians(angle))
                        * Matrix.CreateTranslation(new Vector3(modelPosition.X + sX, modelPosition.Y + raise, modelPosition.Z + sY));
                    basicEffect.View = Matrix.CreateLookAt(player.getCameraPosition(), sr * -Vector3.Up * raise, Vector3.Up);
                    basicEffect.Projection = Matrix.CreatePerspectiveFieldOfView(
                        MathHelper.ToRadians(45.0f),
                        GraphicsDevice.Viewport.AspectRatio,
                        1.0f, 14000.0f);
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Same as the overload above, but with a uniform scale between rotation and translation
        /// and without enabling default lighting.
        /// </summary>
        public void DrawModel(Model model, Texture2D texture, Vector3 modelPosition, float scale, float angle)
        {
            if (model == null)
                return;

            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    BasicEffect basicEffect = (BasicEffect)effect;
                    

                    if (texture != null)
                        basicEffect.Texture = texture;

                    CameraManager player = chess.getCurrentPlayer().camera;

                    basicEffect.World = transforms[mesh.ParentBone.Index]
                        * Matrix.CreateRotationY(MathHelper.ToRadians(angle))
                        *Matrix.CreateScale(scale)
                        * Matrix.CreateTranslation(new Vector3(modelPosition.X + sX, modelPosition.Y + raise, modelPosition.Z + sY));
                    
                    basicEffect.View = Matrix.CreateLookAt(player.getCameraPosition(), sr * -Vector3.Up * raise, Vector3.Up);
                    basicEffect.Projection = Matrix.CreatePerspectiveFieldOfView(
                        MathHelper.ToRadians(45.0f),
                        GraphicsDevice.Viewport.AspectRatio,
                        1.0f, 14000.0f);
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Draws the environment and the board base. It uses the same transform chain as DrawModel
        /// without scale, lowered a further 25 units so the Y offset is raise - 25 = -65.
        /// </summary>
        public void DrawCastle(Model model, Texture2D texture, Vector3 modelPosition, float angle)
        {
            if (model == null)
                return;

            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    BasicEffect basicEffect = (BasicEffect)effect;

                    if (texture != null)
                        basicEffect.Texture = texture;

                    CameraManager player = chess.getCurrentPlayer().camera;

                    basicEffect.World = transforms[mesh.ParentBone.Index]
                        * Matrix.CreateRotationY(MathHelper.ToRadians(angle))
                        *Matrix.CreateTranslation(new Vector3(modelPosition.X + sX, modelPosition.Y + (raise - 25), modelPosition.Z + sY));

                    basicEffect.View = Matrix.CreateLookAt(player.getCameraPosition(), sr * -Vector3.Up * raise, Vector3.Up);
                    basicEffect.Projection = Matrix.CreatePerspectiveFieldOfView(
                        MathHelper.ToRadians(45.0f),
                        GraphicsDevice.Viewport.AspectRatio,
                        1.0f, 14000.0f);
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Draws player i's box inside its own viewport: first a clear, then a green background on
        /// that player's turn, then the avatar if there is a renderer, and finally the frame on
        /// top.
        /// </summary>
        public void DrawAvatar(int i)
        {
            GraphicsDevice.Viewport = playerViewport[i];

            // Each avatar box is cleared to its own colour before the background, so it never
            // shows the 3D scene underneath. The scissor test keeps the clear inside the box.
            GraphicsDevice.ScissorRectangle = playerViewport[i].Bounds;
            GraphicsDevice.RasterizerState = avatarClearState;
            if (i == 0)
                GraphicsDevice.Clear(Color.White);
            else
                GraphicsDevice.Clear(Color.Black);
            // Restores the culling state without the scissor test, so later drawing is not clipped
            // to the box.
            GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;

            DrawAvatarBackground(i);

            if (chess.getPlayer(i).avatarRenderer != null)
            {
                // Set up the world, view, and projection matrices that
                // will be used to draw the local player's avatar.
                chess.getPlayer(i).avatarRenderer.World = Matrix.CreateRotationY(MathHelper.ToRadians(180)) *
                              Matrix.CreateTranslation(new Vector3(0, -.15f, 0));
                
                // The avatar is turned 180 degrees and lowered 0.15 units. It is viewed from 3
                // units in front at height 1 through a 25 degree field of view, using this box's
                // aspect ratio.
                chess.getPlayer(i).avatarRenderer.View = Matrix.CreateLookAt(new Vector3(0, 1, 3), new Vector3(0, 1, 0), Vector3.Up);

                chess.getPlayer(i).avatarRenderer.Projection = Matrix.CreatePerspectiveFieldOfView(
                                                MathHelper.ToRadians(25),
                                                GraphicsDevice.Viewport.AspectRatio, 0.01f, 200);

                // Draw the avatar.
                chess.getPlayer(i).avatarRenderer.Draw(chess.getPlayer(i).avatarAnimation.BoneTransforms, chess.getPlayer(i).avatarAnimation.Expression);
            }
            DrawAvatarBorder(i);
        }

        public void DrawAvatarBackground(int i)
        {
            // Only the player whose turn it is gets the green-tinted background.
            if (i != chess.playerTurn)
                return;
            spriteBatch.Begin();
            spriteBatch.Draw(playerBackground, new Rectangle(0, 0, playerViewport[i].Width, playerViewport[i].Height), Color.Green);
            spriteBatch.End();
        }

        public void DrawAvatarBorder(int i)
        {
            spriteBatch.Begin();
            // The border is drawn last and stretched over the whole box, so it lies over the
            // background and avatar.
            spriteBatch.Draw(playerForeground, new Rectangle(0, 0, playerViewport[i].Width, playerViewport[i].Height), Color.White);
            spriteBatch.End();
        }

        /// <summary>
        /// Creates the pause menu for the controller of the player who paused if Draw reaches it
        /// before Update has.
        /// </summary>
        public void DrawPauseMenu(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (pauseGame == null)
            {
                pauseGame = new PauseGameMenu(Content, Globals.playerIndexes[Globals.playerWhoPaused]);
            }
            pauseGame.Draw(spriteBatch);
        }

        public void DrawPromotionMenu(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (promoMenu == null)
            {
                // Creates the promotion menu if Update has not already done so, passing whether
                // the board is not 8 wide.
                promoMenu = new PromotionMenu(Content, chess, chess.getBoard().width != 8);
            }
            promoMenu.Draw(spriteBatch);
        }

        public void DrawGameOverScreen(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Unlike the other menus, the game-over screen is drawn only once Update has created
            // it with the winner.
            if (gameOver != null)
            {
                gameOver.Draw(spriteBatch);
            }
        }
    }
}
