using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DragonChess.Tests
{
    public class StartTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture f;

        public StartTests(GameFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void SplashThenPressStartThenAButtonOpensTheMainMenu()
        {
            Assert.Equal(1280, f.Game.GraphicsDevice.Viewport.Width);
            Assert.Equal(720, f.Game.GraphicsDevice.Viewport.Height);
            Assert.True(GameFixture.Get<bool>(f.Menu, "splashScreenOn"));
            f.Until(() => !GameFixture.Get<bool>(f.Menu, "splashScreenOn"));
            Assert.True(GameFixture.Get<bool>(f.Menu, "pressStartOn"));

            f.Press(Keys.A);

            Assert.False(GameFixture.Get<bool>(f.Menu, "pressStartOn"));
            Assert.Equal(PlayerIndex.One, Globals.P1Index);
            Assert.Equal(0, GameFixture.Get<int>(f.Menu, "CurrentMenu"));
        }
    }
}
