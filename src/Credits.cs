/*
 * Shows a credits screen: background, box and one page image drawn full-screen at 1280x720, with
 * input from the keyboard and one gamepad. Each Update reads input; Enter or A steps forward and
 * Escape or B steps back through the pages, both clamped to the page range, and X or Escape sets
 * quit for the caller to read. waitForALift and waitForBLift make a held button act once: after a
 * press, input handling returns early until that button is released.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace DragonChess
{
    class Credits
    {
        /// <summary>
        /// Number of images in instructions; index is kept between 0 and numPages - 1, so with one
        /// page it stays 0.
        /// </summary>
        int numPages = 1;
        int index;
        Texture2D[] instructions;

        Texture2D background;
        Texture2D menuBox;
        public bool quit;
        PlayerIndex playerIndex;

        double lastButPressTime;
        bool waitForALift;
        bool waitForBLift;
        public Credits(ContentManager content, PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
            background = content.Load<Texture2D>("Images/DC_TitleScreenBackground");
            menuBox = content.Load<Texture2D>("Images/Instructions/DC_InstructBox");
            instructions = new Texture2D[numPages];
            instructions[0] = content.Load<Texture2D>("Images" + '\\' + "Instructions" + '\\' + "DC_Credits");
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            // Later draws cover earlier ones, so the page image lies on top of the box, which lies
            // on the background.
            spriteBatch.Draw(background, new Rectangle(0, 0, 1280, 720), Color.White);
            spriteBatch.Draw(menuBox, new Rectangle(0, 0, 1280, 720), Color.White);
            spriteBatch.Draw(instructions[index], new Rectangle(0,0, 1280, 720), Color.White);
            spriteBatch.End();
        }

        public void Update(GameTime gameTime)
        {
            handleGameInput(gameTime);
        }


        private void handleGameInput(GameTime gameTime)
        {
            if (anyButtonPressed() == false)
            {
                lastButPressTime = 0;
            }
            // While A is flagged as held, nothing else is handled until both Enter and A are up;
            // the flag clears on the first frame they are.
            if (waitForALift == true)
            {
                GamePadState currentState = GamePad.GetState(playerIndex);
                if (Keyboard.GetState().IsKeyDown(Keys.Enter) || currentState.Buttons.A == ButtonState.Pressed)
                {
                    return;
                }
            }
            waitForALift = false;

            // Only the gamepad B button is checked here, so a held Escape is not blocked and acts
            // again every frame.
            if (waitForBLift == true)
            {
                GamePadState currentState = GamePad.GetState(playerIndex);
                if (currentState.Buttons.B == ButtonState.Pressed)
                {

                    return;
                }
            }
            waitForBLift = false;

                // Forward step, e.g. with numPages 1, index goes from 0 to 1 and is clamped back
                // to 0.
                if ((Keyboard.GetState().IsKeyDown(Keys.Enter) || GamePad.GetState(playerIndex).Buttons.A == ButtonState.Pressed))
                {
                    waitForALift = true;
                    lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
                    index++;
                    if (index >= numPages)
                    {
                        index = numPages - 1;
                    }
                }
                // Back step; an index of -1 is reset to 0.
                if ((Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(playerIndex).Buttons.B == ButtonState.Pressed))
                {
                    waitForBLift = true;
                    lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
                    index--;
                    if (index == -1)
                    {
                        index = 0;
                    }
                }
                    // Escape matches both this and the back step, so one press steps back and also
                    // sets quit; X only sets quit.
                    if ((Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(playerIndex).Buttons.X == ButtonState.Pressed))
                    {
                        waitForBLift = true;
                        lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
                        quit = true;
                    }

        }

        /// <summary>
        /// Reports whether Up, Down, Enter or A, or Escape or B is active, with the left stick
        /// counted past 0.5 either way; X is not checked.
        /// </summary>
        private bool anyButtonPressed()
        {
            if (Keyboard.GetState().IsKeyDown(Keys.Up) || GamePad.GetState(playerIndex).DPad.Up == ButtonState.Pressed || GamePad.GetState(playerIndex).ThumbSticks.Left.Y > .5f)
            {
                return true;
            }
            if (Keyboard.GetState().IsKeyDown(Keys.Down) || GamePad.GetState(playerIndex).DPad.Down == ButtonState.Pressed || GamePad.GetState(playerIndex).ThumbSticks.Left.Y < -.5f)
            {
                return true;
            }
            if (Keyboard.GetState().IsKeyDown(Keys.Enter) || GamePad.GetState(playerIndex).Buttons.A == ButtonState.Pressed)
            {
                return true;
            }
            if (Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(playerIndex).Buttons.B == ButtonState.Pressed)
            {
                return true;
            }
            return false;
        }
    }
}
