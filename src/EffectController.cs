/*
 * Base for spawned effect objects. A controller whose parent has no EffectController is a root. On
 * first enable, a root collects every EffectController below it, and on each enable it refills its
 * active list from them and registers with the EffectManager. A root's IsDone holds only once no
 * active child is alive and unfinished, and it prunes finished children as it checks. Pre-simulate
 * and simulate calls fan out from the root to its active children. Init links the controller to an
 * EffectInstance, which it leaves on disable, and starts a per-frame coroutine that pins rotation
 * or position for the partial attachment modes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class EffectController : MonoBehaviour
{
    /// <summary>
    /// Flags, so that GetChannel can OR together the channels of a whole hierarchy.
    /// </summary>
    [System.FlagsAttribute]
    public enum EffectChannel
    {
        None = 0,
        Audio = 1 << 0,
        Visual = 1 << 1,
        Unassigned = 1 << 2,
    };

    private EffectInstance m_effectInstance;
    private Effect.Attachment m_attachment;

    private Quaternion m_initialRotation;
    private Vector3 m_initialPosition;

    private List<EffectController> m_activeEffects;
    private EffectController[] m_childEffects;
    /// <summary>
    /// Set once InitRoot has run, so the root check and child collection happen only once per
    /// object.
    /// </summary>
    private bool m_initRoot;

    public virtual bool IsDone
    {
        get
        {
            if (m_activeEffects == null)
            {
                return true;
            }

            // Walks backwards so RemoveAt leaves unvisited indices valid. Destroyed, inactive or
            // finished children stay removed until the next enable refills the list, and the check
            // stops at the first live child found.
            for (int i = m_activeEffects.Count - 1; i >= 0; i--)
            {
                EffectController instance = m_activeEffects[i];
                if (instance != null && instance.gameObject.activeInHierarchy && !instance.IsDone)
                {
                    return false;
                }

                m_activeEffects.RemoveAt(i);
            }

            return true;
        }
    }

    protected virtual void OnEnable()
    {
        if (!m_initRoot)
            InitRoot();

        // Non-root controllers leave m_activeEffects null, so they skip registration and their
        // IsDone is immediately true.
        if (m_activeEffects != null)
        {
            m_activeEffects.Clear();
            m_activeEffects.AddRange(m_childEffects);

            if (EffectManager.Instance)
            {
                EffectManager.Instance.Add(this);
            }
        }
    }

    protected virtual void OnDisable()
    {
        // Only roots registered on enable, so only roots unregister here.
        if (m_activeEffects != null && EffectManager.Instance)
        {
            EffectManager.Instance.Remove(this);
        }

        if (m_effectInstance != null)
        {
            // Leaving the instance on disable keeps its IsEmpty in step with the live controllers.
            m_effectInstance.Remove(this);
        }
    }

    public virtual void Init(EffectInstance a_effectInstance, Effect.Attachment a_attachment, Model a_model, EffectContext? a_context)
    {
        m_effectInstance = a_effectInstance;
        if (m_effectInstance != null)
        {
            m_effectInstance.Add(this);
        }

        m_attachment = a_attachment;
        // Taken after the pool has placed the object; these are the values the attachment
        // coroutines restore every frame.
        m_initialRotation = transform.rotation;
        m_initialPosition = transform.position;

        // Unity cannot run coroutines on an inactive object, so partial attachment is not enforced
        // in that case.
        if (gameObject.activeInHierarchy)
        {
            switch (m_attachment)
            {
                case Effect.Attachment.PositionOnly:
                    // PositionOnly follows the parent's movement while resetting rotation to the
                    // initial value each frame; RotationOnly does the reverse.
                    StartCoroutine(AttachPositionOnly());
                    break;
                case Effect.Attachment.RotationOnly:
                    StartCoroutine(AttachRotationOnly());
                    break;
            }
        }
    }

    public virtual void PreSimulate(float a_time, float a_dt, bool a_playing, bool a_jump)
    {
        // Pre-simulation can reach a controller that was never enabled, so OnEnable is run here to
        // build the child list and register first.
        if (!m_initRoot)
            OnEnable();

        if (m_activeEffects != null)
        {
            for (int i = 0; i < m_activeEffects.Count; i++)
            {
                EffectController instance = m_activeEffects[i];
                instance.PreSimulate(a_time, a_dt, a_playing, a_jump);
            }
        }
    }

    public virtual void Simulate(float a_time, float a_dt, bool a_playing, bool a_jump)
    {
        if (m_activeEffects != null)
        {
            for (int i = 0; i < m_activeEffects.Count; i++)
            {
                EffectController instance = m_activeEffects[i];

                instance.Simulate(a_time, a_dt, a_playing, a_jump);
            }
        }
    }
    
    public virtual EffectChannel Channel()
    {
        return EffectChannel.None;
    }

    public EffectChannel GetChannel()
    {
        // Only a root ORs in its descendants' channels. GetComponentsInChildren includes the root
        // itself, which adds nothing new to an OR, and by default it skips inactive objects.
        bool findChildChannels = transform.parent == null || transform.parent.GetComponent<EffectController>() == null;

        var effect = Channel();

        if(findChildChannels)
        {
            var instances = GetComponentsInChildren<EffectController>();
            foreach(var instance in instances)
            {
                effect |= instance.Channel();
            }
        }

        return effect;
    }

    private void InitRoot()
    {
        bool isRoot = transform.parent == null || transform.parent.GetComponent<EffectController>() == null;
        m_initRoot = true;

        if (isRoot == false)
            return;

        m_activeEffects = new List<EffectController>(GetComponentsInChildren<EffectController>());
        // GetComponentsInChildren includes this component, so it is removed before the list is
        // saved as children.
        m_activeEffects.Remove(this);
        m_childEffects = m_activeEffects.ToArray();
        // The snapshot is kept in m_childEffects, and OnEnable refills the live list from it.
        m_activeEffects.Clear();
    }

    private IEnumerator AttachPositionOnly()
    {
        while (true)
        {
            transform.rotation = m_initialRotation;
            yield return null;
        }
    }

    private IEnumerator AttachRotationOnly()
    {
        while (true)
        {
            transform.position = m_initialPosition;
            yield return null;
        }
    }
}
