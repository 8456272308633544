/*
 * Drives RepeatingAction by hand with frame lengths and counts its callback, checking that surplus
 * time carries into later frames and that start-delay frames throw their time away.
 */
using Xunit;

// RepeatingAction timing as its IUpdate users drive it each frame.
public class RepeatingActionTests
{
    [Fact]
    public void KeepsOvershootAndRunsAtMostOnceAFrame()
    {
        int runs = 0;
        RepeatingAction action = new RepeatingAction(1f, () => runs++);

        action.Update(1.25f);
        Assert.Equal(1, runs);
        action.Update(0.75f);
        Assert.Equal(2, runs);
        // Three seconds run it only once, but the surplus is kept, so even a zero-length frame
        // then runs it.
        action.Update(3f);
        Assert.Equal(3, runs);
        action.Update(0f);
        Assert.Equal(4, runs);
    }

    [Fact]
    public void StartDelayFramesDiscardTheirTime()
    {
        int runs = 0;
        RepeatingAction action = new RepeatingAction(1f, () => runs++, 2);

        action.Update(10f);
        action.Update(10f);
        Assert.Equal(0, runs);
        action.Update(0.5f);
        Assert.Equal(0, runs);
        action.Update(0.5f);
        Assert.Equal(1, runs);
    }
}
