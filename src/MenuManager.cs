using System;
using System.Collections.Generic;
using System.Linq;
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
    /// Manages lengthy menus
    /// </summary>
    class MenuManager
    {
        #region Declarations
        //!START ---Graphic Declarations
        //splash screen in game object
        private Texture2D splashScreen;
        //menu background object
        private Texture2D background;
        //text background object
        private Texture2D textBackground;
        //dragon roar sound effect
        private SoundEffect dragon;
        //!END ---Graphic Declarations
        //!START ---Sound effect Declarations
        //navigation up sound effect
        private SoundEffect up;
        //navigation down sound effect
        private SoundEffect down;
        //accept forward sound effect
        private SoundEffect forward; 
        //previous back sound effect
        private SoundEffect back;
        //!END ---Sound effect Declarations
        //!START ---Menu Option Choice Declarations
        //system exit menu option choice
        public bool systemExit;
        //standard chess menu option choice
        public bool startChess;
        //single player menu option choice
        public bool vsComputer;
        //instructions menu option choice
        public bool instructions;
        //credits menu option choice
        public bool credits;
        //dragon chess menu option choice
        public bool startDragonChess;
        //!END ---Menu Option Choice Declarations
        //!START ---Music issues Declarations
        //intro music object
        private Song introMusic;
        //if music is playing boolean object
        private bool playing;
        //!END ---Music issues Declarations

        //opf = options per menu
        #region Menus and their opf values
        private string[] mainOptions =
    {
        "Dragon Chess",
        "Standard Chess",
        "How To Play",
        "Credits",
        "Exit Game",
        "Buy Now"
    };

        /// <summary>
        /// Index 1 of this menu is Two Player. The trial menu locks it, and the full menu sends it
        /// to the second player's press start menu at index 4.
        /// </summary>
        private string[] gameChoices =
    {
        "Single Player",
        "Two Player",
        "Back"
    };

        /// <summary>
        /// Public because the index of the chosen entry plus one becomes compDifficulty. Back must
        /// stay the last entry, since the difficulty menu takes the last index to mean Back.
        /// </summary>
        public string[] aiDifficulties =
    {
        "Dragon Squire",
        "Dragon Knight",
        "Dragon Master",
        "Back"
    };

        /// <summary>
        /// Index 0, Play as White, sets computerPlayerNumber to 1, and index 1 sets it to 0. Back
        /// at index 2 is checked by its number, so it must stay at index 2.
        /// </summary>
        private string[] playerColour =
    {
        "Play as White",
        "Play as Black",
        "Back"
    };

        /// <summary>
        /// The single entry is only a label. While this menu is current, Update waits for
        /// secondPlayerSignedIn rather than for a choice.
        /// </summary>
        private string[] player2PressStart =
    {
        "Opponent Press Start"
    };
        #endregion Menus and their opf values

        //a linked list of all possible menu items
        private LinkedList<string[]> optionMenus = new LinkedList<string[]>();

        //tells the manager what the current menu is
        private int CurrentMenu;

        //holds the selected value for each menu
        private int[] optionSelected;

        //holds the font for the little menu items
        private SpriteFont font;

        //holds the font for "press start"
        private SpriteFont startFont; 
        
        //is there a button being pressed?
        private bool anyButPrss;

        /// <summary>
        /// Until a button is pressed on the press start screen this stays at PlayerIndex.One. After
        /// that it holds the pad that was found, and the same value is copied to Globals.P1Index.
        /// </summary>
        public PlayerIndex controllingPlayer;

        //last button press time
        private double lastButPressTime;

        //wait until the A button is released before reading input
        private bool waitForALift; 

        //wait until the B button is released before reading input
        private bool waitForBLift; 

        //t will make the text fade in and out
        private double t = 0.01;

        //portion to decide on a computer level
        public int compDifficulty = 1;

        //splash screen is on
        private bool splashScreenOn = true;

        //press start is on
        private bool pressStartOn = true;

        //computer player is 1 or zero
        public int computerPlayerNumber = 1;

        /// <summary>
        /// One slot per PlayerIndex, so casting One through Four to int gives slots 0 to 3. A slot
        /// becomes true once Start is seen held on that pad, and nothing here clears it.
        /// </summary>
        private bool[] prevStartPress = new bool[4]; 
        #endregion Declarations

        #region constructor
        /// <summary>
        /// gameTime is only read to seed lastButPressTime. As a result, the first press start poll
        /// has to wait 250 ms after construction.
        /// </summary>
        public MenuManager(GameTime gameTime)
        {
            //the linked list order corresponds to menu display order
            optionMenus.AddLast(mainOptions);
            // From this order, CurrentMenu 0 is main, 1 is player count, 2 is difficulty, 3 is
            // colour and 4 is the second player prompt. Every CurrentMenu comparison depends on
            // this order.
            optionMenus.AddLast(gameChoices);
            optionMenus.AddLast(aiDifficulties);
            optionMenus.AddLast(playerColour);
            optionMenus.AddLast(player2PressStart);

            // Each menu keeps its own cursor, one per entry in optionMenus, and that cursor stays
            // in place after leaving the menu except where Back resets it. The game type is later
            // read back from optionSelected[0], and the difficulty from optionSelected[2].
            optionSelected = new int[optionMenus.Count];

            pressStartOn = true;
            // Uses TotalGameTime, which keeps counting while the game is paused.
            // Every delay check in this class compares against this same clock.
            lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
        }
        #endregion constructor

        #region LoadContent
        /// <summary>
        /// The first content line should run before the first Draw, since DrawSplashScreen uses the
        /// texture's size. The roar plays once, as soon as loading finishes.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            //!START ---Content load
            //all in game objects are being loaded or content
            splashScreen = content.Load<Texture2D>("Images/nGen");
            // The asset names must match the content project. ContentManager.Load throws if a name
            // is missing.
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

            //Play dragon noise
            dragon.Play();

            //!END ---Content load
        }
        #endregion LoadContent

        #region Update
        /// <summary>
        /// Runs once per frame. In order, it waits for any held input to be let go, reads menu
        /// input once press start is done, and then either runs the splash timer or polls for the
        /// press start button.
        /// </summary>
        public void Update(GameTime gameTime)
        {

            ///if a button is pressed being in title screen with press start and menus
            if (anyButPrss)
            {
                ///check to see if button is being pressed
                anyButPrss = anyButtonPressed();

                ///if it is return
                if (anyButPrss)
                {
                    // anyButPrss is never set to true anywhere in this class, so this early return
                    // is never reached.
                    return;
                }
            }





            ///!START ---Game start checks

            ///if the user is past the first screen and controllers have been assigned
            if (!pressStartOn)
            {
                ///if we are in player 2's press start menu for multiplayer and the user has pressed it
                if (CurrentMenu == 4 && secondPlayerSignedIn())
                {
                    ///Dragon Chess or Standard Chess chosen
                    if (optionSelected[0] == 0)
                    {
                        // The second player has pressed and let go of Start, so the game type
                        // chosen on the main menu decides which game begins. Here
                        // optionSelected[0] 0 means Dragon Chess and 1 means Standard Chess.
                        startDragonChess = true;
                    }
                    else if (optionSelected[0] == 1)
                    {
                        // The input handler that runs next returns at once when either start flag
                        // is set. This means no further navigation happens after the game is
                        // chosen.
                        startChess = true;
                    }
                }


                ///full version
                if (Guide.IsTrialMode == false)
                {
                    ///handle the full menu input
                    handleGameInput(gameTime);

                }
                else
                {
                    ///trial version with a reduced menu
                    handleTrialGameInput(gameTime);
                }


            }//end if(!pressStartOn)


            ///!END ---Game start checks













            ///!START ---Splash screen and in game music

            ///if the splash screen is on
            if (splashScreenOn)
            {
                ///time
                TimeSpan gTime = gameTime.TotalGameTime;

                ///show the splash screen until after a certain amount of time
                if (gTime.TotalMilliseconds > 6500)
                {
                    ///if so stop
                    splashScreenOn = false;
                }//end if


                ///if the music isn't playing
                if (!playing)
                {
                    ///start the music
                    MediaPlayer.Play(introMusic);
                    // The playing flag keeps MediaPlayer.Play from restarting the song on every
                    // splash frame. Nothing clears it here, so the music is started only once even
                    // after MediaPlayer.Stop.
                    playing = true;
                }


            }//end if(splashScreenOn)

            ///!END ---Splash screen and in game music












            ///!START ---Press start switch

            else
            {
                ///if we are still on the initial press start screen
                if (pressStartOn == true)
                {
                    ///if we haven't passed the wait-to-start delay, do nothing
                    TimeSpan gTime = gameTime.TotalGameTime;
                    // Example: if the menu goes back to press start with lastButPressTime at 10000
                    // ms, no pad is polled until 10250 ms. This keeps the B press that caused the
                    // return from counting as a new start.
                    if (gTime.TotalMilliseconds - lastButPressTime < 250)
                    {
                        return;
                    }
                    // A B held longer than that is not a new start either, until it is let go.
                    if (waitForBLift && GamePad.GetState(Globals.P1Index).Buttons.B == ButtonState.Pressed)
                    {
                        return;
                    }
                    waitForBLift = false;

                    ///scanning for which controller is pressed until one is
                    controllingPlayer = PlayerIndex.One;
                    // PlayerIndex is an enum ordered One to Four, so ++ steps through all four
                    // pads. If several pads are pressed in the same frame, the lowest index wins.
                    for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                    {
                        ///find the player index of the first player with a button pressed
                        if (isAnyButtonPrssed(GamePad.GetState(i)))
                        {
                            ///player found, leave loop
                            controllingPlayer = i;
                            // Nothing in this loop sets haveP1Index to false. If it was already
                            // true, the check below passes even when no pad is pressed this frame,
                            // and controllingPlayer is then One.
                            Globals.haveP1Index = true;
                            // The search stops at the first pad found, so controllingPlayer keeps
                            // that pad and not a later one.
                            break;
                        }
                    }
                    ///assign controlling player to P1
                    Globals.P1Index = controllingPlayer;

                    ///if it isn't then the player is just looking at the press start screen
                    if (Globals.haveP1Index == false)
                    {
                        // No pad was pressed, so the screen stays on press start and no time stamp
                        // is changed.
                        return;
                    }


                    ///A CONTROLLER had been chosen
                    else
                    {
                        ///otherwise run through each button on the controller (in case they were pressed at the same time on "normal" ordering)
                        if (GamePad.GetState(controllingPlayer).Buttons.A == ButtonState.Pressed ||
                        GamePad.GetState(controllingPlayer).Buttons.B == ButtonState.Pressed ||
                        GamePad.GetState(controllingPlayer).Buttons.X == ButtonState.Pressed ||
                        GamePad.GetState(controllingPlayer).Buttons.Y == ButtonState.Pressed ||
                        GamePad.GetState(controllingPlayer).Buttons.LeftShoulder == ButtonState.Pressed ||
                        GamePad.GetState(controllingPlayer).Buttons.RightShoulder == ButtonState.Pressed ||
                        GamePad.GetState(controllingPlayer).Buttons.Back == ButtonState.Pressed ||
                        GamePad.GetState(controllingPlayer).Buttons.Start == ButtonState.Pressed)
                        {
                            //a button was being pressed, continue to main menu
                            MediaPlayer.Stop();

                            // From the next frame on, Update sends input to the menu handlers.
                            // Splash time is not checked again because splashScreenOn is already
                            // false at this stage.
                            pressStartOn = false;
                            ///set the waitForLift flags, so the next screen doesn't process the currently close presses
                            waitForALift = true;
                            // Both lift flags are set because A or B may be the button that got
                            // past this screen. Without them, the same press would be read as a
                            // selection or as Back on the main menu.
                            waitForBLift = true;
                        }
                    }


                }//end if
            }//end else

            ///!END ---Press start switch
        }

        /// <summary>
        /// This covers the face buttons, shoulders, Back and Start. Triggers, sticks and the d-pad
        /// do not count as a press.
        /// </summary>
        private bool isAnyButtonPrssed(GamePadState gps)
        {
            ///if any buttons are pressed
            if (
            gps.Buttons.A == ButtonState.Pressed ||
            gps.Buttons.B == ButtonState.Pressed ||
            gps.Buttons.X == ButtonState.Pressed ||
            gps.Buttons.Y == ButtonState.Pressed ||
            gps.Buttons.LeftShoulder == ButtonState.Pressed ||
            gps.Buttons.RightShoulder == ButtonState.Pressed ||
            gps.Buttons.Back == ButtonState.Pressed ||
            gps.Buttons.Start == ButtonState.Pressed)
            {
                ///return true
                return true;
            }

            ///otherwise false
            return false;
        }


        ///allows stopping of the music so if the player goes straight to a game it isn't playing
        public void stopMusic()
        {
            // MediaPlayer is static, so this stops whatever song is playing for the whole game,
            // and not only the menu music.
            MediaPlayer.Stop();
        }


        /// <summary>
        /// Full game menu input for the controlling pad and the keyboard. At most one navigation
        /// step happens per 250 ms, and held A or B presses are ignored until they are let go.
        /// </summary>
        private void handleGameInput(GameTime gameTime)
        {
            ///if a player has already selected a game they are going through them
            if (startChess || startDragonChess)
            {
                // Once a game has started, the menu stops reading input. This keeps the same press
                // from also moving the menu.
                return;
            }


            ///if nothing is pressed
            if (anyButtonPressed() == false)
            {
                ///reset the timer delay
                lastButPressTime = 0;
            }


            /// ----A NAVIGATION

            ///get the current menu and its options
            string[] cOm = optionMenus.ElementAt(CurrentMenu);






            ///if the user is letting go of the A button
            if (waitForALift == true)
            {
                ///poll all possible A inputs
                if (Keyboard.GetState().IsKeyDown(Keys.Enter) || GamePad.GetState(Globals.P1Index).Buttons.A == ButtonState.Pressed)
                {
                    ///don't let anything be read until it is lifted
                    return;
                }
            }

            ///otherwise the user has thankfully let go of A
            ///set it back to a value that will allow continuing when that flag is used
            waitForALift = false;




            ///if the user is letting go of the B button
            if (waitForBLift == true)
            {
                ///poll all possible B inputs
                if (Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(Globals.P1Index).Buttons.B == ButtonState.Pressed)
                {
                    ///don't let anything be read until it is lifted
                    return;
                }
            }

            ///otherwise the user has thankfully let go of B
            ///set it back to a value that will allow continuing when that flag is used
            waitForBLift = false;




            ///if we haven't passed the timer delay, don't read any inputs
            TimeSpan gTime = gameTime.TotalGameTime;
            // Example: a press at 5000 ms blocks the next one until 5250 ms. Letting go of every
            // input sets lastButPressTime to 0, so the next press is read at once.
            if (gTime.TotalMilliseconds - lastButPressTime < 250)
            {
                return;
            }
            ///past the timer


            ///keyboard
            if (Keyboard.GetState().IsKeyDown(Keys.Down) || GamePad.GetState(Globals.P1Index).DPad.Down == ButtonState.Pressed || GamePad.GetState(Globals.P1Index).ThumbSticks.Left.Y < -.8f)
            {
                ///play the navigate down sound
                down.Play();

                ///move the selected menu option down 1
                optionSelected[CurrentMenu]++;
                // The cursor wraps from the last entry back to 0. In the full version, wrapping
                // lands on Buy Now, which DrawMenu then resets to 0 when it draws.
                optionSelected[CurrentMenu] = optionSelected[CurrentMenu] % cOm.Length;

                ///set the timer delay to the current time amount
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
            }


            ///keyboard
            if (Keyboard.GetState().IsKeyDown(Keys.Up) || GamePad.GetState(Globals.P1Index).DPad.Up == ButtonState.Pressed || GamePad.GetState(Globals.P1Index).ThumbSticks.Left.Y > .8f)
            {
                ///play the navigate up sound
                up.Play();

                ///move the selected menu option up 1
                optionSelected[CurrentMenu]--;
                ///if it is below zero wrap to the last option
                if (optionSelected[CurrentMenu] < 0)
                    optionSelected[CurrentMenu] = cOm.Length - 1;

                ///if a game player is on the first menu on the marketplace
                if (Guide.IsTrialMode == false && CurrentMenu == 0 && optionSelected[CurrentMenu] == cOm.Length - 1)
                {
                    ///skip the 'buy now' option
                    optionSelected[CurrentMenu] = cOm.Length - 2;
                }


                ///set the timer delay to the current time amount
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
            }

            ///keyboard
            if (Keyboard.GetState().IsKeyDown(Keys.Enter) || GamePad.GetState(Globals.P1Index).Buttons.A == ButtonState.Pressed)
            {
                ///play the accept sound
                forward.Play();

                //waitng to continue on so they don't accidentally go through the menus
                waitForALift = true;
                // The time stamp is set before the choice is handled, so a choice on the new menu
                // must wait at least 250 ms.
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;

                ///if the player is on the buy now option of a trial
                if (Guide.IsTrialMode == true && CurrentMenu == 0 && optionSelected[CurrentMenu] == cOm.Length - 1)
                {
                    // ShowMarketplace can throw, for example when no profile is signed in on that
                    // pad. The message is then shown without blocking, and its callback ignores
                    // the result.
                    try
                    {
                        ///show the marketplace
                        Guide.ShowMarketplace(Globals.P1Index);
                    }
                    catch (Exception e)
                    {
                        ///show error message
                        string[] buttons = { "Ok" };
                        // BeginShowMessageBox is asynchronous. It may throw if the Guide is
                        // already visible, and that is not caught here.
                        Guide.BeginShowMessageBox
                            ("Please Sign In"
                            , e.Message.ToString()
                            , buttons
                            , 0
                            , MessageBoxIcon.Alert
                            , delegate(IAsyncResult result) { }
                            , null);
                    }
                }


                else
                {

                    ///if the player is on the main menu
                    if (CurrentMenu == 0)
                    {

                        ///the player is on the play menu
                        if (optionSelected[CurrentMenu] == 0 ||

                            ///the player is on the standard play menu
                            optionSelected[CurrentMenu] == 1
                           )
                        {
                            // Both game types lead to the same player count menu. The chosen game
                            // type is kept in optionSelected[0] and read when the game starts.
                            CurrentMenu = 1;
                        }

                        ///the player wants instructions
                        else if (optionSelected[CurrentMenu] == 2)
                        {
                            // instructions, credits and systemExit are only set here and never
                            // cleared in this class. Acting on them is left to whatever reads
                            // these public fields.
                            instructions = true;
                        }

                        ///the player wants credits
                        else if (optionSelected[CurrentMenu] == 3)
                        {
                            credits = true;
                        }

                        ///the player wants to exit the game
                        else if (optionSelected[CurrentMenu] == 4)
                        {
                            systemExit = true;
                        }
                    }


                    ///if the player is on the player count menu
                    else if (CurrentMenu == 1)
                    {

                        ///a single player game
                        if (optionSelected[CurrentMenu] == 0)
                        {
                            CurrentMenu = 2;
                        }

                        ///a two player game
                        else if (optionSelected[CurrentMenu] == 1)
                        {
                            // Goes to the second player prompt. The game starts in Update once
                            // another pad has pressed and let go of Start.
                            CurrentMenu = 4;
                        }

                        ///go back to the previous menu
                        else if (optionSelected[CurrentMenu] == 2)
                        {
                            CurrentMenu = 0;
                        }


                    }//end else if


                    ///if the player is on the difficulty menu
                    else if (CurrentMenu == 2)
                    {
                        ///if the player is going to the previous screen
                        if (optionSelected[CurrentMenu] == cOm.Length - 1)
                        {
                            ///the player is going to previous screen
                            CurrentMenu = 1;
                        }


                        //otherwise it is a choice
                        else
                        {
                            // The chosen difficulty stays in optionSelected[2] and becomes
                            // compDifficulty only when a colour is picked.
                            CurrentMenu = 3;
                        }

                    }//end else if


                    ///if the player is on the colour menu
                    else if (CurrentMenu == 3)
                    {
                        ///the player is going to previous screen
                        if (optionSelected[CurrentMenu] == 2)
                        {
                            CurrentMenu = 2;
                        }

                        ///a colour choice
                        else
                        {
                            // Only two values are used: computerPlayerNumber 1 when the human
                            // plays White and 0 when the human plays Black.
                            vsComputer = true;
                            if (optionSelected[CurrentMenu] == 0)
                            {
                                computerPlayerNumber = 1;
                            }
                            else
                            {
                                // Example: Play as Black at index 1 gives computerPlayerNumber 0.
                                computerPlayerNumber = 0;
                            }

                            ///starting a dragon chess game
                            if (optionSelected[0] == 0)
                            {
                                startDragonChess = true;
                            }

                            ///a standard chess game
                            else if (optionSelected[0] == 1)
                            {
                                startChess = true;
                            }

                            ///if none of those were chosen go back to the player count menu
                            else
                            {
                                // The main menu cursor was neither game type, so vsComputer is
                                // undone and the menu returns to player count.
                                vsComputer = false;
                                // compDifficulty is still set below even on this path.
                                CurrentMenu = 1;
                            }

                            ///set the computer difficulty
                            compDifficulty = optionSelected[2] + 1;
                        }

                    }//end else if

                }//end else

            }//end if(Keyboard)




            ///if the user pushes the B key
            if (Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(Globals.P1Index).Buttons.B == ButtonState.Pressed)
            {
                ///the user is pressing the B key, let go of it before proceeding
                waitForBLift = true;
                // B also starts the 250 ms delay. If the press leads back to press start, that
                // delay check uses this stamp.
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;

                ///play the back sound
                back.Play();

                ///check what the screen is going into and act accordingly
                if (CurrentMenu == 0)
                {
                    // Going back to press start clears haveP1Index, so any pad can take control
                    // again there.
                    pressStartOn = true;
                    // Globals.P1Index keeps its old value until a new pad is found.
                    Globals.haveP1Index = false;
                }
                else if (CurrentMenu == 1)
                {
                    // Leaving a submenu puts its cursor back at the first entry. The main menu
                    // cursor at index 0 is never reset this way.
                    optionSelected[CurrentMenu] = 0;
                    CurrentMenu = 0;
                }
                else if (CurrentMenu == 2)
                {
                    optionSelected[CurrentMenu] = 0;
                    CurrentMenu = 1;
                }
                else if (CurrentMenu == 3)
                {
                    optionSelected[CurrentMenu] = 0;
                    CurrentMenu = 2;
                }
                else if (CurrentMenu == 4)
                {
                    optionSelected[CurrentMenu] = 0;
                    // The second player prompt goes back to player count, not to menu 3.
                    CurrentMenu = 1;
                }
            }//end if(keyboard)
        }//end handleGameInput


        /// <summary>
        /// The same as handleGameInput, except that navigation steps over the entries the trial
        /// locks. These are Standard Chess, Two Player, Dragon Knight and Dragon Master, and Play
        /// as Black, the same ones DrawTrialMenu draws in black.
        /// </summary>
        private void handleTrialGameInput(GameTime gameTime)
        {
            ///if a player has already selected a game they are going through them
            if (startChess || startDragonChess)
            {
                // The same early exit as in the full handler, once a game has begun.
                return;
            }


            ///if nothing is pressed
            if (anyButtonPressed() == false)
            {
                ///reset the timer delay
                lastButPressTime = 0;
            }


            /// ----A NAVIGATION

            ///get the current menu and its options
            string[] cOm = optionMenus.ElementAt(CurrentMenu);






            ///if the user is letting go of the A button
            if (waitForALift == true)
            {
                ///poll all possible A inputs
                if (Keyboard.GetState().IsKeyDown(Keys.Enter) || GamePad.GetState(Globals.P1Index).Buttons.A == ButtonState.Pressed)
                {
                    ///don't let anything be read until it is lifted
                    return;
                }
            }

            ///otherwise the user has thankfully let go of A
            ///set it back to a value that will allow continuing when that flag is used
            waitForALift = false;




            ///if the user is letting go of the B button
            if (waitForBLift == true)
            {
                ///poll all possible B inputs
                if (Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(Globals.P1Index).Buttons.B == ButtonState.Pressed)
                {
                    ///don't let anything be read until it is lifted
                    return;
                }
            }

            ///otherwise the user has thankfully let go of B
            ///set it back to a value that will allow continuing when that flag is used
            waitForBLift = false;




            ///if we haven't passed the timer delay, don't read any inputs
            TimeSpan gTime = gameTime.TotalGameTime;
            // The same 250 ms delay between navigation steps as in the full handler.
            if (gTime.TotalMilliseconds - lastButPressTime < 250)
            {
                return;
            }
            ///past the timer


            ///keyboard
            if (Keyboard.GetState().IsKeyDown(Keys.Down) || GamePad.GetState(Globals.P1Index).DPad.Down == ButtonState.Pressed || GamePad.GetState(Globals.P1Index).ThumbSticks.Left.Y < -.8f)
            {
                ///play the down sound
                down.Play();

                ///move the selected menu option down 1
                optionSelected[CurrentMenu]++;
                ///skip the options locked in the trial
            if (CurrentMenu == 0 && optionSelected[CurrentMenu] == 1)
            {
                // Example on the main menu going down: 0 becomes 1, which is locked, so it becomes
                // 2 (How To Play).
                optionSelected[CurrentMenu] += 1;
            }
            else if (CurrentMenu == 1 && optionSelected[CurrentMenu] == 1)
            {
                optionSelected[CurrentMenu] += 1;
            }
            else if (CurrentMenu == 2 && (optionSelected[CurrentMenu] == 1 || optionSelected[CurrentMenu] == 2))
            {
                // On the difficulty menu the cursor goes from 0 to 1, then 3 (Back), so only
                // Dragon Squire and Back can be reached.
                optionSelected[CurrentMenu] += 2;
            }
            else if (CurrentMenu == 3 && optionSelected[CurrentMenu] == 1)
            {
                optionSelected[CurrentMenu] += 1;
            }
                // The wrap happens after the skip. Going down from Buy Now at 5 gives 6 % 6 = 0.
                optionSelected[CurrentMenu] = optionSelected[CurrentMenu] % cOm.Length;

                ///set the timer delay to the current time amount
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
            }


            ///keyboard
            if (Keyboard.GetState().IsKeyDown(Keys.Up) || GamePad.GetState(Globals.P1Index).DPad.Up == ButtonState.Pressed || GamePad.GetState(Globals.P1Index).ThumbSticks.Left.Y > .8f)
            {
                ///play the up sound
                up.Play();

                ///move the selected menu option up 1
                optionSelected[CurrentMenu]--;

                ///skip the options locked in the trial
            if (CurrentMenu == 0 && optionSelected[CurrentMenu] == 1)
            {
                // Example on the main menu going up: 2 becomes 1, which is locked, so it becomes
                // 0.
                optionSelected[CurrentMenu] -= 1 ;
            }
            else if (CurrentMenu == 1 && optionSelected[CurrentMenu] == 1)
            {
                optionSelected[CurrentMenu] -= 1;
            }
            else if (CurrentMenu == 2 && (optionSelected[CurrentMenu] == 1 || optionSelected[CurrentMenu] == 2))
            {
                // Going up from Back at 3 gives 2, then 0, which skips both locked difficulties.
                optionSelected[CurrentMenu] -= 2;
            }
            else if (CurrentMenu == 3 && optionSelected[CurrentMenu] == 1)
            {
                // Going up from 0 gives -1. That matches none of the skip checks here and falls to
                // the wrap below.
                optionSelected[CurrentMenu] -= 1;
            }
                ///if it is below zero wrap to the last option
                if (optionSelected[CurrentMenu] < 0)
                    optionSelected[CurrentMenu] = cOm.Length - 1;

                ///if a game player is on the first menu on the marketplace
                if (Guide.IsTrialMode == false && CurrentMenu == 0 && optionSelected[CurrentMenu] == cOm.Length - 1)
                {
                    ///skip the 'buy now' option
                    optionSelected[CurrentMenu] = cOm.Length - 2;
                }


                ///set the timer delay to the current time amount
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
            }

            ///keyboard
            if (Keyboard.GetState().IsKeyDown(Keys.Enter) || GamePad.GetState(Globals.P1Index).Buttons.A == ButtonState.Pressed)
            {
                ///play the accept sound
                forward.Play();

                //waitng to continue on so they don't accidentally go through the menus
                waitForALift = true;
                // The time stamp is set first, the same as in the full handler.
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;

                ///if the player is on the buy now option of a trial
                if (Guide.IsTrialMode == true && CurrentMenu == 0 && optionSelected[CurrentMenu] == cOm.Length - 1)
                {
                    // When trial mode is on, this is the only path to the Marketplace. Failure is
                    // handled the same way as in handleGameInput.
                    try
                    {
                        ///show the marketplace
                        Guide.ShowMarketplace(Globals.P1Index);
                    }
                    catch (Exception e)
                    {
                        ///show error message
                        string[] buttons = { "Ok" };
                        Guide.BeginShowMessageBox
                            ("Please Sign In"
                            , e.Message.ToString()
                            , buttons
                            , 0
                            , MessageBoxIcon.Alert
                            , delegate(IAsyncResult result) { }
                            , null);
                    }
                }


                else
                {

                    ///if the player is on the main menu
                    if (CurrentMenu == 0)
                    {

                        ///the player is on the play menu
                        if (optionSelected[CurrentMenu] == 0 ||

                            ///the player is on the standard play menu
                            optionSelected[CurrentMenu] == 1
                           )
                        {
                            // Standard Chess at index 1 is also accepted here, but the trial
                            // navigation never leaves the cursor on it.
                            CurrentMenu = 1;
                        }

                        ///the player wants instructions
                        else if (optionSelected[CurrentMenu] == 2)
                        {
                            instructions = true;
                        }

                        ///the player wants credits
                        else if (optionSelected[CurrentMenu] == 3)
                        {
                            credits = true;
                        }

                        ///the player wants to exit the game
                        else if (optionSelected[CurrentMenu] == 4)
                        {
                            systemExit = true;
                        }
                    }


                    ///if the player is on the player count menu
                    else if (CurrentMenu == 1)
                    {

                        ///a single player game
                        if (optionSelected[CurrentMenu] == 0)
                        {
                            CurrentMenu = 2;
                        }

                        ///a two player game
                        else if (optionSelected[CurrentMenu] == 1)
                        {
                            // The Two Player branch is still kept, though trial navigation skips
                            // index 1.
                            CurrentMenu = 4;
                        }

                        ///go back to the previous menu
                        else if (optionSelected[CurrentMenu] == 2)
                        {
                            CurrentMenu = 0;
                        }


                    }//end else if


                    ///if the player is on the difficulty menu
                    else if (CurrentMenu == 2)
                    {
                        ///if the player is going to the previous screen
                        if (optionSelected[CurrentMenu] == cOm.Length - 1)
                        {
                            ///the player is going to previous screen
                            CurrentMenu = 1;
                        }


                        //otherwise it is a choice
                        else
                        {
                            // Only Dragon Squire can be reached here in the trial, which gives
                            // compDifficulty 1.
                            CurrentMenu = 3;
                        }

                    }//end else if


                    ///if the player is on the colour menu
                    else if (CurrentMenu == 3)
                    {
                        ///the player is going to previous screen
                        if (optionSelected[CurrentMenu] == 2)
                        {
                            CurrentMenu = 2;
                        }

                        ///a colour choice
                        else
                        {
                            // In the trial, Play as Black is skipped, so this branch always sets
                            // computerPlayerNumber to 1.
                            vsComputer = true;
                            if (optionSelected[CurrentMenu] == 0)
                            {
                                computerPlayerNumber = 1;
                            }
                            else
                            {
                                computerPlayerNumber = 0;
                            }

                            ///starting a dragon chess game
                            if (optionSelected[0] == 0)
                            {
                                startDragonChess = true;
                            }

                            ///a standard chess game
                            else if (optionSelected[0] == 1)
                            {
                                startChess = true;
                            }

                            ///if none of those were chosen go back to the player count menu
                            else
                            {
                                vsComputer = false;
                                CurrentMenu = 1;
                            }

                            ///set the computer difficulty
                            compDifficulty = optionSelected[2] + 1;
                        }

                    }//end else if

                }//end else

            }//end if(Keyboard)




            ///if the user pushes the B key
            if (Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(Globals.P1Index).Buttons.B == ButtonState.Pressed)
            {
                ///the user is pressing the B key, let go of it before proceeding
                waitForBLift = true;
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;

                ///play the back sound
                back.Play();

                ///check what the screen is going into and act accordingly
                if (CurrentMenu == 0)
                {
                    // As in the full version, B on the main menu goes back to press start and
                    // releases the controlling pad.
                    pressStartOn = true;
                    Globals.haveP1Index = false;
                }
                else if (CurrentMenu == 1)
                {
                    optionSelected[CurrentMenu] = 0;
                    CurrentMenu = 0;
                }
                else if (CurrentMenu == 2)
                {
                    optionSelected[CurrentMenu] = 0;
                    CurrentMenu = 1;
                }
                else if (CurrentMenu == 3)
                {
                    optionSelected[CurrentMenu] = 0;
                    CurrentMenu = 2;
                }
                else if (CurrentMenu == 4)
                {
                    optionSelected[CurrentMenu] = 0;
                    CurrentMenu = 1;
                }
            }//end if(keyboard)
        }//end handleTrialGameInput

        /// <summary>
        /// The same inputs as the menu handlers, but with a looser stick threshold of 0.5 rather
        /// than 0.8. A stick between 0.5 and 0.8 counts as held, so the delay does not reset while
        /// it fails to move the cursor.
        /// </summary>
        private bool anyButtonPressed()
        {
            ///up input
            if (Keyboard.GetState().IsKeyDown(Keys.Up) || GamePad.GetState(Globals.P1Index).DPad.Up == ButtonState.Pressed || GamePad.GetState(Globals.P1Index).ThumbSticks.Left.Y > .5f)
            {
                return true;
            }

            ///down input
            if (Keyboard.GetState().IsKeyDown(Keys.Down) || GamePad.GetState(Globals.P1Index).DPad.Down == ButtonState.Pressed || GamePad.GetState(Globals.P1Index).ThumbSticks.Left.Y < -.5f)
            {
                return true;
            }

            ///a input
            if (Keyboard.GetState().IsKeyDown(Keys.Enter) || GamePad.GetState(Globals.P1Index).Buttons.A == ButtonState.Pressed)
            {
                return true;
            }

            ///b input
            if (Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(Globals.P1Index).Buttons.B == ButtonState.Pressed)
            {
                return true;
            }


            return false;
        }

        #endregion Update

        #region Draw
        /// <summary>
        /// The checks run in priority order: splash, then press start, then nothing once a game has
        /// started, then the menu for the current mode. Only one screen is drawn per frame.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            //if the splashscreen is on display it
            if (splashScreenOn)
            {
                DrawSplashScreen(gameTime, spriteBatch);
                return;
            }

            //if the pressstart is on display it
            if (pressStartOn)
            {
                DrawPressStart(gameTime, spriteBatch);
                return;
            }

            //nothing to draw once a game has been started
            if (startChess || startDragonChess)
                return;


            ///if it isn't a marketplace trial
            if (Guide.IsTrialMode == false)
            {
                ///draw the full menus
                DrawMenu(gameTime, spriteBatch);
            }
            ///otherwise use the given marketplace menu descriptions
            else
            {
                ///draw the menus the way the trial game would have
                DrawTrialMenu(gameTime, spriteBatch);
            }

        }

        /// <summary>
        /// Lays out the entries from y 335, 44 pixels apart, on a 1280x720 frame. Example: the
        /// entry at index 5 is at y 335 + 5*44 = 555. In the full version, Buy Now is hidden and
        /// never selected.
        /// </summary>
        private void DrawMenu(GameTime gameTime, SpriteBatch spriteBatch)
        {
            //menu currently being viewed
            string[] cOm = optionMenus.ElementAt(CurrentMenu);


            int mOpY = 44;
            int mOpX = 440;
            int mOpStart = 335;

            ///start drawing
            spriteBatch.Begin();

            int posX = 380;
            spriteBatch.Draw(background, new Rectangle(0, 0, 1280, 720), Color.White);
            spriteBatch.Draw(textBackground, new Rectangle(posX, 300, 580, 350), Color.White);

            ///reset the selection if it is on the hidden buy now option
            bool isTrial = true;
            // This is the side effect of wrapping onto Buy Now when moving down: the cursor is set
            // to 0 before drawing. So going down from Exit Game returns to Dragon Chess.
            if (Guide.IsTrialMode == false && CurrentMenu == 0 && optionSelected[CurrentMenu] == cOm.Length - 1)
            {
                optionSelected[CurrentMenu] = 0;
            }

            ///run through each possible option
            for (int i = 0; i < cOm.Length; i++)
            {
                isTrial = true;
                if (Guide.IsTrialMode == false && CurrentMenu == 0 && i == cOm.Length - 1)
                {
                    isTrial = false;
                }

                ///if the an option chosen
                if (i == optionSelected[CurrentMenu] && isTrial != false)
                {
                    //-------------shadow photo for currently chosen menu item
                    spriteBatch.DrawString(font, cOm[i], new Vector2(mOpX + 2, mOpStart + i * mOpY + 2), Color.Black);

                    //-------------text for currently chosen menu item
                    spriteBatch.DrawString(font, cOm[i], new Vector2(mOpX, mOpStart + i * mOpY), new Color(255, 200, 057));
                }

                ///if the option isn't chosen and it isn't a trial marketplace menu
                else if (isTrial)
                {
                    //-----------------shadow photo for non chosen menu item
                    spriteBatch.DrawString(font, cOm[i], new Vector2(mOpX + 2, mOpStart + i * mOpY + 2), Color.Gray);

                    //-------------text for the other options
                    spriteBatch.DrawString(font, cOm[i], new Vector2(mOpX, mOpStart + i * mOpY), Color.DarkRed);
                }
            }//end for


            //done drawing
            spriteBatch.End();

        }//end DrawMenu

        /// <summary>
        /// Every entry is drawn. Locked entries are black, the selected one is gold with a black
        /// shadow, and the others are dark red.
        /// </summary>
        private void DrawTrialMenu(GameTime gameTime, SpriteBatch spriteBatch)
        {
            //menu currently being viewed
            string[] cOm = optionMenus.ElementAt(CurrentMenu);


            int mOpY = 44;
            int mOpX = 440;
            int mOpStart = 335;


            /// start drawing
            spriteBatch.Begin();

            int posX = 380;
            spriteBatch.Draw(background, new Rectangle(0, 0, 1280, 720), Color.White);
            spriteBatch.Draw(textBackground, new Rectangle(posX, 300, 580, 350), Color.White);

            ///run through each possible option
            for (int i = 0; i < cOm.Length; i++)
            {
                ///grey shadow for each option
                spriteBatch.DrawString(font, cOm[i], new Vector2(mOpX + 2, mOpStart + i * mOpY + 2), Color.Gray);

                ///options locked in the trial are drawn in black
                if (CurrentMenu == 0 && i == 1)
                {
                    // Locked entries are checked before the selection, so a locked entry would
                    // show as black even if the cursor were on it.
                    spriteBatch.DrawString(font, cOm[i], new Vector2(mOpX, mOpStart + i * mOpY), Color.Black);
                }

                else if (CurrentMenu == 1 && i == 1)
                {
                    spriteBatch.DrawString(font, cOm[i], new Vector2(mOpX, mOpStart + i * mOpY), Color.Black);
                }
                else if (CurrentMenu == 2 && (i == 1 || i == 2))
                {
                    spriteBatch.DrawString(font, cOm[i], new Vector2(mOpX, mOpStart + i * mOpY), Color.Black);
                }
                else if (CurrentMenu == 3 && i == 1)
                {
                    spriteBatch.DrawString(font, cOm[i], new Vector2(mOpX, mOpStart + i * mOpY), Color.Black);
                }

                ///the selected option
                else if (i == optionSelected[CurrentMenu])
                {
                    //-------------shadow photo for currently chosen menu item
                    spriteBatch.DrawString(font, cOm[i], new Vector2(mOpX + 2, mOpStart + i * mOpY + 2), Color.Black);

                    //-------------text for currently chosen menu item
                    spriteBatch.DrawString(font, cOm[i], new Vector2(mOpX, mOpStart + i * mOpY), new Color(255, 200, 057));
                }

                ///the other available options
                else
                {
                    //-------------text for the other options
                    spriteBatch.DrawString(font, cOm[i], new Vector2(mOpX, mOpStart + i * mOpY), Color.DarkRed);
                }
            }


            ///end drawing
            spriteBatch.End();
        }

        //draws the splash screen centred on the screen
        private void DrawSplashScreen(GameTime gameTime, SpriteBatch spriteBatch)
        {
            //start drawing
            spriteBatch.Begin();
            

            // The image is centred on the 1280x720 screen by taking half its size from the centre
            // point. Example: a 400x200 image is placed at (440, 260).
            int tX = splashScreen.Width;
            int tY = splashScreen.Height;

            Vector2 ssp = new Vector2(640 - tX/2, 360 - tY/2);
            spriteBatch.Draw(splashScreen, ssp, Color.White);

            //stopping drawing
            spriteBatch.End();
        }

        //draws the fading press start screen
        private void DrawPressStart(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // cOm is not used on this screen.
            string[] cOm = optionMenus.ElementAt(CurrentMenu);

            //advance the fade timer
            t += .01;

            //color currently being drawn (made to fade in and out with time)
            double calc = 255 * Math.Abs(Math.Cos(t));
            // 255 * |cos t| is always between 0 and 255, so the conversion to byte stays in range.
            // t grows by 0.01 each drawn frame, so one full fade takes about 314 frames.
            byte asByte = Convert.ToByte(calc);

            //fading text colour
            Color c = new Color(255, 255, asByte);

            //start drawing
            spriteBatch.Begin();
          
            //draw background
            spriteBatch.Draw(background, new Rectangle(0, 0, 1280, 720), Color.White);

            //draw fading "press start" message
            spriteBatch.DrawString(startFont, "PRESS ANY BUTTON TO START", new Vector2(247, 592), Color.Black);
            // Only the blue channel changes, so the text moves between white and yellow, drawn
            // over a black shadow offset by 2 pixels.
            spriteBatch.DrawString(startFont, "PRESS ANY BUTTON TO START", new Vector2(245, 590), c);

            //stop drawing
            spriteBatch.End();
        }
        #endregion Draw

        //search through players to see if a second player has signed in
        private bool secondPlayerSignedIn()
        {

            //True after start button is pressed on a controller
            //Check every controller to see if it has just been pressed after one has already been pressed
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                //if starts being pressed
                if (GamePad.GetState(i).Buttons.Start == ButtonState.Pressed)
                {
                    //remember that start was pressed on this controller
                    prevStartPress[(int)i] = true;
                }
                //if the player isn't the first one and the start button was pressed
                else if (Globals.P1Index != i && prevStartPress[(int)i])
                {
                    //new player is the second player
                    Globals.P2Index = i;
                    prevStartPress[(int)i] = false;

                    //passes the p2index value
                    Globals.haveP2Index = true;

                    // This returns true only once the Start button is let go on a pad other than
                    // P1's, after it was seen held there. The P1 pad can never become P2.
                    return true;
                }
            }
            // No second pad has let go of Start yet, so polling goes on every frame while the
            // prompt menu is showing.
            return false;
        }
    }
}
