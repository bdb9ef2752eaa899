using System;
using WELLEVIO;
using Xunit;

public class TransitionTests : GameTest
{
    [Fact]
    public void FadeTransitionCoversSignalsInThenUncoversSignalsOutAndGoes()
    {
        var container = Game.Instance.TransitionsContainer;
        int covered = -1, uncovered = -1, step = 0;
        Game.Instance.App.FadeTransition(() => covered = step, () => uncovered = step);
        Assert.Single(container.Children);

        // As GameManager.Update runs the transitions, 0.1 s a frame.
        for (step = 1; step <= 20 && container.Children.Count > 0; step++)
        {
            ((Transition)container.Children[0]).Update(0.1f);
        }

        // 800 ms: 400 to cover, then after Application's 0.5 s hold 400 to uncover.
        Assert.Equal(4, covered);
        Assert.Equal(13, uncovered);
        Assert.Empty(container.Children);
    }
}
