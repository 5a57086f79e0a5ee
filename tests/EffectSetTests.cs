using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// An effect set as a prop triggers it (AnimatedProp.TriggerEffect): the events start and stop the
/// effects of the set on the prop's model.
/// </summary>
public class EffectSetTests
{
    /// <summary>
    /// Adds an effect to the set object, started by a_start and stopped by a_stop. A null a_stop
    /// means no event in the set ever stops it.
    /// </summary>
    static Effect AddEffect(GameObject a_set, string a_start, string a_stop, EffectController a_controller)
    {
        Effect effect = SceneLoader.Add<Effect>(a_set, a_start + " effect");
        SceneLoader.Set(effect, "m_startEvent", a_start);
        SceneLoader.Set(effect, "m_stopEvent", a_stop);
        SceneLoader.Set(effect, "m_effectController", a_controller);
        SceneLoader.Set(effect, "m_forceDestroyOnRemove", true);
        return effect;
    }

    [Fact]
    public void EffectSetStartsAndStopsItsEffectsOnTheModelByEventName()
    {
        TestEngine.Fresh();
        EffectController controller = AdventureScene.Prefab<EffectController>("Sparks");
        GameObject setObject = SceneLoader.Root("Prop effects");
        EffectSet set = SceneLoader.Add<EffectSet>(setObject);
        Effect trail = AddEffect(setObject, "attack", "attack_end", controller);
        AddEffect(setObject, "attack", null, controller);
        Effect glow = AddEffect(setObject, "glow", "glow", controller);
        AddEffect(setObject, "death", null, controller);
        GameObject propObject = SceneLoader.Root("Prop");
        Model model = SceneLoader.Add<Model>(propObject, "Model");
        AnimatedProp prop = SceneLoader.Add<AnimatedProp>(propObject);
        SceneLoader.Set(prop, "m_effectSet", set);
        SceneLoader.Load();
        EngineLoop.RunFrames(1);

        List<EffectController> started = new List<EffectController>();
        model.OnEffect += (m, c) => started.Add(c);

        prop.TriggerEffect("attack");
        // Both effects whose start event is "attack" play, whatever their stop events.
        Assert.Equal(2, started.Count);
        Assert.All(started, c => Assert.Same(model.transform, c.transform.parent));
        EffectInstance trailInstance = model.GetEffectInstance(trail);
        Assert.NotNull(trailInstance);

        prop.TriggerEffect("unknown");
        Assert.Equal(2, started.Count);

        prop.TriggerEffect("attack_end");
        // A frame is run before checking, so that the removed instance's objects are really
        // destroyed.
        EngineLoop.RunFrames(1);
        Assert.Null(model.GetEffectInstance(trail));
        // A destroyed controller equals null only through Unity's overloaded ==, so Assert.True is
        // used rather than Assert.Null. The second "attack" effect has no stop event and keeps
        // playing.
        Assert.True(started[0] == null);
        Assert.False(started[1] == null);

        // An effect that starts and stops on the same event plays once and ends.
        prop.TriggerEffect("glow");
        Assert.Equal(3, started.Count);
        Assert.Null(model.GetEffectInstance(glow));

        prop.TriggerEffect("death");
        Assert.Equal(4, started.Count);
    }
}
