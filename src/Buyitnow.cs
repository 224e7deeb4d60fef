/*
 * Runs a title menu for a trial build that offers buying the full game or exiting. LoadContent
 * must run before Update or Draw, since both use the loaded textures, fonts and sounds. Update
 * starts the menu music once and then polls keyboard and player-one gamepad to move the highlight
 * or act on a choice. Draw reads the same current-menu and selection state to paint the list. In
 * full mode the last main option is greyed out, and both input and drawing keep the selection off
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;


namespace DragonChess
{
    class BuyItNow
    {
        // textures
        Texture2D splashScreen;
        Texture2D background;
        Texture2D textBackground;

        // sounds
        SoundEffect dragon;
        SoundEffect up;
        SoundEffect down;
        SoundEffect forward;
        SoundEffect back;

        // exit game
        public bool systemExit = false;

        // start chess
        public bool startChess = false;

        // computer player number
        public int computerPlayerNumber = 1;

        // vs computer
        public bool vsComputer = false;

        // instructions
        public bool instructions = false;

        // credits
        public bool credits = false;

        // Dragon Chess
        public bool startDragonChess = false;

        Song introMusic;

        // play music on this option
        bool playing = false;

        // splash screen; nothing here runs a splash timer or reads press start, so both are off
        bool splashScreenOn = false;
        bool pressStartOn = false;

        // menus
        string[] mainOptions = { "Buy Full Game", "Exit Game" };
        /// <summary>
        /// Each entry is one menu's option list; CurrentMenu indexes into it, so entry 0 is the
        /// main menu.
        /// </summary>
        LinkedList<String[]> optionMenus = new LinkedList<String[]>();

        // selected option
        int CurrentMenu = 0;
        /// <summary>
        /// Holds the highlighted row for each menu, so a menu keeps its own selection separately
        /// from the others.
        /// </summary>
        int[] optionSelected;

        // font
        SpriteFont font;
        SpriteFont startFont;

        /// <summary>
        /// Phase for the press-start colour pulse; DrawPressStart adds 0.01 to it on every call.
        /// </summary>
        double t = 0.01;

        /// <summary>
        /// Time in total game milliseconds of the last accepted press; 0 means input was released
        /// and the next press is taken at once.
        /// </summary>
        double lastButPressTime;

        /// <summary>
        /// Set after Enter or A is accepted so that holding the key does not trigger it again;
        /// cleared once the key is released.
        /// </summary>
        bool waitForALift = false;
        bool waitForBLift = false;

        // comp diffculty
        public int compDifficulty = 1;

        public BuyItNow()
        {
            optionMenus.AddLast(mainOptions);
            // Sized after the lists are added, giving one selection slot per menu, here one.
            optionSelected = new int[optionMenus.Count];
        }

        public void LoadContent(ContentManager content)
        {
            splashScreen = content.Load<Texture2D>("Images/fenneRa");
            background = content.Load<Texture2D>("Images/DC_TitleScreenBackground");
            textBackground = content.Load<Texture2D>("Images/DC_TitleScreenMenuBox");

            font = content.Load<SpriteFont>("Fonts/MenuFont");
            startFont = content.Load<SpriteFont>("Fonts/ShowcardGothic");

            introMusic = content.Load<Song>("Sounds/MenuMusic");

            dragon = content.Load<SoundEffect>("Sounds/dce_dragon-attack-roar");
            up = content.Load<SoundEffect>("Sounds/gui-gong3 - Up Navigate");
            down = content.Load<SoundEffect>("Sounds/gui-gong4 - Down Navigate");
            forward = content.Load<SoundEffect>("Sounds/gui-gong1 - Yes Accept Forward");
            back = content.Load<SoundEffect>("Sounds/gui-gong2 - No Back");

            // Plays the roar once at load, before the menu music starts in the first Update.
            dragon.Play();
        }

        public void Update(GameTime gameTime)
        {
            // Starts the song only on the first Update; later calls skip it because playing stays
            // true.
            if (!playing)
            {
                MediaPlayer.Play(introMusic);
                playing = true;
            }
            handleGameInput(gameTime);
        }

        public void stopMusic()
        {
            MediaPlayer.Stop();
        }

        void handleGameInput(GameTime gameTime)
        {
            // Once a game mode is chosen the menu stops reading input, and Draw likewise draws
            // nothing.
            if (startChess || startDragonChess)
            {
                return;
            }

            #region "Main Menu Controls"

            // Releasing every input clears the debounce time, so a fresh tap is not held back by
            // the 250 ms wait below.
            if (!anyButtonPressed())
            {
                lastButPressTime = 0;
            }
            // While the accept input is still held after a press, the whole frame's input is
            // skipped.
            if (waitForALift)
            {
                GamePadState gamePadState2 = GamePad.GetState(PlayerIndex.One);
                GamePadButtons pad = gamePadState2.Buttons;
                if (Keyboard.GetState().IsKeyDown(Keys.Enter) || pad.A == ButtonState.Pressed)
                {
                    return;
                }
            }
            // Reached only after the hold has ended or was never set, so the flag can be cleared
            // here.
            waitForALift = false;

            if (waitForBLift)
            {
                GamePadState gamePadState2 = GamePad.GetState(PlayerIndex.One);
                GamePadButtons pad = gamePadState2.Buttons;
                if (Keyboard.GetState().IsKeyDown(Keys.Escape) || pad.B == ButtonState.Pressed)
                {
                    return;
                }
            }
            waitForBLift = false;


            String[] optionList = ((String[])optionMenus.ElementAt(CurrentMenu));

            // Repeat delay: a held direction moves the highlight at most once per 250 ms. The
            // stick needs more than 0.8 to move, but anyButtonPressed counts 0.5, so a stick
            // between the two keeps the timer without moving.
            if (gameTime.TotalGameTime.TotalMilliseconds - lastButPressTime < 250)
            {
                return;
            }

            KeyboardState tempKeyState;

            GamePadState gamePadState;

            tempKeyState = Keyboard.GetState();

            gamePadState = GamePad.GetState(PlayerIndex.One);
            if (tempKeyState.IsKeyDown(Keys.Down) ||
                 gamePadState.DPad.Down == ButtonState.Pressed ||
                 gamePadState.ThumbSticks.Left.Y < -.8f)
            {
                down.Play();
                optionSelected[CurrentMenu]++;
                // Wraps past the bottom; with two options, row 1 becomes 2 and 2 % 2 gives 0.
                optionSelected[CurrentMenu] = optionSelected[CurrentMenu] % optionList.Length;
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
            }

            tempKeyState = Keyboard.GetState();

            gamePadState = GamePad.GetState(PlayerIndex.One);
            if (tempKeyState.IsKeyDown(Keys.Up) ||
                 gamePadState.DPad.Up == ButtonState.Pressed ||
                 gamePadState.ThumbSticks.Left.Y > .8f)
            {
                up.Play();
                optionSelected[CurrentMenu]--;
                // Wraps past the top to the last row, for example 0 becomes -1, then 1.
                if (optionSelected[CurrentMenu] < 0)
                    optionSelected[CurrentMenu] = optionList.Length - 1;

                // Outside trial mode the last main option is greyed out, so moving up onto it
                // lands one row higher; with two options that is row 0.
                if (!Guide.IsTrialMode && CurrentMenu == 0 && optionSelected[CurrentMenu] == optionList.Length - 1)
                {
                    optionSelected[CurrentMenu] = optionList.Length - 2;
                }

                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
            }

            tempKeyState = Keyboard.GetState();

            gamePadState = GamePad.GetState(PlayerIndex.One);
            if (tempKeyState.IsKeyDown(Keys.Enter) ||
                 gamePadState.Buttons.A == ButtonState.Pressed)
            {
                forward.Play();
                waitForALift = true;
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;

                // Only in trial mode does accepting the last main option open the marketplace for
                // player one.
                if (Guide.IsTrialMode && CurrentMenu == 0 && optionSelected[CurrentMenu] == optionList.Length - 1)
                {
                    Guide.ShowMarketplace(PlayerIndex.One);
                }
                else
                {
                    switch (CurrentMenu)
                    {
                    }
                }
            }

            if (Keyboard.GetState().IsKeyDown(Keys.Escape) ||
                GamePad.GetState(PlayerIndex.One).Buttons.B == ButtonState.Pressed)
            {
                // Blocks repeats until Escape or B is let go, just as the accept hold does.
                waitForBLift = true;
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
                back.Play();

                switch (CurrentMenu)
                {
                    // The main menu is the top level, so going back there changes nothing.
                    case 0:
                        break;
                    case 1:
                        optionSelected[CurrentMenu] = 0;
                        CurrentMenu = 0;
                        break;
                    case 2:
                        optionSelected[CurrentMenu] = 0;
                        CurrentMenu = 1;
                        break;
                    case 3:
                        optionSelected[CurrentMenu] = 0;
                        CurrentMenu = 2;
                        break;
                }
            }

            #endregion
        }

        //code to see if any button is pressed
        bool anyButtonPressed()
        {
            // Reports whether any menu input is held, using a lower stick threshold of 0.5 than
            // handleGameInput uses to move.
            KeyboardState tempKeyState = Keyboard.GetState();

            GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);

            if (tempKeyState.IsKeyDown(Keys.Up) ||
                 gamePadState.DPad.Up == ButtonState.Pressed ||
                 gamePadState.ThumbSticks.Left.Y > .5f)
            {
                return true;
            }

            if (tempKeyState.IsKeyDown(Keys.Down) ||
                 gamePadState.DPad.Down == ButtonState.Pressed ||
                gamePadState.ThumbSticks.Left.Y < -.5f)
            {
                return true;
            }

            if (tempKeyState.IsKeyDown(Keys.Enter) ||
                 gamePadState.Buttons.A == ButtonState.Pressed)
            {
                return true;
            }

            if (Keyboard.GetState().IsKeyDown(Keys.Escape) ||
                GamePad.GetState(PlayerIndex.One).Buttons.B == ButtonState.Pressed)
            {
                return true;
            }
            return false;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Checks run in priority order: splash screen, then the press-start prompt, then
            // nothing once a game has started, and the menu otherwise.
            if (splashScreenOn)
            {
                DrawSplashScreen(gameTime, spriteBatch);
                return;
            }
            if (pressStartOn)
            {
                DrawPressStart(gameTime, spriteBatch);
                return;
            }
            if (startChess || startDragonChess)
            {
                return;
            }

            DrawMenu(gameTime, spriteBatch);
        }

        void DrawMenu(GameTime gameTime, SpriteBatch spriteBatch)
        {
            String[] optionList = ((String[])optionMenus.ElementAt(CurrentMenu));

            // Layout for a 1280x720 screen: rows start at (440, 335) and are 44 pixels apart, so
            // row 1 is drawn at y = 379.
            int dy = 44;
            int startX = 440, startY = 335;

            spriteBatch.Begin();

            int boxX = 380;

            spriteBatch.Draw(background, new Rectangle(0, 0, 1280, 720), Color.White);
            // The menu box is 580x350 at (380, 300), framing the option rows.
            spriteBatch.Draw(textBackground, new Rectangle(boxX, 300, 580, 350), Color.White);

            bool notGreyedOut = true;

            //Last option is greyed out outside trial mode
            if (!Guide.IsTrialMode && CurrentMenu == 0 && optionSelected[CurrentMenu] == optionList.Length - 1)
            {
                // Moves a selection that sits on the greyed-out option back to row 0 before
                // drawing, in case it got there by wrapping down.
                optionSelected[CurrentMenu] = 0;
            }

            for (int i = 0; i < optionList.Length; i++)
            {
                notGreyedOut = true;

                // Marks the last main option as greyed out when not in trial mode; greyed rows are
                // not drawn at all.
                if (!Guide.IsTrialMode && CurrentMenu == 0 && i == optionList.Length - 1)
                {
                    notGreyedOut = false;
                }

                // The highlighted row gets a black drop shadow offset by 2 pixels under gold text;
                // other active rows get a grey shadow under dark red text.
                if ((i == optionSelected[CurrentMenu]) && (notGreyedOut != false))
                {
                    spriteBatch.DrawString(font, optionList[i], new Vector2(startX + 2, startY + (i * dy) + 2), Color.Black);
                    spriteBatch.DrawString(font, optionList[i], new Vector2(startX, startY + (i * dy)), new Color(255, 200, 57));
                }
                else if (notGreyedOut)
                {
                    spriteBatch.DrawString(font, optionList[i], new Vector2(startX + 2, startY + (i * dy) + 2), Color.Gray);
                    spriteBatch.DrawString(font, optionList[i], new Vector2(startX, startY + (i * dy)), Color.DarkRed);
                }
            }

            spriteBatch.End();
        }

        void DrawSplashScreen(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            // Centres the image on a 1280x720 screen; a 400x200 image would be placed at (440,
            // 260).
            Vector2 position = new Vector2((float)(640 - (splashScreen.Width / 2)), (float)(360 - (splashScreen.Height / 2)));
            spriteBatch.Draw(splashScreen, position, Color.White);
            spriteBatch.End();
        }

        void DrawPressStart(GameTime gameTime, SpriteBatch spriteBatch)
        {
            String[] optionList = ((String[])optionMenus.ElementAt(CurrentMenu));

            t += 0.01;
            // Blue swings between 0 and 255 with |cos t|, so the text pulses between white and
            // yellow; near t = 1.57 blue is 0, giving pure yellow.
            byte theColor = Convert.ToByte(255 * Math.Abs(Math.Cos(t)));

            Color color = new Color(255, 255, theColor);

            spriteBatch.Begin();

            spriteBatch.Draw(background, new Rectangle(0, 0, 1280, 720), Color.White);
            // The black copy sits 2 pixels down and right of the pulsing text and acts as its
            // shadow.
            spriteBatch.DrawString(font, "PRESS ANY BUTTON TO START", new Vector2(247, 592), Color.Black);
            spriteBatch.DrawString(font, "PRESS ANY BUTTON TO START", new Vector2(245, 590), color);

            spriteBatch.End();
        }

    }
}
