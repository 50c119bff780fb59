/*
 * Checks where the app opens and how the screen reports actions it cannot take. Do returns a
 * message instead of failing. So "back" on the first page and a label that is not on screen both
 * give non-null text, and the Teams page stays on top.
 */
using BracketMaster.Views;
using Xunit;

namespace BracketMaster.Tests
{
    public class StartTests
    {
        [Fact]
        public void OpensOnTeamsAndTheMenuOpensAnotherPage()
        {
            var screen = AppStart.Start();
            Assert.IsType<TeamsPage>(screen.TopPage);
            Assert.StartsWith("== Teams ==", screen.Render());

            Assert.Contains("== Years ==", screen.Run("Years"));
            Assert.IsType<YearsPage>(screen.TopPage);
        }

        [Fact]
        public void BackWithNothingUnderneathAndUnknownTextAreSaid()
        {
            var screen = AppStart.Start();
            Assert.NotNull(screen.Do("back"));
            Assert.NotNull(screen.Do("no such element"));
            Assert.IsType<TeamsPage>(screen.TopPage);
        }
    }
}
