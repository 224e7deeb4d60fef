/*
 * Pages through eight full-screen instruction images for one controller. A or Enter goes forward
 * and B or Escape goes back, both clamped to the first and last page, while X or Escape sets quit
 * for the caller. After a forward or back press, handling pauses until that button is released, so
 * one press moves one page.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace DragonChess
{
    class Instructions
    {
        Texture2D background;
        Texture2D menuBox;

        int index;
        /// <summary>
        /// Page textures load as DC_Instructions1 to DC_Instructions8, one per index.
        /// </summary>
        int numPages = 8;
        public bool quit;
        Texture2D[] instructions;
        PlayerIndex playerIndex;

        SoundEffect up;
        SoundEffect down;

        double lastButPressTime;

        /// <summary>
        /// Starts true so the A press that opened this screen is not read as the next page.
        /// </summary>
        private bool waitForALift = true;

        /// <summary>
        /// Set after a back or X press; while gamepad B stays held, input handling stops.
        /// </summary>
        private bool waitForBLift;

        public Instructions(ContentManager content, PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
            background = content.Load<Texture2D>("Images/DC_TitleScreenBackground");
            menuBox = content.Load<Texture2D>("Images/Instructions/DC_InstructBox");

            up = content.Load<SoundEffect>("Sounds/gui-gong3 - Up Navigate");
            down = content.Load<SoundEffect>("Sounds/gui-gong4 - Down Navigate");

            instructions = new Texture2D[numPages];
            for (int i = 0; i < numPages; ++i)
                instructions[i] = content.Load<Texture2D>("Images\\Instructions\\DC_Instructions" + (i + 1));
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(background, new Rectangle(0, 0, 1280, 720), Color.White);
            spriteBatch.Draw(menuBox, new Rectangle(0, 0, 1280, 720), Color.White);
            // Layered back to front: title background, box, then the current page, all stretched
            // to 1280x720.
            spriteBatch.Draw(instructions[index], new Rectangle(0, 0, 1280, 720), Color.White);
            spriteBatch.End();
        }

        public void Update(GameTime gameTime)
        {
            handleGameInput(gameTime);
        }

        private void handleGameInput(GameTime gameTime)
        {

            if (!anyButtonPressed())
                lastButPressTime = 0;

            // Returning here skips the whole method, so while the held A is awaited no B or X
            // press is read either.
            if (waitForALift && (Keyboard.GetState().IsKeyDown(Keys.Enter) || GamePad.GetState(playerIndex).Buttons.A == ButtonState.Pressed))
                return;
            waitForALift = false;

            if (waitForBLift && GamePad.GetState(playerIndex).Buttons.B == ButtonState.Pressed)
                return;
            waitForBLift = false;

            // Arms waitForALift so the next frames return early at the check above until A and
            // Enter are both up. Example: on page 8, index 7 becomes 8 and is clamped back to 7.
            if (Keyboard.GetState().IsKeyDown(Keys.Enter) || GamePad.GetState(playerIndex).Buttons.A == ButtonState.Pressed)
            {
                waitForALift = true;
                up.Play();
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
                ++index;
                if (index >= numPages)
                    index = numPages - 1;
            }

            // Index 0 steps to -1 and is pulled back to 0.
            if (Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(playerIndex).Buttons.B == ButtonState.Pressed)
            {
                waitForBLift = true;
                down.Play();
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
                --index;
                if (index == -1)
                    index = 0;
            }

            // Escape also matches the back test above, so on the keyboard one frame steps back a
            // page and sets quit.
            if (Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(playerIndex).Buttons.X == ButtonState.Pressed)
            {
                waitForBLift = true;
                up.Play();
                lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
                quit = true;
            }
        }
        private bool anyButtonPressed()
        {
            // Counts up, down, confirm and back inputs, with stick tilt past 0.5 as up or down; X
            // is not counted.
            if (Keyboard.GetState().IsKeyDown(Keys.Up) || GamePad.GetState(playerIndex).DPad.Up == ButtonState.Pressed || GamePad.GetState(playerIndex).ThumbSticks.Left.Y > 0.5f)
                return true;
            if (Keyboard.GetState().IsKeyDown(Keys.Down) || GamePad.GetState(playerIndex).DPad.Down == ButtonState.Pressed || GamePad.GetState(playerIndex).ThumbSticks.Left.Y < -0.5f)
                return true;
            if (Keyboard.GetState().IsKeyDown(Keys.Enter) || GamePad.GetState(playerIndex).Buttons.A == ButtonState.Pressed)
                return true;
            if (Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(playerIndex).Buttons.B == ButtonState.Pressed)
                return true;
            return false;
        }
    }
}
