using UnityEngine;
using Xunit;

public class ToggleAfterTimeTests
{
    [Fact]
    public void SwapsTheObjectsOnceWhenItsTimeIsUp()
    {
        TestEngine.Fresh();
        GameObject initial = new GameObject("initial");
        GameObject final = new GameObject("final");
        final.SetActive(false);

        GameObject owner = new GameObject("toggle");
        owner.SetActive(false);
        ToggleAfterTime toggle = owner.AddComponent<ToggleAfterTime>();
        TestEngine.Set(toggle, "m_initialGameObject", initial);
        TestEngine.Set(toggle, "m_finalGameObject", final);
        // Twenty frames fall short of the 0.5 s and forty pass it.
        TestEngine.Set(toggle, "m_timeToChange", 0.5f);
        owner.SetActive(true);

        EngineLoop.RunFrames(20);
        Assert.True(initial.activeSelf);
        Assert.False(final.activeSelf);

        EngineLoop.RunFrames(20);
        Assert.False(initial.activeSelf);
        Assert.True(final.activeSelf);
        // The component disables itself after the swap, so it acts only once.
        Assert.False(toggle.enabled);

        // Turning initial back on is not undone: no second swap follows.
        initial.SetActive(true);
        EngineLoop.RunFrames(40);
        Assert.True(initial.activeSelf);
    }
}
