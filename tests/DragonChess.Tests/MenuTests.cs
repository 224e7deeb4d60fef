/*
 * Drives the front end with the fixture's simulated controllers: the splash and press-start
 * screens, the main menu in trial and full mode, the refused purchase, the How to Play pages and
 * the credits. Each test first returns to press start, where controller One claims player one, so
 * each test begins at the main menu. A separate class checks that choosing exit closes the
 * program.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DragonChess.Tests
{
    public class MenuTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture f;

        public MenuTests(GameFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void SplashThenPressStartThenAButtonClaimsPlayerOneAndOpensTheMainMenu()
        {
            // Waits until the menu exists and the splash screen has ended.
            f.Until(() => f.Menu != null && !GameFixture.Get<bool>(f.Menu, "splashScreenOn"));
            Assert.Equal(1280, f.Game.GraphicsDevice.Viewport.Width);
            Assert.Equal(720, f.Game.GraphicsDevice.Viewport.Height);
            Assert.True(GameFixture.Get<bool>(f.Menu, "playing")); // the menu song
            f.ToMainMenu();
            f.Press(Keys.B);
            Assert.True(f.PressStartOn);
            f.Frames(16);

            // Y on the second controller also answers press start, and it makes controller Two
            // player one.
            f.Press(Keys.Y, 1, shift: true);

            Assert.False(f.PressStartOn);
            Assert.Equal(PlayerIndex.Two, Globals.P1Index);
            Assert.Equal(0, f.CurrentMenu);
        }

        [Fact]
        public void TrialMenusSkipLockedEntriesFullMenuHidesBuyNowAndBGoesBack()
        {
            f.ToMainMenu();
            // Entering entry 0's submenu and backing out leaves the main menu's cursor on entry 0.
            f.Choose(0);
            f.Press(Keys.B);
            Assert.Equal(0, f.Selected);
            // The main menu runs 0 Dragon Chess, 1 Standard Chess, 2 How to Play, 3 Credits, 4
            // Exit and 5 Buy Now; in trial mode, entry 1 is stepped over.
            f.Press(Keys.Down);
            Assert.Equal(2, f.Selected); // Standard Chess is skipped
            f.Press(Keys.Up, Keys.Up);
            Assert.Equal(5, f.Selected); // wraps to Buy Now
            f.Press(Keys.Down);
            Assert.Equal(0, f.Selected);
            // Menus 1, 2 and 3 choose the opponent, the difficulty and the colour, and each one
            // steps over its locked entries.
            f.Press(Keys.A);
            Assert.Equal(1, f.CurrentMenu);
            f.Press(Keys.Down);
            Assert.Equal(2, f.Selected); // Two Player is skipped
            f.Press(Keys.Up, Keys.A);
            Assert.Equal(2, f.CurrentMenu);
            f.Press(Keys.Down);
            Assert.Equal(3, f.Selected); // Dragon Knight and Dragon Master are skipped
            f.Press(Keys.Up, Keys.A);
            Assert.Equal(3, f.CurrentMenu);
            f.Press(Keys.Down);
            Assert.Equal(2, f.Selected); // Play as Black is skipped
            // Three presses of B climb back to the main menu.
            f.Press(Keys.B, Keys.B, Keys.B);
            Assert.Equal(0, f.CurrentMenu);

            Guide.IsTrialMode = false;
            try
            {
                // With the trial off, entry 1 can be reached, and Down from entry 4 wraps to 0.
                f.Press(Keys.Down);
                Assert.Equal(1, f.Selected);
                f.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down);
                Assert.Equal(0, f.Selected); // Buy Now is hidden
                f.Press(Keys.Up);
                Assert.Equal(4, f.Selected);
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
            // B on the main menu returns to press start.
            f.Press(Keys.B);
            Assert.True(f.PressStartOn);
        }

        [Fact]
        public void BuyNowOnTheMainMenuIsRefusedWithPleaseSignIn()
        {
            f.ToMainMenu();
            f.Choose(0);
            f.Press(Keys.B);
            // Up from entry 0 wraps to Buy Now.
            f.Press(Keys.Up);
            Assert.Equal(5, f.Selected);

            string shown = GameFixture.Console(() => f.Press(Keys.A));

            Assert.Contains("Please Sign In", shown);
            Assert.Contains("No profile is signed in", shown);
            Assert.True(Guide.IsTrialMode);
            // The purchase is refused, so the trial stays on and the menu is unchanged.
            Assert.Equal(0, f.CurrentMenu);
        }

        [Fact]
        public void HowToPlayPagesWithAAndBAndXGoesBack()
        {
            f.ToMainMenu();
            // The held A opens the pages without also turning one, so the page index stays at 0.
            f.Choose(2, 4); // A held for several frames, as a person does
            Instructions instructions = GameFixture.Get<Instructions>(f.Game, "instructions");
            Assert.NotNull(instructions);
            Assert.Equal(0, GameFixture.Get<int>(instructions, "index"));
            // Eight presses from page 0 stop at 7, the last page.
            for (int page = 1; page < 9; page++)
                f.Press(Keys.A);
            Assert.Equal(7, GameFixture.Get<int>(instructions, "index"));
            f.Press(Keys.B);
            Assert.Equal(6, GameFixture.Get<int>(instructions, "index"));
            // The second B goes back to page 5, so the single page turn below lands on 6.
            f.Press(Keys.B);
            f.PressKeyboard(Keys.Enter, 4); // a held Enter turns one page, as A does
            Assert.Equal(6, GameFixture.Get<int>(instructions, "index"));

            // X closes the pages and returns to the main menu.
            f.Press(Keys.X);

            Assert.Null(GameFixture.Get<Instructions>(f.Game, "instructions"));
            Assert.True(f.AtMainMenu);
        }

        [Fact]
        public void CreditsOpenAndXGoesBack()
        {
            f.ToMainMenu();
            // Entry 3 opens the credits.
            f.Choose(3);
            Assert.NotNull(GameFixture.Get<Credits>(f.Game, "credits"));

            f.Press(Keys.X);

            Assert.Null(GameFixture.Get<Credits>(f.Game, "credits"));
            Assert.True(f.AtMainMenu);
        }
    }

    /// <summary>
    /// Has its own fixture, and so a game apart from the one MenuTests uses.
    /// </summary>
    public class ExitTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture f;

        public ExitTests(GameFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void ExitGameClosesTheProgram()
        {
            bool exiting = false;
            f.Game.Exiting += (sender, args) => exiting = true;
            f.ToMainMenu();

            // Entry 4 is Exit; two frames later the game has raised Exiting.
            f.Choose(4);
            f.Frames(2);

            Assert.True(exiting);
        }
    }
}
