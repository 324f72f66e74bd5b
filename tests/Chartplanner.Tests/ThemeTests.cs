using Chartplanner.Resources.Themes;
using Xunit;

namespace Chartplanner.Tests
{
    public class ThemeTests
    {
        private class CountingHandler : IThemeHandler
        {
            public int Updates;

            public void UpdateTheme() => Updates++;
        }

        [Fact]
        public void ThemeChangeReachesEveryRegisteredHandler()
        {
            var first = new CountingHandler();
            var second = new CountingHandler();
            AppThemeControlManager.Register(first);
            AppThemeControlManager.Register(second);

            AppThemeControlManager.UpdateTheme();

            Assert.Equal(1, first.Updates);
            Assert.Equal(1, second.Updates);
        }
    }
}
