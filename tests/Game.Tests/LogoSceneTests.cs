/*
 * Loads the Logo scene and checks that it switches to MainMenu around the five-second mark.
 */
using Game.Tests.Infrastructure;
using Xunit;

namespace Game.Tests
{
    public class LogoSceneTests : GameTest
    {
        [Fact]
        public void LogoSceneAsksForTheMainMenuAfterFiveSeconds()
        {
            LoadScene("Logo");

            // 4.9 s stays under five; another 0.2 s reaches 5.1.
            RunSeconds(4.9f);
            Assert.Equal("Logo", ActiveScene);

            RunSeconds(0.2f);
            Assert.Equal("MainMenu", ActiveScene);
        }
    }
}
