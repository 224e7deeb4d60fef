/*
 * Draws a menu box centred on a 1280-pixel-wide screen with a vertical list of text options, and
 * highlights the one whose index equals optionSelected. Draw opens and closes its own SpriteBatch
 * pass, so it can't be called inside another Begin/End pair.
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
    class OverlayMenuManager
    {
        public bool running = true;
        Texture2D background;
        string[] messages;
        int optionSelected;
        SpriteFont font;

        public OverlayMenuManager(ContentManager content, string[] messages)
        {
            this.messages = messages;
            background = content.Load<Texture2D>("Images/DC_TitleScreenMenuBox");
            font = content.Load<SpriteFont>("Fonts/MenuFont");
        }
        public void Update(GameTime gameTime)
        {
            
        }
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            int opH = 44;
            // Text starts at (440, 335), and each option sits 44 pixels below the one before, so
            // option 2 is drawn at y = 423.
            int startX = 550 - 110;
            int startY = 755 - 420;
            int wPadBox = 380;
            int hBox = 264;
            spriteBatch.Begin();
            // The width is 1280 minus 380 on each side, which gives a 520 by 264 box at (380,
            // 300).
            spriteBatch.Draw(background, new Rectangle(wPadBox, 300, 1280 - wPadBox*2, hBox), Color.White);
            for (int a = 0; a < messages.Length; a++)
            {
                if (a == optionSelected)
                {
                    // Each string is drawn twice: first a shadow offset by 2 pixels, then the
                    // coloured text on top of it.
                    spriteBatch.DrawString(font, messages[a], new Vector2(startX + 2, startY + a * opH + 2), Color.Black);
                    spriteBatch.DrawString(font, messages[a], new Vector2(startX, startY + a * opH), new Color(255, 200, 57));
                }
                else {
                    spriteBatch.DrawString(font, messages[a], new Vector2(startX + 2, startY + a * opH + 2), Color.Gray);
                    spriteBatch.DrawString(font, messages[a], new Vector2(startX, startY + a * opH), Color.DarkRed);
                }
                
            }
            spriteBatch.End();
        }
    }
}
