using UnityEngine;
using Xunit;

public class TransitionTests
{
    [Fact]
    public void AutoShowFadesInAfterItsDelayAndAMenuKeepsItShownUntilItHidesIt()
    {
        TestEngine.Fresh();
        Transition transition = SceneLoader.Add<Transition>(SceneLoader.Root("Banner"));
        UIPanel panel = SceneLoader.Add<UIPanel>(transition.gameObject);
        SceneLoader.Load();
        EngineLoop.RunFrame();
        // The transition starts hidden, inactive and at alpha 0.
        Assert.False(transition.gameObject.activeSelf);
        Assert.Equal(0f, panel.alpha);

        // Returns the delay plus the fade: 0.5 + 0.25 = 0.75. The object is activated at once.
        Assert.Equal(0.75f, transition.SetAutoShow(0.5f), 3);
        Assert.True(transition.gameObject.activeSelf);
        // A second auto-show while one is pending adds no time.
        Assert.Equal(0f, transition.SetAutoShow());
        // Twenty frames are still inside the delay. Fifty pass both the delay and the fade.
        EngineLoop.RunFrames(20);
        Assert.Equal(0f, panel.alpha);
        EngineLoop.RunFrames(30);
        Assert.Equal(1f, panel.alpha);
        Assert.False(transition.IsTransitioning);

        transition.SetMenuShow();
        // A menu show holds the transition shown, so auto-hide does nothing and returns 0.
        Assert.Equal(0f, transition.SetAutoHide(true));
        Assert.True(transition.IsShowing);
        Assert.Equal(1f, panel.alpha);

        // A menu hide starts the 0.25 fade-out at once and returns its length.
        Assert.Equal(0.25f, transition.SetMenuHide(), 3);
        EngineLoop.RunFrames(5);
        Assert.InRange(panel.alpha, 0.1f, 0.9f);
        EngineLoop.RunFrames(20);
        Assert.Equal(0f, panel.alpha);
        Assert.False(transition.gameObject.activeSelf);

        // With no delay and the flag set, the show is immediate: alpha 1 with no frame run.
        Assert.Equal(0f, transition.SetAutoShow(0f, true));
        Assert.Equal(1f, panel.alpha);
        Assert.True(transition.gameObject.activeSelf);
    }
}
