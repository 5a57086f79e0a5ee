/*
 * Tracks the controllers that one Effect spawned on one Model. It also holds a reference count
 * starting at one and an earliest removal time, which is creation time plus the effect's minimum
 * duration. Controllers add themselves in Init and remove themselves when disabled, and RemoveAll
 * stops or destroys whatever remains.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EffectInstance
{
    private Effect m_sourceEffect;
    private Model m_model;
    private List<EffectController> m_instances;
    private float m_time;

    private int m_referenceCount = 1;

    public Effect SourceEffect
    {
        get { return m_sourceEffect; }
    }

    public Model Model
    {
        get { return m_model; }
    }

    public bool IsEmpty
    {
        get { return m_instances.Count == 0; }
    }

    public bool CanRemove
    {
        // Removable once the minimum duration has passed and, for effects with a stop event, once
        // every start has been matched by a stop. Example: created at time 10 with a minimum of 2,
        // it is not removable before 12.
        get { return (m_time - Time.time <= 0f) && (!m_sourceEffect.HasStopEvent || m_referenceCount == 0); }
    }

    public EffectInstance(Effect a_sourceEffect, Model a_model, int a_capacity)
    {
        m_sourceEffect = a_sourceEffect;
        m_model = a_model;

        m_instances = new List<EffectController>(a_capacity);

        m_time = Time.time + SourceEffect.MinimumDuration;
    }

    public void AddReference()
    {
        ++m_referenceCount;
    }

    public void RemoveReference()
    {
        --m_referenceCount;
    }

    public void Add(EffectController a_instance)
    {
        m_instances.Add(a_instance);
    }

    public void Remove(EffectController a_instance)
    {
        m_instances.Remove(a_instance);
    }

    public void RemoveAll(bool a_forceDestroy)
    {
        // Entries whose objects are already destroyed are skipped, and the list is cleared
        // afterwards either way.
        for (int i = m_instances.Count - 1; i >= 0; --i)
        {
            EffectController instance = m_instances[i];
            if (instance != null)
            {
                if (a_forceDestroy)
                {
                    ObjectUtils.Destroy(instance.gameObject);
                }
                else
                {
                    EffectUtils.Stop(instance);
                }
            }
        }

        m_instances.Clear();
    }
}
