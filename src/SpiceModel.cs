/*
 * Animated prop for a spice that falls back to the default spice effect set before the base Start
 * runs, and plays the spawn animation together with its effect.
 */
using System;
using UnityEngine;

public class SpiceModel : AnimatedProp
{
    private static string[] m_animationNames;
    public static string[] AnimationNames
    {
        get
        {
            if (m_animationNames == null || m_animationNames.Length == 0)
            {
                m_animationNames = Enum.GetNames(typeof(Animation));
            }
            return m_animationNames;
        }
    }

    protected override void Start()
    {
        if (EffectSet == null)
        {
            EffectSet = CardManager.Instance.DefaultSpiceEffectSet;
        }
        base.Start();
    }

    public void Spawn()
    {
        TriggerAnimation(Animation.Spawn);
        TriggerEffect("spice_spawn");
    }

    private void TriggerAnimation(Animation a_animation)
    {
        // The name cache holds the Animation names in declaration order, so the enum value is a
        // valid index; Spawn maps to index 1.
        string animationName = AnimationNames[(int)a_animation];
        PlayAnimation(animationName);
    }

    public enum Animation
    {
        Idle,
        Spawn
    }
}
