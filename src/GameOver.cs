/*
 * Shows the end-of-game screen. The constructor picks the result text from winner, Update watches
 * for a confirm input and sets exit, and Draw paints the two text rows over a full-screen
 * background. Confirm is Enter on the keyboard or A or Start on either of the first two gamepads;
 * exit stays true once set, for the caller to read.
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
    class GameOver
    {
        Texture2D background;
        SpriteFont font;
        /// <summary>
        /// Created per instance by the field initializer, so the constructor's rewrite of
        /// options[1] touches only this screen. winner 1 gives Black Wins, -1 gives Stalemate, and
        /// any other value keeps White Wins.
        /// </summary>
        String[] options = {"Game Over", "White Wins"};
        int selected;
        public bool unpause;
        public bool exit;
        bool startedWithPress;
        public GameOver(ContentManager content, int winner)
        {
            background = content.Load<Texture2D>("Images/PauseMenu");
            font = content.Load<SpriteFont>("Fonts/MenuFont");
            if (winner == 1)
                options[1] = "Black Wins";
            else if (winner == -1)
                options[1] = "Stalemate";

            // If a confirm input is already held on entry, input is ignored until it is released
            // so the press that ended the game does not also dismiss this screen.
            startedWithPress = anyButtonPressed();
        }

        public void Update(GameTime gameTime)
        {
            handleGameInput(gameTime);
        }

        private void handleGameInput(GameTime gameTime)
        {
            if (startedWithPress && anyButtonPressed())
                return;
            startedWithPress = false;
            // Checks PlayerIndex One and Two; the Enter test repeats in each pass.
            for (int i = 0; i < 2; ++i)
            {
                
                if (Keyboard.GetState().IsKeyDown(Keys.Enter) ||
            GamePad.GetState((PlayerIndex)i).Buttons.A == ButtonState.Pressed ||
            GamePad.GetState((PlayerIndex)i).Buttons.Start == ButtonState.Pressed)
                    exit = true;

            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(background, new Rectangle(0,0,1280,720), Color.White);

            // Rows are 64 px apart starting at y 305, so row 1 sits at 369.
            int heightBetweenButtons = 64;
            int x = 460;
            int yPos = 305;

            for (int i = 0; i < options.Length; ++i)
            {
                // selected is never assigned in this class, so it stays 0 and the first row gets
                // the gold style. Each row draws a shadow copy offset by 2 px first, then the text
                // on top.
                if (i == selected)
                {
                    spriteBatch.DrawString(font, options[i], new Vector2(x + 2, yPos + i * heightBetweenButtons + 2), Color.Black);

                    spriteBatch.DrawString(font, options[i], new Vector2(x, yPos + i * heightBetweenButtons), new Color(255, 200, 57));
                }
                else
                {
                    spriteBatch.DrawString(font, options[i],
                        new Vector2(x+2, yPos + i * heightBetweenButtons + 2), Color.Gray);
                    spriteBatch.DrawString(font, options[i],
                        new Vector2(x, yPos + i * heightBetweenButtons), Color.DarkRed);
                }
            }
            spriteBatch.End();
        }

        private bool anyButtonPressed()
        {
            for (int i = 0; i < 2; ++i)
                if (Keyboard.GetState().IsKeyDown(Keys.Enter) ||
            GamePad.GetState((PlayerIndex)i).Buttons.A == ButtonState.Pressed ||
            GamePad.GetState((PlayerIndex)i).Buttons.Start == ButtonState.Pressed)
                    return true;
            return false;
        }
    }
}
