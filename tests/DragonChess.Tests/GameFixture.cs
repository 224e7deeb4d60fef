using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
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
            Guide.IsTrialMode = true;
            Game.Dispose();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
        }

        /// <summary>Runs frames until the condition holds, failing after the given seconds.</summary>
        public void Until(Func<bool> condition, double seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Game.RunOneFrame();
            }
        }

        /// <summary>Holds the keys for the given frames, then releases them for two frames.</summary>
        public void Press(Keys key, int frames = 1, bool shift = false)
        {
            held = shift ? new[] { key, Keys.LeftShift } : new[] { key };
            Frames(frames);
            held = new Keys[0];
            Frames(2);
        }

        public void Press(params Keys[] keys)
        {
            foreach (Keys key in keys)
                Press(key);
        }

        /// <summary>Holds a key of the keyboard itself, which the game reads beside the controllers, for the given frames.</summary>
        public void PressKeyboard(Keys key, int frames)
        {
            List<Keys> down = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            down.Add(key);
            Frames(frames);
            down.Remove(key);
            Frames(2);
        }

        public void Hold(params Keys[] keys)
        {
            held = keys;
        }

        public static T Get<T>(object target, string field)
        {
            return (T)Field(target, field).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            Field(target, field).SetValue(target, value);
        }

        private static FieldInfo Field(object target, string field)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (info != null)
                    return info;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        internal MenuManager Menu => Get<MenuManager>(Game, "menuManager");
        internal ChessGame Chess => Get<ChessGame>(Game, "chess");
        internal Board Board => Chess.getBoard();
        internal int CurrentMenu => Get<int>(Menu, "CurrentMenu");
        internal int Selected => Get<int[]>(Menu, "optionSelected")[CurrentMenu];
        internal bool PressStartOn => Get<bool>(Menu, "pressStartOn");

        internal bool AtMainMenu => Chess == null && Get<object>(Game, "instructions") == null && Get<object>(Game, "credits") == null
            && !Get<bool>(Menu, "splashScreenOn") && !PressStartOn && CurrentMenu == 0;

        /// <summary>
        /// From wherever the game is, goes back the way a player would to press start, and claims player one
        /// there with controller One.
        /// </summary>
        internal void ToMainMenu()
        {
            for (int i = 0; i < 100 && !(Chess == null && Menu != null && !Get<bool>(Menu, "splashScreenOn") && PressStartOn); i++)
            {
                bool two = Globals.P1Index == PlayerIndex.Two;
                if (Chess != null && (Globals.promotion || Chess.gameOver))
                    Press(Keys.A);
                else if (Chess != null && Chess.gamePaused)
                    Press(Keys.Up, Keys.A); // Up from Continue wraps to Quit Game
                else if (Chess != null)
                {
                    Press(Keys.Space);
                    Frames(30);
                }
                else if (Get<object>(Game, "instructions") != null || Get<object>(Game, "credits") != null)
                    Press(Keys.X, 1, two);
                else if (Get<bool>(Menu, "splashScreenOn"))
                    Frames(10);
                else
                    Press(Keys.B, 1, two);
            }
            Frames(16);
            Press(Keys.A);
            Assert.True(AtMainMenu);
            Assert.Equal(PlayerIndex.One, Globals.P1Index);
        }

        /// <summary>Moves the current menu's cursor down to the entry and chooses it, holding A for the frames.</summary>
        internal void Choose(int entry, int frames = 1)
        {
            for (int i = 0; i < 8 && Selected != entry; i++)
                Press(Keys.Down);
            Assert.Equal(entry, Selected);
            Press(Keys.A, frames);
        }

        /// <summary>Starts a game against the computer from the main menu.</summary>
        internal void StartComputerGame(int game, int difficulty, int colour)
        {
            ToMainMenu();
            Choose(game);
            Choose(0);
            Choose(difficulty);
            Choose(colour);
            Assert.NotNull(Chess);
        }

        /// <summary>Everything the console writes while the action runs, such as the message box.</summary>
        internal static string Console(Action action)
        {
            TextWriter original = System.Console.Out;
            StringWriter output = new StringWriter();
            System.Console.SetOut(output);
            try { action(); }
            finally { System.Console.SetOut(original); }
            return output.ToString();
        }

        /// <summary>Waits for the computer's turn and its move; returns the position it moved from and its legal moves.</summary>
        internal int[,] AfterComputerMove(int computer, out LinkedList<Move> legal)
        {
            Until(() => Chess.playerTurn == computer);
            int[,] before = Board.getPiecePositionsAsArray();
            legal = Board.getAllMovesForPlayer(computer, true, true);
            Until(() => Chess.playerTurn != computer && !Chess.getPlayer(computer).animating);
            return before;
        }

        /// <summary>Whether the board now stands as the move leaves the position before it.</summary>
        internal bool Played(int[,] before, Move move)
        {
            int[,] expected = Board.movePieceOnBoard(move, (int[,])before.Clone());
            return expected.Cast<int>().SequenceEqual(Board.getPiecePositionsAsArray().Cast<int>());
        }

        /// <summary>Removes every piece from the board of the running game.</summary>
        internal void ClearBoard()
        {
            foreach (Tile tile in Board.getTiles())
                if (tile != null)
                    tile.piece = -1;
        }

        internal void Put(int x, int y, Globals.pieces piece)
        {
            Board.getTiles()[x, y].piece = (int)piece;
        }

        /// <summary>Moves player one's cursor with the d-pad to the tile, for the white camera quarter.</summary>
        internal void CursorTo(Player player, int x, int y, bool shift = false)
        {
            for (int i = 0; i < 20 && player.selectedTile != new Vector2(x, y); i++)
            {
                Vector2 at = player.selectedTile;
                Press(at.Y < y ? Keys.Down : at.Y > y ? Keys.Up : at.X < x ? Keys.Left : Keys.Right, 1, shift);
            }
            Assert.Equal(new Vector2(x, y), player.selectedTile);
        }

        /// <summary>Plays a move with the controller: cursor to the piece, A, cursor to the destination, A.</summary>
        internal void PlayMove(int fromX, int fromY, int toX, int toY)
        {
            Player player = Chess.getCurrentPlayer();
            CursorTo(player, fromX, fromY);
            Press(Keys.A);
            CursorTo(player, toX, toY);
            Press(Keys.A);
        }
    }
}
