using Xunit;

namespace Water.Tests
{
    public class StartTests
    {
        [Fact]
        public void FreshStartShowsLevelOneAndCoinsAndKeepsThemOnTheNextStart()
        {
            string folder;
            using (var s = new Session())
            {
                var screen = s.Do("screen");
                Assert.Contains("levelText: LEVEL 1", screen);
                Assert.Contains("coins: 5000", screen);
                Assert.Contains("hints: 0", screen);
                Assert.Contains("panelGDPR", screen);
                AppController.Instance.AddCoins(-300, "test");
                AppController.Instance.ChooseLevel(2);
                folder = s.Folder;
            }

            using (var s = new Session(folder))
            {
                var screen = s.Do("screen");
                Assert.Contains("levelText: LEVEL 2", screen);
                Assert.Contains("coins: 4700", screen);
            }
        }
    }
}
