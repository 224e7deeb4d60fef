// Stand-in for the console's controllers: a connected pad is read as it is; without one, the keyboard acts as
// controller One, and with Shift held as controller Two. Arrows = d-pad, A/B/X/Y = buttons, Space = Start,
// Backspace = Back, Q/E = shoulders, I/J/K/L = right stick, Z/C = triggers, R = right-stick click.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace DragonChess
{
    static class GamePad
    {
        /// <summary>Where the keyboard is read; a test replaces it to press buttons.</summary>
        public static Func<KeyboardState> KeyboardSource = Keyboard.GetState;

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            GamePadState pad = Microsoft.Xna.Framework.Input.GamePad.GetState(playerIndex);
            if (pad.IsConnected || playerIndex > PlayerIndex.Two)
                return pad;

            KeyboardState keys = KeyboardSource();
            bool shift = keys.IsKeyDown(Keys.LeftShift) || keys.IsKeyDown(Keys.RightShift);
            if (shift != (playerIndex == PlayerIndex.Two))
                return GamePadState.Default;

            Buttons buttons = 0;
            Keys[] buttonKeys = { Keys.A, Keys.B, Keys.X, Keys.Y, Keys.Space, Keys.Back, Keys.Q, Keys.E, Keys.R };
            Buttons[] buttonValues = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Start, Buttons.Back,
                                       Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.RightStick };
            for (int i = 0; i < buttonKeys.Length; i++)
                if (keys.IsKeyDown(buttonKeys[i]))
                    buttons |= buttonValues[i];

            Vector2 rightStick = new Vector2(axis(keys, Keys.J, Keys.L), axis(keys, Keys.K, Keys.I));
            return new GamePadState(
                new GamePadThumbSticks(Vector2.Zero, rightStick),
                new GamePadTriggers(keys.IsKeyDown(Keys.Z) ? 1 : 0, keys.IsKeyDown(Keys.C) ? 1 : 0),
                new GamePadButtons(buttons),
                new GamePadDPad(state(keys, Keys.Up), state(keys, Keys.Down), state(keys, Keys.Left), state(keys, Keys.Right)));
        }

        private static ButtonState state(KeyboardState keys, Keys key)
        {
            return keys.IsKeyDown(key) ? ButtonState.Pressed : ButtonState.Released;
        }

        private static float axis(KeyboardState keys, Keys negative, Keys positive)
        {
            return (keys.IsKeyDown(positive) ? 1 : 0) - (keys.IsKeyDown(negative) ? 1 : 0);
        }
    }
}
