/*
 * Shows the pause menu: a list of options drawn over a full-screen background and moved through
 * with the keyboard or the given player's gamepad, with the outcome reported through the public
 * unpause and exit flags the caller reads after Update. In trial mode the list gains a Buy Now
 * entry that opens the marketplace; otherwise it has Continue and Quit Game. Update and Draw each
 * check Guide.IsTrialMode on every call and pick the matching list, while both lists share one
 * selected index. Input is paced by a 250 ms repeat delay and by waiting for confirm and back to
 * be released.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace DragonChess
{
    class PauseGameMenu
    {
        Texture2D background ;
        SpriteFont font;

        /// <summary>
        /// The handlers act by index, so reordering these strings changes what each entry does.
        /// </summary>
        String[] options = { "Continue", "Quit Game" };
        String[] trialoptions = { "Continue", "Buy Now", "Quit Game" };

        int selected = 0;
        /// <summary>
        /// Only ever set to true in this class; the caller reads them after Update.
        /// </summary>
        public bool unpause = false;
        public bool exit = false;

        PlayerIndex player;
        /// <summary>
        /// Game time in milliseconds of the last accepted press, or 0 once every menu input is
        /// released.
        /// </summary>
        double lastButPressTime = 0;

        bool waitForALift = false, waitForBLift = false;

        public PauseGameMenu(ContentManager content, PlayerIndex player)
        {
            background = content.Load<Texture2D>("Images/PauseMenu");
            font = content.Load<SpriteFont>("Fonts/MenuFont");
            this.player = player;
        }

        public void Update(GameTime gameTime)
        {
            // Trial state is read on every update, so the menu switches lists if it changes while
            // open.
            if (!Guide.IsTrialMode)
                handleGameInput(gameTime);
            else
                handleTrialGameInput(gameTime);
        }

        void handleTrialGameInput(GameTime gameTime)
        {
            // Releasing everything clears the timer, so only held input is limited to one step per
            // 250 ms. Holding Down from Continue moves to Buy Now at once, to Quit Game 250 ms
            // later and back to Continue after 500 ms.
            if (!anyButtonPressed())        
                lastButPressTime = 0;

            // After A or Enter confirms a choice, input is ignored until both are released, so
            // one held press fires only once.
            if (waitForALift)
            {
                GamePadState gs = GamePad.GetState(player);
                GamePadButtons butts = gs.Buttons;

                if (Keyboard.GetState().IsKeyDown(Keys.Enter) || butts.A == ButtonState.Pressed)
                    return;
            }
            waitForALift = false;

            // The same wait follows Escape or B, so one held back press sets unpause only once.
            if (waitForBLift)
            {
                GamePadState gs = GamePad.GetState(player);
                GamePadButtons butts = gs.Buttons;

                if (Keyboard.GetState().IsKeyDown(Keys.Escape) || butts.B == ButtonState.Pressed)
                    return;
            }
            waitForBLift = false;

            // Within 250 ms of the last accepted press nothing happens; with the timer at 0 this
            // passes once game time is past 250 ms.
            if ((gameTime.TotalGameTime.TotalMilliseconds - lastButPressTime) < 250)
                return;

            // The stick must pass 0.8 to move, while anyButtonPressed counts it from 0.5, so a
            // stick between the two keeps the timer from clearing without moving the cursor.
            if (Keyboard.GetState().IsKeyDown(Keys.Up)
                || GamePad.GetState(player).DPad.Up == ButtonState.Pressed
                || GamePad.GetState(player).ThumbSticks.Left.Y > .8f)
            {
                // Up from the first entry wraps to the last; Down wraps through the modulo below.
                selected--;
                if (selected < 0)
                    selected = trialoptions.Length - 1;
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
            }

            if (Keyboard.GetState().IsKeyDown(Keys.Down)
                || GamePad.GetState(player).DPad.Down == ButtonState.Pressed
                || GamePad.GetState(player).ThumbSticks.Left.Y < -.8f)
            {
                selected++;
                selected %= trialoptions.Length;
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
            }
            if (Keyboard.GetState().IsKeyDown(Keys.Enter)
                || GamePad.GetState(player).Buttons.A == ButtonState.Pressed)
            {
                waitForALift = true;
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;

                // Index 0 resumes, 1 opens the marketplace and leaves the menu open, and any other
                // index quits.
                if (selected == 0)
                {
                    unpause = true;
                }
                else if (selected == 1)
                {
                    // An exception from opening the marketplace is shown in a one-button message
                    // box carrying its message, with a callback that does nothing, and the menu
                    // stays open.
                    try
                    {
                        Guide.ShowMarketplace(player);
                    }
                    catch (Exception ex)
                    {
                        string[] buttons = { "Ok" };
                        Guide.BeginShowMessageBox("Please Sign In", ex.Message.ToString(), buttons,0,MessageBoxIcon.Alert, r=>{}, null);
                    }
                    
                }
                else
                {
                    exit = true;
                }
            }

            // Escape or B resumes whichever entry is selected.
            if (Keyboard.GetState().IsKeyDown(Keys.Escape)
                || GamePad.GetState(player).Buttons.B == ButtonState.Pressed)
            {
                waitForBLift = true;
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;

                unpause = true;
            }

        }

        /// <summary>
        /// Same flow as handleTrialGameInput, over the two-entry list.
        /// </summary>
        void handleGameInput(GameTime gameTime)
        {
            if (!anyButtonPressed())        
                lastButPressTime = 0;

            if (waitForALift)
            {
                GamePadState gs = GamePad.GetState(player);
                GamePadButtons butts = gs.Buttons;

                if (Keyboard.GetState().IsKeyDown(Keys.Enter) || butts.A == ButtonState.Pressed)
                    return;
            }
            waitForALift = false;

            if (waitForBLift)
            {
                GamePadState gs = GamePad.GetState(player);
                GamePadButtons butts = gs.Buttons;

                if (Keyboard.GetState().IsKeyDown(Keys.Escape) || butts.B == ButtonState.Pressed)
                    return;
            }
            waitForBLift = false;

            if ((gameTime.TotalGameTime.TotalMilliseconds - lastButPressTime) < 250)
                return;

            if (Keyboard.GetState().IsKeyDown(Keys.Up)
                || GamePad.GetState(player).DPad.Up == ButtonState.Pressed
                || GamePad.GetState(player).ThumbSticks.Left.Y > .8f)
            {
                selected--;
                if (selected < 0)
                    selected = options.Length - 1;
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
            }

            if (Keyboard.GetState().IsKeyDown(Keys.Down)
                || GamePad.GetState(player).DPad.Down == ButtonState.Pressed
                || GamePad.GetState(player).ThumbSticks.Left.Y < -.8f)
            {
                selected++;
                selected %= options.Length;
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
            }
            if (Keyboard.GetState().IsKeyDown(Keys.Enter)
                || GamePad.GetState(player).Buttons.A == ButtonState.Pressed)
            {
                waitForALift = true;
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;

                if (selected == 0)
                {
                    unpause = true;
                }
                else
                {
                    exit = true;
                }
            }

            if (Keyboard.GetState().IsKeyDown(Keys.Escape)
                || GamePad.GetState(player).Buttons.B == ButtonState.Pressed)
            {
                waitForBLift = true;
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;

                unpause = true;
            }

        }

        /// <summary>
        /// Covers the same four inputs the handlers read; its result only decides whether the
        /// repeat timer is cleared.
        /// </summary>
        bool anyButtonPressed()
        {
            if (Keyboard.GetState().IsKeyDown(Keys.Up) ||
                GamePad.GetState(player).DPad.Up == ButtonState.Pressed ||
                GamePad.GetState(player).ThumbSticks.Left.Y > .5f)
                return true;

            if (Keyboard.GetState().IsKeyDown(Keys.Down) ||
                GamePad.GetState(player).DPad.Down == ButtonState.Pressed ||
                GamePad.GetState(player).ThumbSticks.Left.Y < -.5f)
                return true;
            if (Keyboard.GetState().IsKeyDown(Keys.Enter) ||
                GamePad.GetState(player).Buttons.A == ButtonState.Pressed)
                return true;

            if (Keyboard.GetState().IsKeyDown(Keys.Escape) ||
                GamePad.GetState(player).Buttons.B == ButtonState.Pressed)
                return true;
            return false;
        }

        /// <summary>
        /// Opens and closes its own SpriteBatch batch, so the caller must not be inside Begin; the
        /// background is stretched to 1280 by 720.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();

            spriteBatch.Draw(background, new Rectangle(0, 0, 1280, 720), Color.White);
            
            int y_Offset = 64;
            int x_Offset = 460;

            int y = 270;
            // Outside trial mode drawRegular draws into the batch opened above, which is then
            // closed here.
            if(!Guide.IsTrialMode)
            {
                drawRegular(spriteBatch);
                spriteBatch.End();
                return;
            }

            // Trial entries sit 64 px apart from y 270, at 270, 334 and 398; each is drawn twice,
            // its shadow first and 2 px right and down, so the text lands on top.
            for (int x = 0; x < trialoptions.Length; x++)
            {
                if (x == selected)
                {
                    // Draw the selected entry in yellow, with a shadow.
                    spriteBatch.DrawString(font, trialoptions[x],
                                                 new Vector2(x_Offset + 2,
                                                             y + x * y_Offset + 2), Color.Black);
                    spriteBatch.DrawString(font, trialoptions[x],
                                                 new Vector2(x_Offset,
                                                             y + x * y_Offset), new Color(255, 200, 57));
                }
                else
                {
                    // Draw the entry in dark red, with a shadow.
                    spriteBatch.DrawString(font, trialoptions[x],
                                                 new Vector2(x_Offset + 2,
                                                             y + x * y_Offset + 2), Color.Gray);
                    spriteBatch.DrawString(font, trialoptions[x],
                                                 new Vector2(x_Offset,
                                                             y + x * y_Offset), Color.DarkRed);
                }
            }
            spriteBatch.End();
        }
        /// <summary>
        /// Draws into the batch Draw has opened; the two entries sit at y 305 and 369, 460 px from
        /// the left.
        /// </summary>
        void drawRegular(SpriteBatch spriteBatch)
        {
            int y_Offset = 64;
            int x_Offset = 460;

            int y = 305;

            for (int x = 0; x < options.Length; x++)
            {
                if (x == selected)
                {
                    // Draw the selected entry in yellow, with a shadow.
                    spriteBatch.DrawString(font, options[x],
                                                 new Vector2(x_Offset + 2,
                                                             y + x * y_Offset + 2), Color.Black);
                    spriteBatch.DrawString(font, options[x],
                                                 new Vector2(x_Offset,
                                                             y + x * y_Offset), new Color(255,200,57));
                }
                else
                {
                    // Draw the entry in dark red, with a shadow.
                    spriteBatch.DrawString(font, options[x],
                                                 new Vector2(x_Offset + 2,
                                                             y + x * y_Offset + 2), Color.Gray);
                    spriteBatch.DrawString(font, options[x],
                                                 new Vector2(x_Offset,
                                                             y + x * y_Offset), Color.DarkRed);
                }
            }
        }
    }
}
