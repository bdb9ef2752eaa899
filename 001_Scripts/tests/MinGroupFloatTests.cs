/*
 * Checks how MinGroupFloat picks its value: highest priority first, then the smallest value, with
 * a fallback after removal and the default back after Reset.
 */
using Xunit;

public class MinGroupFloatTests
{
    [Fact]
    public void HighestPriorityWinsThenSmallestValueAndRemovalFallsBack()
    {
        var group = new MinGroupFloat(1f);
        object pause = new object(), slowMo = new object(), other = new object();

        group.Apply(0.5f, slowMo);
        group.Apply(0.8f, other);
        Assert.Equal(0.5f, (float)group);

        group.Apply(0.9f, pause, 5);
        Assert.Equal(0.9f, (float)group);

        group.Remove(pause);
        Assert.Equal(0.5f, (float)group);
        // Applying again for slowMo replaces its 0.5, so 0.7 now wins over other's 0.8.
        group.Apply(0.7f, slowMo);
        Assert.Equal(0.7f, (float)group);

        group.Reset();
        Assert.Equal(1f, (float)group);
    }
}
