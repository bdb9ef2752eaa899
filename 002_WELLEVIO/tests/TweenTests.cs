using Microsoft.Xna.Framework;
using WELLEVIO;
using Xunit;

public class TweenTests
{
    [Fact]
    public void TweenMovesMemberOverItsDurationWithEasingAndEndsOnce()
    {
        var tweener = new Tweener();
        var node = new Node();
        int ends = 0;
        // 1000 and 500 are milliseconds against Update's seconds: a 0.5 s delay, then 1 s of
        // easing.
        tweener.TweenTo(node, a => a.X, 100, 1000, 500).Easing(EasingFunctions.QuadraticIn).OnEnd(() => ends++);

        tweener.Update(0.4f);
        Assert.Equal(0, node.X);
        tweener.Update(0.6f);
        // This is 0.5 s into the tween, and QuadraticIn gives 0.5² · 100 = 25.
        Assert.Equal(25, node.X, 3);
        tweener.Update(0.5f);
        Assert.Equal(100, node.X);
        // Updating past the end does not fire OnEnd again.
        tweener.Update(0.5f);
        Assert.Equal(1, ends);
    }

    [Fact]
    public void MemberChainsAndClosuresWriteBack()
    {
        var tweener = new Tweener();
        var node = new Node();
        var other = new Node();
        var holder = new Container();
        var child = new Node();
        holder.AddChild(child);
        // Position.Y is a member of a member, so the new value must be written back through
        // Position.
        tweener.TweenTo(node, a => a.Position.Y, 40f, 100);
        tweener.TweenTo(other, _ => other.Position.X, 30f, 100);
        tweener.TweenTo(holder, _ => child.parent.Rotation, 2f, 100);

        tweener.Update(0.1f);

        Assert.Equal(40, node.Y);
        Assert.Equal(30, other.X);
        Assert.Equal(2, holder.Rotation);
    }

    [Fact]
    public void RepeatedAutoReverseComesBackThenEnds()
    {
        var tweener = new Tweener();
        var node = new Node();
        int ends = 0;
        tweener.TweenTo(node, a => a.Scale, new Vector2(2), 100).AutoReverse().Repeat(1).OnEnd(() => ends++);

        tweener.Update(0.1f);
        Assert.Equal(new Vector2(2), node.Scale);
        Assert.Equal(0, ends);
        // With AutoReverse, Repeat(1) adds one leg back to the default scale of one, and OnEnd
        // fires only after it.
        tweener.Update(0.1f);
        Assert.Equal(Vector2.One, node.Scale);
        Assert.Equal(1, ends);
    }

    [Fact]
    public void CancelledOrPausedTweenHoldsAndNeverEnds()
    {
        var tweener = new Tweener();
        var node = new Node();
        bool ended = false;
        var cancelled = tweener.TweenTo(node, a => a.X, 100, 100).OnEnd(() => ended = true);
        var paused = tweener.TweenTo(node, a => a.Alpha, 0, 100);
        paused.Pause();
        cancelled.Cancel();

        tweener.Update(0.2f);
        Assert.Equal(0, node.X);
        Assert.Equal(1, node.Alpha);
        Assert.False(ended);
        paused.Resume();
        // Pausing used up no time: after Resume, 0.2 s covers the whole 0.1 s tween.
        tweener.Update(0.2f);
        Assert.Equal(0, node.Alpha);
    }
}

public class DelayTests
{
    [Fact]
    public void DelayFiresAfterItsTimeAndNotWhenStoppedOrCleared()
    {
        // The delay manager is static, so delays left by other tests are cleared first.
        Utils.DelayManager.ClearAll();
        int fired = 0, stopped = 0, cleared = 0;
        Utils.Delay(1, () => fired++);
        Utils.Delay(0.5f, () => stopped++).Stop();

        Utils.DelayManager.Update(0.6f);
        Assert.Equal(0, fired);
        Utils.DelayManager.Update(0.6f);
        Utils.DelayManager.Update(1);
        Assert.Equal(1, fired);
        Assert.Equal(0, stopped);

        // A callback that clears (as a scene change does) stops the others due in the same frame.
        Utils.Delay(0.5f, Utils.DelayManager.ClearAll);
        Utils.Delay(0.5f, () => cleared++);
        Utils.Delay(0.7f, () => cleared++);
        Utils.DelayManager.Update(1);
        Assert.Equal(0, cleared);
    }
}
