using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DragonChess.Tests
{
    /// <summary>
    /// One real game, stepped frame by frame, with the keyboard that the controller stand-in reads replaced by
    /// the keys the test holds. MonoGame holds one game at a time, so each test class owns one and disposes it.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public readonly DragonChess Game;
        private Keys[] held = new Keys[0];

        public GameFixture()
        {
            GamePad.KeyboardSource = () => new KeyboardState(held);
            Game = new DragonChess();
            Game.RunOneFrame();
        }

        public void Dispose()
        {
            Game.Dispose();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
        }

        /// <summary>Runs frames until the condition holds, failing after the given seconds.</summary>
        public void Until(Func<bool> condition, double seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Game.RunOneFrame();
            }
        }

        /// <summary>Holds the keys for one frame, releases them and waits out the menus' 250 ms repeat.</summary>
        public void Press(params Keys[] keys)
        {
            held = keys;
            Game.RunOneFrame();
            held = new Keys[0];
            Frames(16);
        }

        public void Hold(params Keys[] keys)
        {
            held = keys;
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        internal MenuManager Menu => Get<MenuManager>(Game, "menuManager");
        internal ChessGame Chess => Get<ChessGame>(Game, "chess");
    }
}
