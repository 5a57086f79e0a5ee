/*
 * Reacts to named start and stop events on a Model by spawning pooled EffectController prefabs at
 * the model's attach nodes, or at the model itself, and tracking them in an EffectInstance stored
 * on the model. A start creates an instance only when something must find it again: a stop event,
 * or a minimum duration, in which case the instance is also registered with the EffectManager.
 * Otherwise the spawned controllers go untracked. A repeated start either adds a reference to the
 * existing instance or, with multiples allowed, spawns more controllers into it. A stop drops one
 * reference and tears the instance down once CanRemove allows. Static switches suppress
 * non-essential or gore effects globally, and a static delegate observes every spawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class Effect : MonoBehaviour, IEffect
{
    public enum Attachment
    {
        None,
        PositionOnly,
        RotationOnly,
        PositionAndRotation,
    }

    public delegate void EffectDelegate(Effect a_effect, Model a_model, EffectController a_instance);

    [SerializeField] private string m_startEvent;
    [SerializeField] private string m_stopEvent;
    [SerializeField] private EffectController m_effectController;
    [SerializeField] private Attachment m_attachment = Attachment.PositionAndRotation;
    /// <summary>
    /// When true, a start while this effect is already running on the model adds a reference
    /// instead of being ignored, so a matching number of stops is needed to remove it.
    /// </summary>
    [SerializeField] private bool m_referenceCount = true;
    /// <summary>
    /// Attach node names looked up on the model; an empty array spawns a single controller at the
    /// model's own transform.
    /// </summary>
    [SerializeField] private string[] m_nodes;
    [SerializeField] private float m_minimumDuration;
    /// <summary>
    /// Caps starts per frame across every model that uses this Effect; zero or less means no cap.
    /// </summary>
    [SerializeField] private int m_limitPerFrame;
    [SerializeField] private bool m_allowMultiple;
    [SerializeField] private bool m_forceDestroyOnRemove;

    /// <summary>
    /// If a_nonEssentialEffect is true, this effect will not play if DisableNonEssentialEffects is set.
    /// </summary>
    [SerializeField] private bool m_nonEssentialEffect;
    [SerializeField] private bool m_isGore;

    /// <summary>
    /// Static, so one callback is shared by every Effect.
    /// </summary>
    private static EffectDelegate m_onEffect;
    private int m_limitFrameCount;
    private int m_countTowardsLimit;

    public static bool DisableNonEssentialEffects { set; get; }
    public static bool DisableGoreEffects { set; get; }
    public static EffectDelegate OnEffect
    {
        get { return m_onEffect; }
        set { m_onEffect = value; }
    }

    public string StartEvent
    {
        get { return m_startEvent; }
    }

    public string StopEvent
    {
        get { return m_stopEvent; }
    }

    public EffectController EffectController
    {
        get { return m_effectController; }
    }

    public float MinimumDuration
    {
        get { return m_minimumDuration; }
    }

    public bool ForceDestroyOnRemove
    {
        get { return m_forceDestroyOnRemove; }
    }

    public bool HasStopEvent
    {
        get { return !string.IsNullOrEmpty(m_stopEvent); }
    }

    public Attachment AttachmentType
    {
        get { return m_attachment; }
        set { m_attachment = value; }
    }

    public bool IsGore
    {
        get { return m_isGore; }
        set { m_isGore = value; }
    }

    public void Trigger(string a_event, Model a_model, EffectContext? a_context,
        EffectController.EffectChannel a_channelsTriggered)
    {
        if (m_nonEssentialEffect && DisableNonEssentialEffects)
        {
            return;
        }

        if (m_isGore && DisableGoreEffects)
        {
            return;
        }

        // Both checks run, so if the start and stop events share a name, the effect starts and
        // then immediately stops.
        if (m_startEvent == a_event)
        {
            StartEffect(a_model, a_context);
        }

        if (m_stopEvent == a_event)
        {
            StopEffect(a_model);
        }
    }

    private void StartEffect(Model a_model, EffectContext? a_context)
    {
        EffectInstance effectInstance = a_model.GetEffectInstance(this);

        // Without m_allowMultiple, a start while an instance already exists goes to the
        // reference-count branch instead of spawning.
        if (m_allowMultiple || effectInstance == null)
        {
            if (m_limitPerFrame > 0)
            {
                // The counter resets on the first start of each new frame. With a limit of 2, the
                // first two starts in a frame pass and the third returns at the post-increment
                // check.
                if (Time.frameCount != m_limitFrameCount)
                {
                    m_limitFrameCount = Time.frameCount;
                    m_countTowardsLimit = 0;
                }

                if (m_countTowardsLimit++ >= m_limitPerFrame)
                {
                    return;
                }
            }

            int nodeCount = m_nodes.Length;
            if (effectInstance == null)
            {
                // Fire-and-forget effects keep a null instance, and their controllers are not
                // tracked by the model.
                if (HasStopEvent || m_minimumDuration > 0)
                {
                    // Capacity is one slot per node, with a minimum of one for the model-transform
                    // case.
                    effectInstance = new EffectInstance(this, a_model, nodeCount > 0 ? nodeCount : 1);
                    a_model.Add(effectInstance);

                    if (m_minimumDuration > 0)
                    {
                        EffectManager.Instance.Add(effectInstance);
                    }
                }
            }

            if (nodeCount > 0)
            {
                for (int i = 0; i < nodeCount; ++i)
                {
                    string nodeName = m_nodes[i];
                    // A multi-attach node spawns one controller per transform returned; otherwise
                    // the single named attach node is used.
                    Transform[] multiNodes = a_model.FindMultiAttachNode(nodeName);
                    if (multiNodes != null)
                    {
                        for (int a = 0; a < multiNodes.Length; a++)
                            StartEffect(effectInstance, a_model, multiNodes[a], a_context);
                    }
                    else
                    {
                        Transform node = a_model.FindAttachNode(nodeName);
                        StartEffect(effectInstance, a_model, node, a_context);
                    }
                }
            }
            else
            {
                Transform effectTransform = a_model.transform;
                StartEffect(effectInstance, a_model, effectTransform, a_context);
            }

            // If nothing was actually spawned (no prefab, or the pool returned nothing), the empty
            // instance is taken back off the model and the manager.
            if (effectInstance != null && effectInstance.IsEmpty)
            {
                a_model.Remove(effectInstance);

                if (m_minimumDuration > 0)
                {
                    EffectManager.Instance.Remove(effectInstance);
                }
            }
        }
        else if (m_referenceCount)
        {
            effectInstance.AddReference();
        }
    }

    private void StartEffect(EffectInstance a_effectInstance, Model a_model, Transform a_effectTransform,
        EffectContext? a_context)
    {
        EffectController effectController = m_effectController;
        if (effectController == null)
        {
            return;
        }

        // Attachment None asks the pool for a world pose; every other mode goes through the pool's
        // transform overload with the node.
        Transform attachTransform = m_attachment != Attachment.None ? a_effectTransform : null;
        // RotationOnly pairs the model's position with the node's rotation, and PositionOnly pairs
        // the node's position with the model's rotation.
        Vector3 effectPosition = m_attachment != Attachment.RotationOnly
            ? a_effectTransform.position
            : a_model.transform.position;

        Quaternion effectRotation = m_attachment != Attachment.PositionOnly
            ? a_effectTransform.rotation
            : a_model.transform.rotation;

        // Any position or rotation supplied in the context overrides the pose computed above.
        if (a_context.HasValue)
        {
            if (a_context.Value.Position.HasValue)
            {
                effectPosition = a_context.Value.Position.Value;
            }

            if (a_context.Value.Rotation.HasValue)
            {
                effectRotation = a_context.Value.Rotation.Value;
            }
        }

        EffectController effectInstance =
            attachTransform == null
                ? PoolManager.Instance[effectController].Get(effectPosition, effectRotation) as EffectController
                : PoolManager.Instance[effectController].Get(attachTransform) as EffectController;

        // Overwrite the position and rotation if there was a context passed in
        if (effectInstance != null && attachTransform != null && a_context.HasValue)
        {
            if (a_context.Value.Position.HasValue)
            {
                effectInstance.transform.position = a_context.Value.Position.Value;
            }

            if (a_context.Value.Rotation.HasValue)
            {
                effectInstance.transform.rotation = a_context.Value.Rotation.Value;
            }
        }

        if (effectInstance == null)
        {
            return;
        }

        // The spawned hierarchy takes the layer of the node it was spawned on.
        ObjectUtils.SetLayerRecursively(effectInstance.gameObject, 0, a_effectTransform.gameObject.layer);

        // Init runs after the pose is final, because it records the current transform as the pose
        // that the partial attachment coroutines hold fixed.
        effectInstance.Init(a_effectInstance, m_attachment, a_model, a_context);

        // The model's own callback fires first, then the global one.
        if (a_model.OnEffect != null)
        {
            a_model.OnEffect(a_model, effectInstance);
        }

        if (m_onEffect != null)
        {
            m_onEffect(this, a_model, effectInstance);
        }
    }

    private void StopEffect(Model a_model)
    {
        // A stop with no matching start does nothing, and each stop removes exactly one reference.
        EffectInstance effectInstance = a_model.GetEffectInstance(this);
        if (effectInstance != null)
        {
            effectInstance.RemoveReference();
            // If CanRemove refuses, for example because the minimum duration is not over, the
            // instance stays on the model with its count already lowered.
            if (effectInstance.CanRemove)
            {
                effectInstance.RemoveAll(m_forceDestroyOnRemove);
                a_model.Remove(effectInstance);

                if (m_minimumDuration > 0)
                {
                    EffectManager.Instance.Remove(effectInstance);
                }
            }
        }
    }
    
    /// <summary>
    /// Reports the controller's combined channel flags, returning Unassigned when there is no
    /// controller or no flag is set.
    /// </summary>
    public EffectController.EffectChannel GetChannels()
    {
        var effect = EffectController;
        if(effect != null)
        {
            var channel = effect.GetChannel();
            if(channel != EffectController.EffectChannel.None)
            {
                return channel;
            }
            else
            {
                return EffectController.EffectChannel.Unassigned;
            }
        }

        return EffectController.EffectChannel.Unassigned;
    }
}
