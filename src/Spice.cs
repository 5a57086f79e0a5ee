/*
 * Runs a single card piece that sits in a map slot. Create instantiates a prefab, registers it,
 * restores saved state and starts an asynchronous model load. Update then moves and turns it over
 * time, first rotating, then sliding with a small hop, then reporting arrival to the slot. Apply
 * runs the assigned action task, may topple the model with physics, and raises two applied events
 * in sequence before optionally destroying the piece and invoking the caller's callback. A counter
 * lets several callers hide and show the model independently. Save and Load carry instance id,
 * rotation, rarity override, hide count and blackboard data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Serialization;
using ParadoxNotion.Services;
using Fentera;
using Action = System.Action;
using Fentera.Data;

/// <summary>
/// Spice is the interactive component for all cards in the map.
/// </summary>
public class Spice : MonoBehaviour, ITaskSystem, ICardProcessorOwner, ISerializationCallbackReceiver, ITaskHolder, ITaskHolderProxy, IAsset
{
    public enum ActivationTriggerType
    {
        PreMove = 0,
        PostMove = 1,
    }

    public enum Direction
    {
        Up,
        Left,
        Down,
        Right,
    }

    public delegate void OnSpiceMoveHandler(Spice a_spice, MapLayoutSlot a_target);

    public delegate void RarityDelgate(CardRarity a_rarity);

    private const string kMoveStart = "spice_move_start";
    private const string kMoveComplete = "spice_move_complete";
    private const string kDestroyedEffect = "spice_destroyed";
    private const string kCompleteEffect = "spice_complete";

    /// <summary>
    /// Registry of live instances used for lookup by instance id; entries are added only by Create
    /// and removed in OnDestroy, so an instance made any other way is not found.
    /// </summary>
    private static List<Spice> m_allSpiceInstances = new List<Spice>();

    [SerializeField]
    [HeaderAttribute("Spice Movement")]
    private float    m_jumpHeight = 0.05f;
    [SerializeField]
    private float    m_moveDuration = 0.5f;
    [SerializeField]
    private float    m_faceDuration = 0.5f;
    [SerializeField]
    private AnimationCurve m_movementCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    [SerializeField]
    private AnimationCurve m_jumpCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
    [SerializeField]
    private float    m_toppleForce = 2.0f; 
    [SerializeField]
    private float    m_toppleDuration = 2.0f;

    [SerializeField]
    private string m_id;
    [SerializeField]
    [HideInInspector]
    private string m_assetGuid;

    [SerializeField]
    private ActivationTriggerType m_activationTrigger;
    [SerializeField]
    private ActionTask m_actionTask;
    [SerializeField]
    [HideInInspector]
    private string m_actionTaskString;
    [SerializeField]
    private ActionTask m_secondaryActionTask;
    [SerializeField]
    [HideInInspector]
    private string m_secondaryActionTaskString;
    [SerializeField]
    private Blackboard _blackboard;

    [SerializeField]
    private bool m_repeatable = false;
    [SerializeField]
    private bool m_blocksPlayer = false;
    [SerializeField]
    [AssetBundleLinkAttribute(typeof(SpiceModel), "spicemodels", true)]
    private string m_model;
    [SerializeField]
    private bool m_toppleOnComplete;
    [SerializeField]
    [Tooltip("Don't jump the spice up when the card it is sitting on is 'revealed'")]
    private bool m_dontJumpOnFlip;

    [SerializeField]
    private CardRarity m_defaultRarity = CardRarity.Common;
    [SerializeField]
    private bool m_assetVisible;

    [SerializeField]
    private List<EventListener> m_eventListeners = new List<EventListener>();

    /// <summary>
    /// Unique per placed instance: a new GUID on fresh creation, or the saved id on load (replaced
    /// by a new GUID if the saved one is null or empty).
    /// </summary>
    private string      m_instanceId;
    private float       m_timeStarted;
    /// <summary>
    /// Start times for the turn and slide phases; null means that phase is finished, which Update
    /// uses to pick the next step of a move.
    /// </summary>
    private float?      m_faceTime;
    private Quaternion  m_faceFrom;
    private Quaternion  m_faceTo;
    private Vector3     m_moveFrom;
    private Vector3     m_moveTo;
    private float?      m_moveTime;
    private float       m_currentMoveDuration;
    private float       m_currentFaceDuration;
    private MapLayoutSlot m_moveTarget;

    /// <summary>
    /// Drives Update: Moving runs turn, slide, any queued turn, then arrival; Rotating runs only a
    /// turn and, if a move target is still set, finishes that move too.
    /// </summary>
    private StateType   m_state;
    public enum StateType
    {
        Idle,
        Moving,
        Rotating,
    };
    
    private float       m_toppleTimer;
    private bool        m_complete = false;
    private MapLayoutSlot m_slot;
    private CardRarity     m_rarity;
    private SpiceModel  m_spiceModel = null;
    /// <summary>
    /// Number of outstanding Hide requests; the model is visible only while this is zero, and it is
    /// saved so a loaded piece keeps its hidden state.
    /// </summary>
    private int         m_hideCounter = 0;
    /// <summary>
    /// A turn requested while moving, held until the slide ends so it does not disturb the slide's
    /// interpolation.
    /// </summary>
    private Quaternion  m_pendingDirection;
    private bool        m_hasPendingRotation = false;

    private CardProcessor m_cardProcessor = new CardProcessor();

    public string Id
    {
        get { return m_id; }
        set { m_id = value; }
    }

    public string InstanceId
    {
        get { return m_instanceId; }
    }

    /// <summary>
    /// The activation trigger should things trigger pre or post move.
    /// </summary>
    public ActivationTriggerType ActivationTrigger
    {
        get { return m_activationTrigger; }
    }

    /// <summary>
    /// The action that occurs when this spice is applied.
    /// </summary>
    public ActionTask ActionTask
    {
        get { return m_actionTask; }
        set { m_actionTask = value; }
    }

    /// <summary>
    /// A second action that occurs when the spice is applied.
    /// </summary>
    public ActionTask SecondaryActionTask
    {
        get { return m_secondaryActionTask; }
        set { m_secondaryActionTask = value; }
    }

    /// <summary>
    /// Called when the spice moves.
    /// </summary>
    public OnSpiceMoveHandler OnSpiceMoved { get; set; }

    /// <summary>
    /// Is this spice permanent or can the player walk on it multiple times.
    /// </summary>
    public bool Repeatable
    {
        get { return m_repeatable; }
    }

    /// <summary>
    /// Should the player stop when walking on this spice or trigger straight away.
    /// </summary>
    public bool BlocksPlayer
    {
        get { return m_blocksPlayer; }
    }

    /// <summary>
    /// Flag to mark the spice as having been applied if it isn't repeatable.
    /// </summary>
    public bool Complete
    {
        get { return m_complete; }
        set { m_complete = value; }
    }

    /// <summary>
    /// The slot that this spice is in.
    /// </summary>
    public MapLayoutSlot Slot
    {
        get { return m_slot; }
    }

    /// <summary>
    /// Current rarity of the card.
    /// </summary>
    public CardRarity Rarity
    {
        get { return m_rarity; }
    }

    public bool DontJumpOnFlip
    {
        get { return m_dontJumpOnFlip; }
    }

    public bool HasModel
    {
        get { return m_spiceModel != null && m_spiceModel.gameObject.activeInHierarchy; }
    }

    public MapLayoutSlot MoveTarget
    {
        get { return m_moveTarget; }
    }

    public SpiceLink This
    {
        get { return new SpiceLink(this); }
    }

    /// <summary>
    /// Linear search over the registry; returns null when no live instance has that id.
    /// </summary>
    public static Spice GetSpiceInstanceByInstanceId(string a_spiceInstanceId)
    {
        for ( int i = 0; i < m_allSpiceInstances.Count; i++ )
        {
            Spice spice = m_allSpiceInstances[i];
            if ( spice.InstanceId == a_spiceInstanceId )
            {
                return spice;
            }
        }
        return null;
    }
    
    #region Unity Callbacks
    
    void OnEnable()
    {
        // Sets this component as owner of each task returned by Tasks, so the tasks have it as
        // their owner system.
        this.SendTaskOwnerDefaults();
    }

    void Awake()
    {
        // Runs during Instantiate in Create, before Load, so a saved rarity override applied by
        // Load is not replaced by the default afterwards.
        m_rarity = m_defaultRarity;
    }

    void Start()
    {
        // Sends a stop effect for the undefined rarity and a start effect for the current one;
        // this does nothing while the model has not yet loaded.
        UpdateRarityEffects(CardRarity.Undefined);
    }

    void Update()
    {
        // The card processor advances every frame, whatever the movement state.
        m_cardProcessor.Update();
        if ( m_state == StateType.Moving)
        {
            if ( m_faceTime != null )
            {
                UpdateMoveRotation();
            }
            else if ( m_moveTime != null )
            {
                UpdateMovePosition();
            }
            else if ( m_hasPendingRotation )
            {
                // Only reached once both turn and slide are done; forcing the queued turn switches
                // state to Rotating, and the move target stays set so arrival is reported when
                // that turn ends.
                RotateTo(m_pendingDirection,true);
            }
            else
            {
                OnMoveComplete();
            }
        }
        else if ( m_state == StateType.Rotating )
        {
            if ( m_faceTime != null )
            {
                UpdateMoveRotation();
            }
            else
            {
                m_state = StateType.Idle;
                // A pure RotateTo leaves the move target null and just goes idle; a turn started
                // from a queued request still owes the arrival of its move.
                if ( m_moveTarget != null )
                {
                    OnMoveComplete();
                }
            }
        }
    }

    void OnDestroy()
    {
        m_allSpiceInstances.Remove(this);
    }

    #endregion

    public SpiceData Save()
    {
        Fentera.Data.SpiceData spiceData = new Fentera.Data.SpiceData();
        spiceData.Id = Id;
        spiceData.InstanceId = InstanceId;
        // The rotation is stored as raw quaternion components rather than Euler angles, and Load
        // rebuilds it from the same four values.
        spiceData.LocalRotX = base.transform.localRotation.x;
        spiceData.LocalRotY = base.transform.localRotation.y;
        spiceData.LocalRotZ = base.transform.localRotation.z;
        spiceData.LocalRotW = base.transform.localRotation.w;

        // Only a rarity that differs from the default is written; otherwise the stored override
        // keeps its default value.
        if ( m_rarity != m_defaultRarity )
        {
            spiceData.OverrideRarity = (int)m_rarity;
        }

        spiceData.HideCounter = m_hideCounter;

        if ( _blackboard != null )
        {
            spiceData.BlackboardData = _blackboard.Save();
        }
        else
        {
            spiceData.BlackboardData = null;
        }

        return spiceData;
    }


    private void Load(SpiceData a_spiceData)
    {
        Quaternion localRotation = new Quaternion(a_spiceData.LocalRotX,
                                                a_spiceData.LocalRotY,
                                                a_spiceData.LocalRotZ,
                                                a_spiceData.LocalRotW);
        m_instanceId = a_spiceData.InstanceId;
        // Older or incomplete save data with no instance id still gets a unique one, so registry
        // lookups keep working.
        if ( string.IsNullOrEmpty(m_instanceId) )
        {
            m_instanceId = Guid.NewGuid().ToString();
        }
        // Only values above zero are treated as an override; any other value leaves the rarity
        // from Awake in place. The model is not loaded yet, so the effects from SetRarity are
        // replayed in Spawn.
        if ( a_spiceData.OverrideRarity > 0 )
        {
            SetRarity((CardRarity)a_spiceData.OverrideRarity);
        }
        base.transform.localRotation = localRotation;
        m_hideCounter = a_spiceData.HideCounter;

        if ( _blackboard != null )
        {
            _blackboard.Load(a_spiceData.BlackboardData);
        }
    }

    
    /// <summary>
    /// Loads the model prefab from an asset bundle asynchronously and instantiates it under this
    /// transform. A piece with no model name, or whose load operation is null, keeps no model, and
    /// HasModel stays false so every effect and animation call is skipped.
    /// </summary>
    private IEnumerator Spawn(bool a_triggerSpawnEffects)
    {
        if ( !string.IsNullOrEmpty(m_model) )        
        {
            AssetBundleLoadAssetOperation operation = AssetBundleManager.Instance.LoadAssetAsync<GameObject>(m_model);
            if ( operation != null )
            {        
                yield return StartCoroutine(operation);

                GameObject prefab = operation.GetAsset<GameObject>();
                SpiceModel prefabModel = prefab.GetComponent<SpiceModel>();
                m_spiceModel = ObjectUtils.Instantiate(prefabModel,this.transform,true);

                // Respects Hide calls made, or a hidden state restored, before the model finished
                // loading.
                m_spiceModel.gameObject.SetActive(m_hideCounter == 0);

                // Spawn effects play only for fresh pieces; Create passes false when restoring
                // from save data.
                if ( a_triggerSpawnEffects )
                {
                    m_spiceModel.Spawn();
                }
                // Passing the current rarity as the previous one sends that rarity's stop and then
                // its start effect, so the new model shows the rarity effect even though it had
                // none before.
                UpdateRarityEffects(m_rarity);
            }
        }
    }

    /// <summary>
    /// Places a new piece at the slot's local origin with identity rotation and scale, then either
    /// assigns a fresh id or restores saved data. Load can overwrite the rotation just set. The
    /// model load is started but not awaited, so the returned piece may have no model yet.
    /// </summary>
    public static Spice Create(Spice a_prefab, MapLayoutSlot a_slot, Fentera.Data.SpiceData a_data = null)
    {
        Spice instance = GameObject.Instantiate(a_prefab);
        instance.transform.parent = a_slot.transform;
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localRotation = Quaternion.identity;
        instance.transform.localScale = Vector3.one;

        if ( a_data == null )
        {
            instance.m_instanceId = Guid.NewGuid().ToString();
        }
        else
        {
            instance.Load(a_data);
        }

        instance.StartCoroutine(instance.Spawn(a_data == null));

        // The slot is given the piece before its world position is requested, so the position is
        // computed with this piece already in the slot.
        a_slot.AddSpice(instance);
        instance.transform.position = a_slot.GetSpiceWorldPosition(instance);
        // Must be set before MoveTo or Destroy is called, since both use it without a null check.
        instance.m_slot = a_slot;

        m_allSpiceInstances.Add(instance);
        instance.SubscribeEventListeners();
        return instance;
    }

    /// <summary>
    /// Maps a direction to a yaw about the world up axis: Up is no turn, Right is +90, Down is 180
    /// and Left is -90 degrees.
    /// </summary>
    public static Quaternion GetRotation(Direction a_rotation)
    {
        Quaternion newRotation = Quaternion.identity;
        switch (a_rotation)
        {
            case Direction.Up:      newRotation = Quaternion.identity; break;
            case Direction.Left:    newRotation = Quaternion.Euler(0.0f, -90.0f, 0.0f); break;
            case Direction.Down:    newRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f); break;
            case Direction.Right:   newRotation = Quaternion.Euler(0.0f, 90.0f, 0.0f); break;
        }   
        return newRotation;
    }

    /// <summary>
    /// Buckets the yaw into 90 degree sectors centred on each direction. For example 90 gives
    /// Right, 200 gives Down, 300 gives Left, and both 10 and 350 give Up. Boundaries belong to the
    /// sector that starts there, so exactly 45 is Right and exactly 315 is Up.
    /// </summary>
    public static Spice.Direction GetDirection(Quaternion a_rotation)
    {
        Vector3 eulerAngles = a_rotation.eulerAngles;
        float yAngle = eulerAngles.y;

        if ( yAngle < 0.0f )
        {
            yAngle = 360.0f - Mathf.Abs(yAngle);
        }

        if ( yAngle >= 45.0f && yAngle < 135.0f )
        {
            return Direction.Right;
        }
        else if ( yAngle >= 135.0f && yAngle < 225.0f )
        {
            return Direction.Down;
        }
        else if ( yAngle >= 225.0f && yAngle < 315.0f )
        {
            return Direction.Left;
        }
        return Direction.Up;
    }


    /// <summary>
    /// Starts a move to another slot: the slot bookkeeping changes at once and the visual turn and
    /// slide then run over later frames in Update. Without a model, both durations are zero and the
    /// move finishes in the first Update.
    /// </summary>
    public void MoveTo(MapLayoutSlot a_target,Quaternion a_faceDirection)
    {
        bool hasModel = HasModel;

        m_moveTarget = a_target;
        // Called on the old slot before m_slot is reassigned, so the transfer starts from where
        // the piece currently is.
        m_slot.MoveSpice(this,a_target);
        m_slot = a_target;

        if ( this.transform.localRotation != a_faceDirection )
        {
            m_faceTime = Game.RealTime;
            m_faceFrom = this.transform.localRotation;
            m_faceTo = a_faceDirection;
            m_currentFaceDuration = hasModel ? m_faceDuration :  0.0f;
            // Handles quaternions that differ under the != check but are equal under ==, which
            // compares with a tolerance; the turn then completes at once instead of animating a
            // negligible change.
            if ( m_faceFrom == m_faceTo )
            {
                m_currentFaceDuration = 0.0f;
            }
        }
        else
        {
            m_currentFaceDuration = 0.0f;
        }

        // This start time is replaced when the turn finishes, so the slide timing begins after the
        // turn.
        m_moveTime = Game.RealTime;
        m_moveFrom = this.transform.position;
        m_moveTo = m_slot.GetSpiceWorldPosition(this);
        float distance = Vector3.Distance(m_moveTo,m_moveFrom);
        // Moves shorter than 0.01 units snap instead of animating; for example a 0.005 unit shift
        // finishes in one frame.
        m_currentMoveDuration = (hasModel && distance > 0.01f) ? m_moveDuration : 0.0f;

        m_state = StateType.Moving;
        if ( hasModel )
        {
            m_spiceModel.TriggerEffect(kMoveStart);
        }
    }


    /// <summary>
    /// While a move is in progress, an unforced call only queues the direction, and Update applies
    /// it after the slide. Otherwise it starts a turn at once and puts the piece in the Rotating
    /// state.
    /// </summary>
    public void RotateTo(Quaternion a_faceDirection, bool a_force = false)
    {
        if ( m_state == StateType.Moving && a_force == false )
        {
            m_pendingDirection = a_faceDirection;
            m_hasPendingRotation = true;
        }
        else
        {
            bool hasModel = HasModel;

            if ( this.transform.localRotation != a_faceDirection )
            {
                m_faceTime = Game.RealTime;
                m_faceFrom = this.transform.localRotation;
                m_faceTo = a_faceDirection;
                m_currentFaceDuration = hasModel ? m_faceDuration :  0.0f;
                if ( m_faceFrom == m_faceTo )
                {
                    m_currentFaceDuration = 0.0f;
                }
            }
            else
            {
                m_currentFaceDuration = 0.0f;
            }
            m_hasPendingRotation = false;
            m_state = StateType.Rotating;
        }
    }

    /// <summary>
    /// Advances the slide by elapsed fraction of its duration. With the defaults, 0.25 seconds into
    /// a 0.5 second move gives 0.5, so the piece is at the eased midpoint and at the top of the
    /// hop, 0.05 units up. A zero duration skips straight to the snap.
    /// </summary>
    void UpdateMovePosition()
    {
        float moveUpdate = 1.0f;
        if ( m_currentMoveDuration > 0.0f )
        {
            moveUpdate = (Game.RealTime - m_moveTime.Value) / m_currentMoveDuration;
            this.transform.position = Vector3.Lerp(m_moveFrom,m_moveTo,m_movementCurve.Evaluate(moveUpdate));
            this.transform.position += Vector3.up * (m_jumpHeight * m_jumpCurve.Evaluate(moveUpdate));
        }

        // The final snap removes any hop offset and overshoot, and clearing the timer lets Update
        // move on to the next phase.
        if ( moveUpdate >= 1.0f )
        {
            this.transform.position = m_moveTo;
            m_moveTime = null;
        }
    }

    void UpdateMoveRotation()
    {
        // A zero duration yields 1, so the turn completes in a single frame; the slerp clamps
        // larger fractions to the target.
        float faceUpdate = m_currentFaceDuration != 0.0f ? (Game.RealTime - m_faceTime.Value) / m_currentFaceDuration : 1.0f;
        
        this.transform.localRotation = Quaternion.Slerp(m_faceFrom,m_faceTo,faceUpdate);

        if ( faceUpdate >= 1.0f )
        {
            m_faceTime = null;
            // Restarts the slide clock so that time spent turning does not count toward the slide;
            // otherwise a long turn would make the slide jump partway on its first frame.
            m_moveTime = Game.RealTime; 
        }
    }

    /// <summary>
    /// The slot hears of the arrival before the OnSpiceMoved subscribers, and the target is cleared
    /// last so both get the same slot.
    /// </summary>
    void OnMoveComplete()
    {
        m_state = StateType.Idle;
        if ( HasModel )
        {
            m_spiceModel.TriggerEffect(kMoveComplete);
        }
        if ( m_moveTarget != null )
        {
            m_moveTarget.OnSpiceArrived(this);
        }
        if ( OnSpiceMoved != null )
        {
            OnSpiceMoved(this,m_moveTarget);
        }
        m_moveTarget = null;
    }


    /// <summary>
    /// Apply this instance.
    /// </summary>
    /// <param name="a_callback">Called once the spice has been applied.</param>
    public void Apply(System.Action a_callback)
    {
        // The debug cheat marks the piece complete even when it is repeatable, so it is then
        // destroyed at the end of the apply chain.
        if(DebugMenu_Cheats.SkipSpices)
        {
            Complete = true;
            OnApplyComplete(true, a_callback);
            return;
        }

        // Completion is set before the task runs, so the task and later steps already see the
        // piece as used.
        if ( !Repeatable )
        {
            Complete = true;
        }

        // Start point for elapsedTime, which tasks read as the time since the current apply began.
        m_timeStarted = Time.time;

        if ( m_actionTask != null )
        {
            m_actionTask.ExecuteAction(agent,blackboard,nestedBlackboards,
                (success) =>
                {
                    OnApplyComplete(success, a_callback);
                });
        }
        else
        {
            OnApplyComplete(true,a_callback);
        }
    }

    /// <summary>
    /// The task's success flag does not change the path; only completion and the topple setting
    /// decide whether the topple step runs first.
    /// </summary>
    void OnApplyComplete(bool a_success,Action a_callback)
    {
        if ( Complete && m_toppleOnComplete )
        {
            // The player's counter is the source the piece falls away from.
            Topple(Map.Instance.PlayerCounter.transform,a_callback);
        }
        else
        {
            EndApply(a_callback);
        }
    }

    /// <summary>
    /// Lets physics knock the model over with a horizontal impulse pointing away from the given
    /// transform, then waits the topple duration before ending the apply. For example, with the
    /// model at (1,0,0) and the source at (0,0,0), the direction is (1,0,0) and the impulse is 2 at
    /// the default force. Without a model the apply ends at once.
    /// </summary>
    public void Topple(Transform a_from, Action a_callback)
    {
        if ( HasModel )
        {
            Rigidbody m_rigidbody = m_spiceModel.Model.GetComponent<Rigidbody>();
            m_rigidbody.isKinematic = false;
            Vector3 forceAt = m_rigidbody.transform.position;
            // A node named force, if present, moves the point of impact so the model tips rather
            // than slides.
            Transform nextAttach = m_spiceModel.Model.FindAttachNode("force");
            if ( nextAttach != null )
            {
                forceAt = nextAttach.position;
            }
            Vector3 fromVector = (m_rigidbody.transform.position - a_from.position);
            fromVector.y = 0.0f;
            fromVector.Normalize();
            m_rigidbody.AddForceAtPosition(fromVector * m_toppleForce, forceAt, ForceMode.Impulse);
            StartCoroutine(WaitForTopple(a_callback));
        }
        else
        {
            EndApply(a_callback);
        }
    }


    private IEnumerator WaitForTopple(Action a_callback)
    {
        yield return new WaitForSeconds(m_toppleDuration);
        EndApply(a_callback);
    }


    /// <summary>
    /// Ends an apply in a fixed chain: the card-level applied event, then the simple applied event,
    /// then cleanup. Each step runs only from the previous event's completion callback.
    /// </summary>
    void EndApply(Action a_callback)
    {
        EventManager.Trigger<CardEventOnSpiceApplied>(Agent.Make(this), 
        (a) =>            
        {           
            EndApply_SimpleEvent(a_callback);
        });
    }
    void EndApply_SimpleEvent(Action a_callback)
    {
        EventManager.Trigger<SimpleEventOnSpiceApplied>(Agent.Make(this), 
        (a) =>            
        {
            EndApply_Complete(a_callback);
        });
    }
    void EndApply_Complete(Action a_callback)
    {
        if ( Complete )
        {
            // A completed piece removes itself with the completion effect before the caller's
            // callback runs.
            Destroy(kCompleteEffect); 
        }

        // This is needed to ensure the Card Processing code has completed before we move on to the next thing
        // to be processed.
        if ( a_callback != null )
        {
            a_callback();
        }
    }
    /// <summary>
    /// Listeners are unsubscribed and the slot is cleared before the object goes, so neither keeps
    /// a reference to a destroyed piece. A null or empty effect name skips the effect.
    /// </summary>
    public void Destroy(string a_effect = kDestroyedEffect)
    {
        UnsubscribeEventListeners();

        m_slot.RemoveSpice(this);
        if ( HasModel && !string.IsNullOrEmpty(a_effect) )
        {
            m_spiceModel.TriggerEffect(a_effect);
        }
        GameObject.Destroy(gameObject);
    }
    #region ITaskSystem implementation
    
    /// <summary>
    /// Uses an existing Blackboard on this object, or adds one if none is present.
    /// </summary>
    public void InitBB()
    {
        blackboard = gameObject.GetComponent<Blackboard>();
        if ( blackboard == null )
        {
            blackboard = gameObject.AddComponent<Blackboard>();
        }
    }
    


    public Agent agent { get {  return Agent.Make(this); } }
    /// <summary>
    /// The setter casts to the concrete Blackboard type, so it expects that type or null.
    /// </summary>
    public IBlackboard blackboard { get { return _blackboard; } set { if (!ReferenceEquals(_blackboard, value)) { _blackboard = (Blackboard)value; } } }
    public List<IBlackboard> nestedBlackboards { get { return null; } }
    public float elapsedTime { get { return Time.time - m_timeStarted; } }
    public UnityEngine.Object baseObject { get { return this; } }
    public void SendTaskOwnerDefaults() { foreach (Task task in Tasks) task.SetOwnerSystem(this); }
    
    public void SendEvent(EventData eventData) {
        // The message goes to every component on the agent's object, and objects with no receiver
        // do not raise an error.
        if (eventData != null && !agent.IsNull)
            agent.gameObject.SendMessage("OnCustomEvent", eventData, SendMessageOptions.DontRequireReceiver);
    }
    
    #endregion
    
    #region ICardProcessorOwner Impementation
    
    public CardProcessor CardProcessor
    {
         get { return m_cardProcessor; }
    }

    #endregion

    #region ITaskHolder and ITaskHolderProxy implementation

    public void SetRarity(CardRarity a_rarity)
    {
        // Setting the same rarity again does nothing, so no effects are repeated.
        if ( m_rarity != a_rarity )
        {
            CardRarity lastRarity = m_rarity;
            m_rarity = a_rarity;
            UpdateRarityEffects(lastRarity);
        }
    }

    void UpdateRarityEffects(CardRarity a_lastRarity)
    {
        if ( HasModel )
        {
            // Effect names come from the lowercased rarity names; for example going from Rare to
            // Common sends rare_stop then common_start.
            m_spiceModel.TriggerEffect(a_lastRarity.ToString().ToLower() + "_stop");
            m_spiceModel.TriggerEffect(m_rarity.ToString().ToLower() + "_start");
        }
    }

    /// <summary>
    /// Start listening for events etc.
    /// </summary>
    public void SubscribeEventListeners()
    {
        foreach ( EventListener listener in m_eventListeners )
        {
            // Each listener is initialised right before it is subscribed; Create calls this once
            // per instance.
            listener.Init();
            EventManager.Instance.Subscribe(listener);
        }
    }

    /// <summary>
    /// Stop listening for events.
    /// </summary>
    public void UnsubscribeEventListeners()
    {
        foreach ( EventListener listener in m_eventListeners )
        {
            EventManager.Unsubscribe(listener);
        }
    }

    /// <summary>
    /// Yields the primary task, then the secondary task, then every task of each non-null listener,
    /// in that order; SendTaskOwnerDefaults uses this list.
    /// </summary>
    public IEnumerable<Task> Tasks
    {
        get
        {
            if ( m_actionTask != null )
            {
                yield return m_actionTask;
            }
            if ( m_secondaryActionTask != null )
            {
                yield return m_secondaryActionTask;
            }
            foreach ( EventListener listener in m_eventListeners )
            {
                if ( listener != null )
                {
                    foreach ( Task task in listener.Tasks )
                    {
                        yield return task;
                    }
                }
            }
        }
    }

    public IEnumerable<ITaskHolder> GetTaskHolders()
    {
        for ( int i = 0; i < m_eventListeners.Count; i++ )
        {
            EventListener listener = m_eventListeners[i];
            if ( listener != null )
            {
                yield return listener;
            }
        }
    }

    public IEnumerable<ITaskHolderProxy> GetTaskHolderProxies()
    {
        // Always an empty sequence.
        yield break;
    }

    #endregion

    /// <summary>
    /// Show this spice. If it was already hidden with multiple thinges calling Show or Hide we need to ensure it hides
    /// until all requests have requested it show.
    /// 
    /// Counter increase and decrease so that everything gets a chance to Show or Hide and have things behave.
    /// </summary>
    public void Show()
    {
        // Calls beyond the matching Hide count are ignored, so the counter never goes below zero.
        // For example two Hides followed by one Show keep the piece hidden; the second Show
        // reactivates it and replays its spawn effect.
        if ( m_hideCounter > 0 )
        {
            m_hideCounter--;
            if ( m_hideCounter == 0 )
            {
                if ( m_spiceModel != null )
                {
                    m_spiceModel.gameObject.SetActive(true);
                    m_spiceModel.Spawn();
                }
            }
        }
    }

    /// <summary>
    /// Hide this spice. If it was already hidden with multiple thinges calling Show or Hide we need to ensure it hides
    /// until all requests have requested it show.
    /// 
    /// Counter increase and decrease so that everything gets a chance to Show or Hide and have things behave.
    /// </summary>
    public void Hide()
    {   
        // Only the first outstanding Hide plays the hide effect and deactivates the model; later
        // ones just add to the count.
        if ( m_hideCounter == 0 )
        {
            if ( m_spiceModel != null )
            {
                // The effect is played only when the model was actually visible, so a model
                // already inactive gets no effect.
                if ( m_spiceModel.isActiveAndEnabled )
                {
                    DoHideSpice();
                }
                m_spiceModel.gameObject.SetActive(false);
            }
        }
        m_hideCounter++;
    }


    public void ExecuteSecondaryAction(Action a_callback)
    {
        // The callback runs whether the task succeeds or fails, and runs at once when there is no
        // secondary task.
        if ( m_secondaryActionTask != null )
        {
            m_secondaryActionTask.ExecuteAction(agent,blackboard,nestedBlackboards,
                (success) =>
                {
                    OnSecondaryActionComplete(a_callback);
                });
        }
        else
        {
            OnSecondaryActionComplete(a_callback);
        }
    }

    void OnSecondaryActionComplete(Action a_callback)
    {
        if ( a_callback != null )
        {
            a_callback();
        }
    }

    public void PlayRevealAnimation(CardManager.CardFlipData a_revealData)
    {
        Vector3 originalPosition = transform.localPosition;

        // LiftHeight is subtracted from the current local position, so its sign decides the
        // direction of the lift.
        Vector3 liftPosition = transform.localPosition - a_revealData.LiftHeight;

        Go.to(transform, a_revealData.UpTime, new GoTweenConfig()
            .localPosition(liftPosition, false)
            .setEaseType(a_revealData.UpEase));
        // Both tweens start together; the delay holds the return until the lift has had time to
        // play, ending at the position captured before the lift.
        Go.to(transform, a_revealData.DownTime, new GoTweenConfig()
            .localPosition(originalPosition, false)
            .setEaseType(a_revealData.DownEase)
            .setDelay(a_revealData.DownDelay));
    }

    void DoHideSpice()
    {
        if ( HasModel )
        {
    	    m_spiceModel.TriggerEffect(kDestroyedEffect);
        }
    }
    void DoShowSpice()
    {
        if ( HasModel )
        {
            m_spiceModel.TriggerEffect("spawn");
        }
    }

    #region ISerializationCallbackReceiver implementation

    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
        // With runtime optimisations on, objects with a positive instance id skip the rebuild and
        // keep their current task references.
        if (JSONSerializer.RuntimeOptimisations && GetInstanceID() > 0)
            return;

        // Tasks are rebuilt from their JSON strings; an empty string leaves the existing field
        // unchanged.
        if ( !string.IsNullOrEmpty(m_actionTaskString) )
        {
            m_actionTask = JSONSerializer.Deserialize<ActionTask>(m_actionTaskString);
        }
        if ( !string.IsNullOrEmpty(m_secondaryActionTaskString) )
        {
            m_secondaryActionTask = JSONSerializer.Deserialize<ActionTask>(m_secondaryActionTaskString);
        }
    }
    
    #endregion

    #region IAsset Implementation
    
    /// <summary>
    /// The unique id of this asset.
    /// </summary>
    public string     AssetId
    {
        // Returns the same value as Id.
        get { return m_id; }
    }

    /// <summary>
    /// The guid of this asset.
    /// </summary>
    public string     AssetGuid
    {
        get { return m_assetGuid; }
    }
    
    #endregion
}
