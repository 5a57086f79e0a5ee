using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Described a effect to be played given a collision impact result.
/// </summary>
public class CollisionSurfaceEffect : MonoBehaviour
{
    [Serializable]
    public class EffectInfo
    {
        public float Velocity;
        public string Effect;
    }

    [SerializeField]
    private string m_group;

    [SerializeField]
    private EffectInfo[] m_effects;

    private const float SuppressDuration = 1.0f;

    private ISurfaceEffects m_surfaceEffects;

    private float m_lastTriggeredTime;

    /// <summary>
    /// Requires an ISurfaceEffects on this object or a parent. Registering lets effects in the same
    /// group suppress each other.
    /// </summary>
    private void Start()
    {
        m_surfaceEffects = GetComponentInParent<ISurfaceEffects>();
        m_surfaceEffects.CollisionSurfaceEffects.Add(this);
    }

    private void OnCollisionEnter(Collision a_collision)
    {
        // Only collisions with objects on layer 0 trigger effects.
        if (a_collision.gameObject.layer != 0)
        {
            return;
        }

        float a_impactV = a_collision.relativeVelocity.magnitude;

        // Best fit velocity to search for.
        EffectInfo effectInfo = null;
        // Picks the highest velocity threshold strictly below the impact speed. With thresholds 1,
        // 3 and 6, an impact of 4 picks 3, an impact of exactly 3 picks 1, and one of 0.5 picks
        // none.
        foreach (var curEffect in m_effects)
        {
            if (curEffect.Velocity < a_impactV)
            {
                if (effectInfo == null || effectInfo.Velocity < curEffect.Velocity)
                {
                    effectInfo = curEffect;
                }
            }
        }

        if (effectInfo != null && m_surfaceEffects != null)
        {
            bool wasSurfaceTriggeredGroup = false;

            // If there has been an effect triggered in our group then suppress future effects for a little while.
            foreach (CollisionSurfaceEffect curSurfaceEffect in m_surfaceEffects.CollisionSurfaceEffects)
            {
                // Any effect in the same group, this one included, that fired within the last
                // second blocks this trigger.
                if ((Time.time - curSurfaceEffect.m_lastTriggeredTime < SuppressDuration)
                    && curSurfaceEffect.m_group == m_group)
                {
                    wasSurfaceTriggeredGroup = true;
                    break;
                }
            }

            if (!wasSurfaceTriggeredGroup)
            {
                // Stays null when the collision reports no contact points.
                Vector3? position = null;
                ContactPoint[] contacts = a_collision.contacts; // Calls a filtering provider that returns an array.
                if (contacts.Length > 0)
                {
                    position = contacts.First().point;
                }
                m_surfaceEffects.Trigger(effectInfo.Effect, position);
                m_lastTriggeredTime = Time.time;
            }
        }
    }
}
