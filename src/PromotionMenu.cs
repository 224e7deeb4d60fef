/*
 * Lets a player pick the piece written to the tile at Globals.promotionLocation. The constructor
 * picks the option list, dropping Dragon when dragonchess is false, shifts the piece values by 7
 * for player 1, and reads the gamepad at Globals.playerIndexes[Globals.promotePlayer]. Each Update
 * moves selected with Up or Down, wrapping at both ends and repeating at most every 250 ms; Enter
 * or A plays a sound, writes optionVal[selected] into the board and sets chosen.
 * Globals.promotePlayer must be set before construction and Globals.promotionLocation before the
 * choice is confirmed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DragonChess
{
    class PromotionMenu
    {
        Texture2D background;
        SpriteFont font;

        string[] options = { "Queen", "Knight", "Dragon", "Rook", "Bishop" };
        /// <summary>
        /// Parallel to options: optionVal[i] is the piece value stored for options[i], so both
        /// arrays must keep the same order and length.
        /// </summary>
        public int[] optionVal = {5, 3, 1, 6, 0};

        public int selected = 0;
        public bool chosen = false;
        ChessGame chess;
        PlayerIndex pindex;
        SoundEffect sf;

        double lastButPressTime;
        /// <summary>
        /// Starts true so an Enter or A still held from the previous screen does not confirm at
        /// once; input waits for its release.
        /// </summary>
        bool waitForALift = true;
        bool waitForBLift;
        public PromotionMenu(ContentManager content, ChessGame chess, bool dragonchess)
        {
            if (!dragonchess)
            {
                options = new string[] { "Queen", "Knight", "Rook", "Bishop" };
                optionVal = new int[] {5, 3, 6, 0 };
            }
            this.chess = chess;
            background = content.Load<Texture2D>("Images/PauseMenu");
            font = content.Load<SpriteFont>("Fonts/MenuFont");
            sf = content.Load<SoundEffect>("Sounds/Final/gui-harp1 - Promotion");
            pindex = Globals.playerIndexes[Globals.promotePlayer];
            // Player 1's values are player 0's plus 7, e.g. Queen's 5 becomes 12. The arrays come
            // from field initializers or the branch above, so the shift touches this instance
            // only.
            if (Globals.promotePlayer == 1)
            {
                for(int i = 0; i < optionVal.Length; i++)
                    optionVal[i] += 7;
            }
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
            if (waitForALift == true)
            {
                GamePadState currentState = GamePad.GetState(pindex);
                if (Keyboard.GetState().IsKeyDown(Keys.Enter) || currentState.Buttons.A == ButtonState.Pressed)
                {
                    return;
                }
            }
            waitForALift = false;

            if (waitForBLift == true)
            {
                GamePadState currentState = GamePad.GetState(pindex);
                if (currentState.Buttons.B == ButtonState.Pressed)
                {

                    return;
                }
            }
            waitForBLift = false;

            // Moves and confirms are ignored within 250 ms of the last accepted press;
            // lastButPressTime drops to 0 when nothing is pressed, so a fresh press after release
            // acts at once.
            if (gameTime.TotalGameTime.TotalMilliseconds - lastButPressTime < 250)
            {
                return;
            }
            for (int i = 0; i < 1; i++)
            {
                if ((Keyboard.GetState().IsKeyDown(Keys.Up) || GamePad.GetState(pindex).DPad.Up == ButtonState.Pressed || GamePad.GetState(pindex).ThumbSticks.Left.Y > .8f))
                {
                    // Up wraps from the first option to the last.
                    selected -= 1;
                    if (selected < 0)
                    {
                        selected = options.Length - 1;
                    }
                    lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
                }
                if ((Keyboard.GetState().IsKeyDown(Keys.Down) || GamePad.GetState(pindex).DPad.Down == ButtonState.Pressed || GamePad.GetState(pindex).ThumbSticks.Left.Y < -.8f))
                {
                    // Down wraps through modulo: with five options, 4 becomes 5 % 5 = 0.
                    selected += 1;
                    selected %= options.Length;
                    lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
                }
                if ((Keyboard.GetState().IsKeyDown(Keys.Enter) || GamePad.GetState(pindex).Buttons.A == ButtonState.Pressed))
                {
                    sf.Play();
                    waitForALift = true;
                    lastButPressTime = gameTime.TotalGameTime.TotalMilliseconds;
                    // The tile is found by casting promotionLocation's X and Y to ints; its piece
                    // value is overwritten with the chosen one.
                    chess.getBoard().getTiles()[(int)Globals.promotionLocation.X, (int)Globals.promotionLocation.Y].piece = optionVal[selected];
                    // chosen is only ever set true here; nothing in this class clears it.
                    chosen = true;
                }
            }
        }

        /// <summary>
        /// Reports whether Up, Down, Enter or A, or Escape or B is active, with the stick counted
        /// past 0.5, a lower bar than the 0.8 that moves the selection.
        /// </summary>
        private bool anyButtonPressed()
        {
            if (Keyboard.GetState().IsKeyDown(Keys.Up) || GamePad.GetState(pindex).DPad.Up == ButtonState.Pressed || GamePad.GetState(pindex).ThumbSticks.Left.Y > .5f)
            {
                return true;
            }
            if (Keyboard.GetState().IsKeyDown(Keys.Down) || GamePad.GetState(pindex).DPad.Down == ButtonState.Pressed || GamePad.GetState(pindex).ThumbSticks.Left.Y < -.5f)
            {
                return true;
            }
            if (Keyboard.GetState().IsKeyDown(Keys.Enter) || GamePad.GetState(pindex).Buttons.A == ButtonState.Pressed)
            {
                return true;
            }
            if (Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(pindex).Buttons.B == ButtonState.Pressed)
            {
                return true;
            }
            return false;
        }



        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(background, new Rectangle(0, 0, 1280, 720), Color.White);
            // Options form a column from (460, 220), 52 pixels apart; each is drawn twice, first
            // offset 2 pixels as a shadow, then in place. The selected one gets a black shadow and
            // gold text, the rest gray and dark red.
            int Yspace = 52;
            int x = 460;
            int y = 220;
            for (int i = 0; i < options.Length; i++)
            {
                if (i == selected)
                {
                    spriteBatch.DrawString(font, options[i], new Vector2(x + 2, y + i * Yspace + 2), Color.Black);
                    spriteBatch.DrawString(font, options[i], new Vector2(x, y + i * Yspace), new Color(255, 200, 57));
                }
                else
                {
                    spriteBatch.DrawString(font, options[i], new Vector2(x + 2, y + i * Yspace + 2), Color.Gray);
                    spriteBatch.DrawString(font, options[i], new Vector2(x, y + i * Yspace), Color.DarkRed);
                }
            }
            spriteBatch.End();
        }

    }

}
