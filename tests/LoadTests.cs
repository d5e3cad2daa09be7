using Xunit;

namespace PeglinMaxSpeed.Tests
{
    public class LoadTests : GameTest
    {
        [Fact]
        public void EveryPatchIsApplied()
        {
            Assert.Contains("PeglinMaxSpeed 1.2.0 loaded (19 patches applied).", LoadLog);
            Assert.DoesNotContain("[Warning", LoadLog);
        }
    }
}
