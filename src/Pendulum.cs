/*
 * Drives a swinging pendulum prop. Init builds one zone group per data entry, and ShowArm slides
 * the zones in and fades the arm up. Swing starts the motion, and Update calls UpdatePosition each
 * frame to rotate the pivot and raycast a fan of rays across the beam. The best zone the rays hit
 * is highlighted, and Evaluate reads it back. Stop freezes the pose, ShowResult and HideResult
 * flip a result object, and Reset makes Update ease the pivot back to its start angle before
 * destroying the zone groups. Difficulty and replay offsets are applied through SetDifficulty
 * against totals held on the shared dungeon object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NodeCanvas.Framework;
using UnityEngine;
using Fentera;
using Action = System.Action;

#region Exposed classes and enums

/// <summary>
/// A pendulum that swings from side to side. Difficulties/speeds can be set up in data.
/// </summary>
public class Pendulum : AnimatedProp
{
    //----------------------------------------------------
    // Data Class
    //----------------------------------------------------

    [Serializable]
    public class Data
    {
        /// <summary>
        /// Init creates one zone group per entry, in order. Entry i is paired with m_pieces[i], so
        /// there must be at least as many pieces as entries.
        /// </summary>
        [IncludeParseVariables]
        public List<PendulumZoneGroup.Data> ZoneGroupData = new List<PendulumZoneGroup.Data>();

        /// <summary>
        /// Read once in Init as the base speed. It is multiplied by the difficulty time multiplier
        /// to give the duration of one side-to-side pass.
        /// </summary>
        [IncludeParseVariables]
        public BBFloatRange Speed = new BBFloatRange( 1, 1 );

        /// <summary>
        /// Base difficulty. GetDifficulty shifts it by the dungeon's difficulty offset before
        /// picking a link.
        /// </summary>
        public BBParameter<PendulumDifficulty> Difficulty = new BBParameter<PendulumDifficulty>( PendulumDifficulty.Easy );
    }

    //----------------------------------------------------
    // Exposed Enums
    //----------------------------------------------------

    /// <summary>
    /// Names of the different arcs available on a pendulum. Tied directly to the number of sections a pendulum has.
    /// </summary>
    public enum ArcSize
    {
        /// <summary>
        /// Values run 0 to 5 in ascending order of the number in each name.
        /// </summary>
        _2   = 0,
        _3   = 1,
        _4   = 2,
        _5   = 3,
        _8   = 4,
        _15  = 5,
    }

    //----------------------------------------------------
    // Exposed Delegates
    //----------------------------------------------------

    public delegate void Delegate();

    //----------------------------------------------------
    // Exposed Properties
    //----------------------------------------------------

    [SerializeField]
    private float m_beamWidth = 0.3f;

    /// <summary>
    /// Used in place of m_beamWidth for the raycast spread whenever WiderBeam is nonzero.
    /// </summary>
    [SerializeField]
    private float m_widerBeamWidth = 0.6f;

    /// <summary>
    /// Static, so one value is shared by every pendulum. Any nonzero value selects the wide ray
    /// spread and the wide beam X scale, and is read anew on every frame and on every Init.
    /// </summary>
    public static int WiderBeam
    {
        get { return m_widerBeam; }
        set { m_widerBeam = value; }
    }

    public UISelectableGroup SelectableGroup
    {
        get { return m_selectableGroup; }
    }

    /// <summary>
    /// Invoked at the end of ShowArm, after the zones and the arm are fully visible.
    /// </summary>
    public Delegate OnReady { get; set; }


    //----------------------------------------------------
    // Variables
    //----------------------------------------------------

    [NonSerialized]
    public bool CanPromptReplay = true;

    [NonSerialized]
    public List<NodeCanvas.Framework.Agent> ReplayTrackers = new List<NodeCanvas.Framework.Agent>();

    private const float ARC_RANGE = 70f;

    private static int m_widerBeam;

    private List<PendulumZoneGroup> m_zoneGroups = new List<PendulumZoneGroup>();
    private PendulumDifficulty m_difficulty;
    private float m_speed;

    /// <summary>
    /// Arcs lit alongside the main highlighted arc. They are unlit and cleared whenever the main
    /// arc changes or Reset runs.
    /// </summary>
    private List<PendulumArc> m_adjacentHighlights = new List<PendulumArc>( );
    private PendulumArc m_highlightZone;
    /// <summary>
    /// The chance type whose highlight effect is currently running. SetHighLightChanceType compares
    /// against it so the same effect is not restarted.
    /// </summary>
    private ChanceType m_highlightChanceType;

    /// <summary>
    /// Starts at 1, so the first SetDifficulty scales any existing zone durations by the new
    /// multiplier itself.
    /// </summary>
    private float m_globalTimeMultiplier = 1;
    private bool  m_isSwinging;
    /// <summary>
    /// Set by Reset and cleared by Init, Swing and Stop. While set and not swinging, Update eases
    /// the pivot back and counts m_resetTimer from 0 to 1.
    /// </summary>
    private bool  m_doReset;
    private float m_resetTimer;
    /// <summary>
    /// Reference time for the swing phase. Swing backdates it so the motion resumes where Stop left
    /// it.
    /// </summary>
    private float m_animStartTime;

    /// <summary>
    /// Seconds for one pass from one edge to the other. A full back-and-forth cycle takes twice
    /// this.
    /// </summary>
    private float m_pivotTime = 1;

    /// <summary>
    /// Optional replay whose difficulty and time offsets are applied through the Replay setter.
    /// </summary>
    private PendulumReplay? m_replay;

    private Color   m_armMeshStartColor;
    private float   m_armSpotLightStartIntensity;
    private float   m_armPointLightStartIntensity;
    private float   m_armMeshStartEmission;
    private Color   m_armMeshInvisibleColor;
    private Vector3 m_zoneHolderStartPos;
    /// <summary>
    /// The same as the start position, but pushed 0.014 along local Z. SetZoneVisibility
    /// interpolates between the two.
    /// </summary>
    private Vector3 m_zoneHolderHidePos;
    private Color   m_armMeshGlowColor;
    /// <summary>
    /// Unfolded phase in the range 0 to 2 saved by Stop. 0 to 1 is the outward pass and 1 to 2 the
    /// return, so Swing can resume in the same direction.
    /// </summary>
    private float   m_animStopPercent;

    private Action<string> m_triggerEffect;
    private Transform      m_resultTransform;
    /// <summary>
    /// Latch for edge sounds: true after the left edge fired, false after the right. Each edge
    /// sound plays at most once between visits to the other edge.
    /// </summary>
    private bool           m_effectBeamLeft;
    /// <summary>
    /// Time of the last swinging frame. Stop uses it so the frozen pose matches what was last
    /// drawn.
    /// </summary>
    private float          m_lastUpdateTime;

    public bool IsSwinging
    {
        get { return m_isSwinging; }
    }

    public PendulumReplay? Replay
    {
        get
        {
            return m_replay;
        }
        set
        {
            // Reset
            if ( m_replay != null )
            {
                // The base multiplier is restored before the new replay's offsets are
                // applied. Each call recomputes the multiplier from the dungeon totals plus only
                // the offsets it is given.
                SetDifficulty( 0, 0 );
            }

            m_replay = value;

            if ( m_replay != null )
            {
                SetDifficulty( m_replay.Value.DifficultyOffset, m_replay.Value.TimeOffset );
            }
        }
    }

    //----------------------------------------------------
    // Serialize Fields
    // Prefabs, Pieces and Results that need to be set up
    //----------------------------------------------------

    [Serializable]
    public class PendulumPieces
    {
        /// <summary>
        /// Arc pieces for one zone group. Entry i of m_pieces goes to the zone group built from
        /// ZoneGroupData[i].
        /// </summary>
        public PendulumArc m_arc2;
        public PendulumArc m_arc3;
        public PendulumArc m_arc4;
        public PendulumArc m_arc5;
        public PendulumArc m_arc8;
        public PendulumArc m_arc15;
        public Transform m_endPiece;
    }

    [Serializable]
    public class PendulumArm
    {
        public MeshRenderer Mesh;
        public Light SpotLight;
        public Light PointLight;

        public Color Failure;
        public Color HugeFailure;
        public Color Success;
        public Color HugeSuccess;

        public Transform BeamTransform;
        /// <summary>
        /// Beam length (local Z scale) per zone group index. UpdatePosition uses the entry matching
        /// the group holding the highlighted arc, so it needs an entry per zone group.
        /// </summary>
        public float[]   BeamScales;
        /// <summary>
        /// Beam X scale in normal mode. WideBeamScale is used instead when WiderBeam is nonzero.
        /// </summary>
        public float     BeamScale;
        public float     WideBeamScale;
    }

    [Serializable]
    public class PendulumResults
    {
        public GameObject m_failure;
        public GameObject m_hugeFailure;
        public GameObject m_success;
        public GameObject m_hugeSuccess;
        /// <summary>
        /// Amount added to the arm's starting emission gain at full glow in SetArmGlow.
        /// </summary>
        public float m_emissionExtra = 0.2f;
    }

    [SerializeField]
    private PendulumZoneGroup      m_zoneGroupPrefab;

    [SerializeField]
    private Transform              m_zoneHolder;

    [SerializeField]
    private UISelectableGroup      m_selectableGroup;

    [SerializeField]
    private Transform              m_pivot;

    [SerializeField]
    private Transform              m_rayPivot;

    /// <summary>
    /// Indexed by zone group position in Init.
    /// </summary>
    [SerializeField]
    private PendulumPieces[]       m_pieces;

    [SerializeField]
    private PendulumResults        m_results;

    [SerializeField]
    private PendulumArm            m_pendulumArm;

    // Difficulty 


    [SerializeField]
    private PendulumSwingDifficultyLink m_veryEasyDifficultyLink;

    /// <summary>
    /// One link per difficulty level. GetDifficulty picks one after applying the offset, and its
    /// resolved Time sets the swing speed.
    /// </summary>
    [SerializeField]
    private PendulumSwingDifficultyLink m_easyDifficultyLink;

    [SerializeField]
    private PendulumSwingDifficultyLink m_mediumDifficultyLink;

    [SerializeField]
    private PendulumSwingDifficultyLink m_hardDifficultyLink;

    [SerializeField]
    private PendulumSwingDifficultyLink m_veryHardDifficultyLink;

    [SerializeField]
    private PendulumSwingDifficultyLink m_superHardDifficultyLink;

    //----------------------------------------------------
    // Serialize Fields
    // Raycast
    //----------------------------------------------------

    [SerializeField]
    private float m_raycastSpacing;

    /// <summary>
    /// Ray origin in m_rayPivot's local space. Rays are spread across X around it, m_raycastSpacing
    /// apart at most.
    /// </summary>
    [SerializeField]
    private Vector3 m_rayOriginOffset;

    //----------------------------------------------------
    // Difficulty Enum - Matches with BBParam
    //----------------------------------------------------

    public enum PendulumDifficulty
    {
        /// <summary>
        /// VeryEasy is declared last with value 5, but GetDifficulty ranks it one below Easy.
        /// </summary>
        Easy        = 0,
        Medium      = 1,
        Hard        = 2,
        VeryHard    = 3,
        SuperHard   = 4,
        VeryEasy    = 5,
    }

    /// <summary>
    /// Maps 0..1 to 0..1 with slow ends and a fast middle. x is doubled, so 0.25 becomes 0.5 and
    /// yields 0.125. 0.75 becomes 1.5, then 0.5 after the decrement, and yields 0.875. 1 yields
    /// exactly 1.
    /// </summary>
    public static float QuadraticEaseInOut( float x )
    {
        x /= .5f;

        // We are in the first half of the movement
        if ( x < 1 )
        {
            return 0.5f * x * x;
        }
        else
        {
            --x;
            return -0.5f * ( x * ( x - 2 ) - 1 );
        }
    }

    //----------------------------------------------------
    // Standard Functions
    //
    // Awake - Set up variables for color swaps and values
    // Update - Update the position when swinging
    //
    //----------------------------------------------------

    protected override void Awake()
    {
        // The base class runs first; Model and m_effectSet, used later here, come from it.
        base.Awake();

        // Store Colors and Live Values
        m_armMeshStartColor = m_pendulumArm.Mesh.material.GetColor( "_TintColor" );
        m_armMeshStartEmission = m_pendulumArm.Mesh.material.GetFloat( "_EmissionGain" );
        m_armSpotLightStartIntensity = m_pendulumArm.SpotLight.intensity;
        m_armPointLightStartIntensity = m_pendulumArm.PointLight.intensity;

        // The authored zone holder position is the visible one. The hidden position is derived
        // from it.
        m_zoneHolderStartPos = m_zoneHolder.localPosition;
        m_zoneHolderHidePos = m_zoneHolderStartPos;

        // Hidden zones sit 0.014 further along local Z than their visible placement.
        m_zoneHolderHidePos.z += 0.014f;

        // All four result objects start inactive. ShowResult activates exactly one.
        HideResults();

        // Generates them off
        m_armMeshInvisibleColor = m_armMeshStartColor;
        // Same tint with zero alpha, so fading to it keeps the hue.
        m_armMeshInvisibleColor.a = 0;

        // The prop starts with the arm transparent, its lights at zero intensity and the zones
        // hidden, until Init and ShowArm reveal them.
        SetArmVisibility( 0, false );
        SetZoneVisibility( 0 );
    }

    protected void Update()
    {
        if ( m_isSwinging )
        {
            // Stored for Stop, which must freeze on the same time this frame used.
            m_lastUpdateTime = Time.time;

            UpdatePosition( m_lastUpdateTime );
        }
        else if ( m_doReset )
        {
            // At 0.33 per second the return to the start angle takes about three seconds.
            m_resetTimer += Time.deltaTime * 0.33f;

            // The current angle is reread every frame, so each step moves part of the remaining
            // way to -34 degrees rather than following one fixed curve.
            float closestToZero = MathUtils.WrapDegrees( m_pivot.localEulerAngles.z );

            m_pivot.localRotation = Quaternion.Euler( 0f, 0f, Mathf.SmoothStep( closestToZero, -34f, m_resetTimer ) );

            if ( m_resetTimer >= 1f )
            {
                m_doReset = false;
                m_resetTimer = 0;

                // The zone groups are destroyed only once the pivot is back at its start angle.
                CleanUp();
            }
        }
    }

    //----------------------------------------------------
    // Update Frame Functions
    //----------------------------------------------------

    /// <summary>
    /// Update the position of the pendulum based on the time since beginning and 
    /// sets the pivot physically before rotating the zone groups
    /// </summary>
    private void UpdatePosition(float a_time)
    {
        // Elapsed time modulo one full cycle, divided by one pass, gives 0 to 2. With m_pivotTime
        // 2, 5 s elapsed gives 0.5 and 7 s gives 1.5, which the fold below turns back into 0.5 on
        // the return pass.
        float percent = ( ( a_time - m_animStartTime ) % ( m_pivotTime * 2 ) ) / m_pivotTime;

        if ( percent > 1f )
        {
            percent = 2f - percent;
        }

        // The folded value is a 0-1-0 triangle wave. Easing it slows the arm near both edges.
        float penValue = QuadraticEaseInOut( percent );

        // beam left edge sound
        if ( penValue <= EdgeDetectionTolerance )
        {
            // Near the left edge the left sound fires only if the right edge was the last one
            // reached.
            if ( !m_effectBeamLeft )
            {
                m_effectBeamLeft =  true;
                TriggerTaskEffect( "pendulum_beam_left_edge" );
            }
        }
        else if ( penValue >= ( 1f - EdgeDetectionTolerance ) )
        {
            if ( m_effectBeamLeft )
            {
                m_effectBeamLeft =  false;
                TriggerTaskEffect( "pendulum_beam_right_edge" );
            }
        }

        // Rotate pivot
        m_pivot.localRotation = Quaternion.Euler( 0f, 0f, -34f + ( 34f + 34f ) * penValue );

        // The pivot maps eased 0..1 to -34..+34 degrees. The ray fan width follows the shared
        // WiderBeam switch.
        float beamWidth = m_beamWidth;
        if ( m_widerBeam != 0 )
        {
            beamWidth = m_widerBeamWidth;
        }

        // For example, a width of 0.3 and a spacing of 0.07 give 4 intervals, so 5 rays at offsets
        // -0.15, -0.075, 0, 0.075 and 0.15.
        int intervals = Mathf.FloorToInt( ( beamWidth ) / m_raycastSpacing );

        PendulumArc highlightArc = null;
        PendulumZoneGroup highlightGroup = null;

        int zoneGroupArrayPos = -1;

        List<PendulumArc> newAdjacentHighlights = new List<PendulumArc>( );

        for ( int rayCount = 0; rayCount <= intervals; rayCount++)
        {
            // Rays are spaced evenly from one edge of the beam to the other, both ends included.
            float xOffset = Mathf.Lerp( -beamWidth * 0.5f, beamWidth * 0.5f, (float)rayCount / intervals);

            Vector3 rayStart = m_rayPivot.TransformPoint( m_rayOriginOffset + ( Vector3.right * xOffset ) );
            // Rays start at points on the rotating ray pivot and travel along its local back axis,
            // so they sweep with the arm.
            Vector3 rayDirection = m_rayPivot.TransformDirection( Vector3.back );

            var ray = new Ray( rayStart, rayDirection );

            RaycastHit hit;
            
            // Groups are tested in list order for each ray. The first group with any hit takes
            // that ray, and later groups are not tested for it.
            for (int i = 0; i < m_zoneGroups.Count; i++)
            {
                var tempArc = (PendulumArc) null;
                var currGroup = m_zoneGroups[i];

                for (int j = 0; j < currGroup.Zones.Count; j++)
                {
                    var currArc = currGroup.Zones[j];

                    // Don't try and raycast if this zone is disabled
                    if (currArc.Collider != null && currArc.Collider.enabled && currArc.Collider.Raycast(ray, out hit, 500f)) 
                    {
                        // Within one group, a later zone that is also hit replaces an earlier one,
                        // so the last enabled collider hit wins.
                        tempArc = currArc;
                    }
                }

                if (tempArc != null)
                {
                    // Across rays, only a strictly better chance type replaces the current pick,
                    // so on a tie the earlier ray's arc stays.
                    if (highlightArc == null || IsChanceBetter( tempArc.ChanceType, highlightArc.ChanceType ) )
                    {
                        highlightArc = tempArc;
                        highlightGroup = currGroup;
                        zoneGroupArrayPos = i;
                    }
                    // Stops searching further groups for this ray, so earlier groups shadow later
                    // ones.
                    break;
                }
            }

        }

        // The new list and the winning arc go to the winning group's SetAdjacent. Whatever the
        // list holds afterwards becomes the adjacent highlight set below.
        if (highlightGroup != null)
        {
            highlightGroup.SetAdjacent( newAdjacentHighlights, highlightArc );
        }

        // Highlights, beam length and the highlight effect change only when the main arc changes.
        // A changed adjacent set with the same main arc is not applied.
        if (m_highlightZone != highlightArc)
        {
            if ( m_highlightZone != null )
            {
                m_highlightZone.SetHighlight( false );
            }

            for ( int i = 0; i < m_adjacentHighlights.Count; i++ )
            {
                m_adjacentHighlights[i].SetHighlight( false );
            }
            m_adjacentHighlights.Clear();

            m_highlightZone = highlightArc;

            float baseScale = m_pendulumArm.BeamScale;

            if ( m_widerBeam != 0 )
            {
                baseScale = m_pendulumArm.WideBeamScale;
            }

            if (m_highlightZone != null)
            {
                SetHighLightChanceType( m_highlightZone.ChanceType );

                m_highlightZone.SetHighlight( true );

                m_adjacentHighlights.AddRange( newAdjacentHighlights );

                for ( int i = 0; i < m_adjacentHighlights.Count; i++ )
                {
                    m_adjacentHighlights[i].SetHighlight( true );
                }

                // The beam length comes from the entry for the winning group's index, and the
                // width from the normal or wide scale.
                m_pendulumArm.BeamTransform.localScale = new Vector3( baseScale, 1f, m_pendulumArm.BeamScales[zoneGroupArrayPos] );
            }
            else
            {
                // Default to regularly sized beam
                m_pendulumArm.BeamTransform.localScale = new Vector3( baseScale, 1f, 0.995f );
                // With nothing under the beam, the highlight effect falls back to the failure one,
                // the same value Evaluate reports.
                SetHighLightChanceType( ChanceType.Failure );
            }
        }
    }

    private void SetHighLightChanceType(ChanceType a_chanceType)
    {
        // Repeated calls with the same type trigger nothing, so each stop and start pair fires
        // only on a real change.
        if ( a_chanceType == m_highlightChanceType )
        {
            return;
        }

        // End the current one
        string endString = string.Empty;
        // The stop effect named after the previous type is sent before the start effect for the
        // new one.
        switch ( m_highlightChanceType )
        {
            case ChanceType.Failure:
            {
                endString = "failure";
                break;
            }
            case ChanceType.HugeFailure:
            {
                endString = "hugefailure";
                break;
            }
            case ChanceType.Success:
            {
                endString = "success";
                break;
            }
            case ChanceType.HugeSuccess:
            {
                endString = "hugesuccess";
                break;
            }
        }

        // pendulum_highlight_failure 			pendulum_highlight_failure_stop
        // pendulum_highlight_hugefailure 		pendulum_highlight_hugefailure_stop
        // pendulum_highlight_hugesuccess 		pendulum_highlight_hugesuccess_stop
        // pendulum_highlight_success 			pendulum_highlight_success_stop
        TriggerTaskEffect( "pendulum_highlight_" + endString + "_stop" );

        // Start the new one
        m_highlightChanceType = a_chanceType;

        // Begin new highlight
        endString = string.Empty;
        switch ( m_highlightChanceType )
        {
            case ChanceType.Failure:
            {
                endString = "failure";
                break;
            }
            case ChanceType.HugeFailure:
            {
                endString = "hugefailure";
                break;
            }
            case ChanceType.Success:
            {
                endString = "success";
                break;
            }
            case ChanceType.HugeSuccess:
            {
                endString = "hugesuccess";
                break;
            }
        }

        // The start effect uses the same naming without the suffix.
        TriggerTaskEffect( "pendulum_highlight_" + endString );
    }

    private void TriggerTaskEffect(string a_effect)
    {
        // Without a callback from Init, or for an empty name, the call does nothing.
        if ( m_triggerEffect != null && !string.IsNullOrEmpty( a_effect ) )
        {
            m_triggerEffect.Invoke( a_effect );
        }
    }

    //----------------------------------------------------
    // Init and Reset
    //----------------------------------------------------

    /// <summary>
    /// Set up the pendulum. Data is used to set the position of the zones, which have multiple parts, along with the 
    /// speed of the pendulum.
    /// </summary>
    public void Init(Action<string> a_triggerEffect, Data a_data)
    {
        // Cancels any pending return-to-start from an earlier Reset, so it cannot destroy the
        // groups built below.
        m_doReset = false;
        m_resetTimer = 0;

        m_triggerEffect = a_triggerEffect;

        m_difficulty = a_data.Difficulty.value;
        m_speed = (float)a_data.Speed.Value;

        // Taken as the running highlight, so the first change sends the failure stop effect before
        // the new start.
        m_highlightChanceType = ChanceType.Failure;

        // Halts any fades, glows or result flips still running from a previous play.
        StopAllCoroutines();

        float baseScale = m_pendulumArm.BeamScale;

        if ( m_widerBeam != 0 )
        {
            baseScale = m_pendulumArm.WideBeamScale;
        }

        // Make sure the beam is properly sized
        m_pendulumArm.BeamTransform.localScale = new Vector3( baseScale, 1f, 1f );

        // Arm and zones are hidden at once. ShowArm fades them in afterwards.
        SetArmVisibility( 0, false );
        SetZoneVisibility( 0 );

        // Model comes from the base class. It is reactivated here so the prop shows again on a new
        // play.
        Model.gameObject.SetActive( true );

        // Recalculate times based on difficulty settings
        SetDifficulty( 0, 0 );

        // Set pivot to start placement. This just makes the first color change be correct instead of being the starting color.
        m_pivot.localRotation = Quaternion.Euler( 0f, 0f, -34f );
        // The pivot starts at the left edge with the latch already set, so no left edge sound
        // fires at the start. The first edge sound is the right one.
        m_effectBeamLeft = true;

        // Runs after SetDifficulty, so the old groups are scaled and then destroyed. The new
        // groups receive the fresh multiplier directly in CreateZoneGroup.
        CleanUp();

        // Group 0 sits 0.002 forward, group 1 0.001, and any further groups at 0.
        for ( int i = 0; i < a_data.ZoneGroupData.Count; i++ )
        {
            // Apply 1mm padding to the first zone groups, to prevent z-fighting issue
            var group = CreateZoneGroup( a_data.ZoneGroupData[i], m_pieces[i], i >= 2 ? 0f : 0.002f - i * 0.001f ) ;

            m_zoneGroups.Add( group );
        }

        // Only acts if a result object is still showing from a previous play.
        StartCoroutine( HideResult( a_delay: 0f ) );

        // Fades zones and arm in, then calls OnReady.
        StartCoroutine( ShowArm( ) );
    }

    /// <summary>
    /// Adds the given offsets to the dungeon totals only for this computation and subtracts them
    /// again at the end, so the shared totals are left unchanged.
    /// </summary>
    private void SetDifficulty(int a_difficultyOffset, float a_timeOffset)
    {
        var dungeon = Challenge.Instance.Dungeon;

        dungeon.PendulumDifficultyOffset += a_difficultyOffset;
        dungeon.PendulumTimeOffset += a_timeOffset;

        PendulumSwingDifficulty pendulumDifficulty = GetDifficulty(m_difficulty);
        float oldMult = m_globalTimeMultiplier;
        // Resolved Time plus the dungeon time offset, never below 0.1. For example, Time 1.2 with
        // offset 0 and speed 2 gives a multiplier of 1.2 and m_pivotTime 2.4.
        m_globalTimeMultiplier = Mathf.Max(0.1f, pendulumDifficulty.Time + dungeon.PendulumTimeOffset);
        m_pivotTime = m_speed * m_globalTimeMultiplier;

        // Ratio of new to old multiplier. Existing zone durations are scaled by it, so going from
        // 1 to 1.2 stretches each duration by 1.2.
        float mult = m_globalTimeMultiplier / oldMult;

        for (int i = 0; i < m_zoneGroups.Count; ++i)
        {
            var zoneGroup = m_zoneGroups[i];

            zoneGroup.Duration *= mult;
        }

        // put back
        dungeon.PendulumDifficultyOffset -= a_difficultyOffset;
        // Restoring the totals here means a later call such as SetDifficulty(0, 0) starts from the
        // base values.
        dungeon.PendulumTimeOffset -= a_timeOffset;
    }
    //----------------------------------------------------
    // Special Functions
    //----------------------------------------------------

    private IEnumerator ShowArm()
    {
        // Restarts the phase clock at the start of the reveal.
        float time = 0.3f;
        float start = Time.time;
        m_animStartTime = Time.time;
        float percent = 0;

        while (percent < 1)
        {
            percent = Mathf.Clamp01( ( Time.time - start ) / time );

            SetZoneVisibility( percent );

            yield return null;
        }

        time = 0.5f;
        start = Time.time;
        percent = 0;

        SetZoneVisibility( 1 );

        // Short pause between the zones arriving and the arm fading in.
        yield return new WaitForSeconds( 0.25f );

        while (percent < 1)
        {
            percent = Mathf.Clamp01( ( Time.time - start ) / time );

            SetArmVisibility( percent );

            yield return null;
        }

        SetArmVisibility( 1 );

        // The beam tip effect starts only once the arm is fully visible.
        m_effectSet.Trigger("beam_tip_fx_start", Model);

        if ( OnReady != null )
        {
            OnReady();
        }
    }

    private IEnumerator HideArm()
    {
        float time = 0.5f;
        float start = Time.time;
        float percent = 0;

        // The tip effect stops first, then the arm fades from the glow color rather than its start
        // color.
        m_effectSet.Trigger("beam_tip_fx_stop", Model);

        while (percent < 1)
        {
            percent = Mathf.Clamp01( ( Time.time - start ) / time );

            // Fades from the glow tint, so GlowArm should have set that color first.
            SetArmVisibility( 1 - percent, true );

            yield return null;
        }

        SetArmVisibility( 0 );
    }

    /// <summary>
    /// Slides the zones back to the hidden position over 0.3 s.
    /// </summary>
    private IEnumerator HideZones()
    {
        float time = 0.3f;
        float start = Time.time;
        float percent = 0;

        while ( percent < 1 )
        {
            percent = Mathf.Clamp01( ( Time.time -start ) / time );

            SetZoneVisibility( 1 - percent );

            yield return null;
        }

        SetZoneVisibility( 0 );
    }

    /// <summary>
    /// Raises emission and shifts the tint toward the glow color over 0.2 s.
    /// </summary>
    private IEnumerator DoGlowArm()
    {
        float time = 0.2f;
        float start = Time.time;
        float percent = 0;

        while ( percent < 1 )
        {
            percent = Mathf.Clamp01( ( Time.time - start ) / time );

            SetArmGlow( percent );

            yield return null;
        }

        SetArmGlow( 1 );
    }

    /// <summary>
    /// Returns emission and tint to their starting values over 0.2 s.
    /// </summary>
    private IEnumerator HideGlowArm()
    {
        float time = 0.2f;
        float start = Time.time;
        float percent = 0;

        while ( percent < 1 )
        {
            percent = Mathf.Clamp01( ( Time.time - start ) / time );

            SetArmGlow( 1 - percent );

            yield return null;
        }

        SetArmGlow( 0 );
    }

    /// <summary>
    /// Spins the result object around Y from 180 to 360 degrees over 0.75 s, keeping its X and Z
    /// angles.
    /// </summary>
    private IEnumerator DoResult(Action a_callback)
    {
        float time = 0.75f;
        float start = Time.time;
        float percent = 0;

        var rot = m_resultTransform.localRotation.eulerAngles;

        while ( percent < 1 )
        {
            percent = Mathf.Clamp01( ( Time.time - start ) / time );

            rot.y = 180 + ( 180 * percent );

            m_resultTransform.localRotation = Quaternion.Euler( rot );

            yield return null;
        }

        // 360 and 0 give the same orientation. Snapping to 0 leaves a clean start for
        // DoHideResult.
        rot.y = 0;

        m_resultTransform.localRotation = Quaternion.Euler( rot );

        // Holds the result on screen for another 0.75 s before the callback.
        yield return new WaitForSeconds( time );

        if ( a_callback != null )
        {
            a_callback();
        }
    }

    /// <summary>
    /// Does nothing when no result object is showing.
    /// </summary>
    private IEnumerator HideResult(float a_delay = 0f)
    {
        if (m_resultTransform != null)
        {
            yield return new WaitForSeconds(a_delay);
            // Runs the hide within this coroutine, so the delay and the flip happen in sequence.
            yield return StartCoroutine(DoHideResult(null));
        }
    }

    /// <summary>
    /// Turns the result object around Y from 0 to 180 over 0.75 s, then deactivates it.
    /// </summary>
    private IEnumerator DoHideResult(Action a_callback)
    {
        float time = 0.75f;
        float start = Time.time;
        float percent = 0;

        var rot = m_resultTransform.localRotation.eulerAngles;

        while ( percent < 1 )
        {
            percent = Mathf.Clamp01( ( Time.time - start ) / time );

            rot.y = 180 * percent;

            m_resultTransform.localRotation = Quaternion.Euler( rot );

            yield return null;
        }

        rot.y = 180;

        m_resultTransform.localRotation = Quaternion.Euler( rot );

        m_resultTransform.gameObject.SetActive( false );
        // Cleared, so later HideResult(float) calls see nothing to hide.
        m_resultTransform = null;

        if ( a_callback != null )
        {
            a_callback();
        }
    }

    /// <summary>
    /// Fraction of the eased 0..1 swing at each end within which an edge sound may fire.
    /// </summary>
    public const float EdgeDetectionTolerance = 0.025735294f;

    //----------------------------------------------------
    // Pendulum Arm color updates
    //----------------------------------------------------

    private void SetArmVisibility(float a_percent, bool a_fromGlow = false)
    {
        var mat = m_pendulumArm.Mesh.material;

        // At 0 the tint is the transparent start color and both lights are off. At 1 it is the
        // start or glow tint, with lights at their stored intensities.
        mat.SetColor( "_TintColor", Color.Lerp( m_armMeshInvisibleColor, ( a_fromGlow ? m_armMeshGlowColor : m_armMeshStartColor ), a_percent ) );
        m_pendulumArm.SpotLight.intensity = Mathf.Lerp( 0, m_armSpotLightStartIntensity, a_percent );
        m_pendulumArm.PointLight.intensity = Mathf.Lerp( 0, m_armPointLightStartIntensity, a_percent );
    }

    private void SetArmGlow(float a_percent)
    {
        var mat = m_pendulumArm.Mesh.material;

        // Emission rises by m_results.m_emissionExtra at full glow.
        mat.SetFloat( "_EmissionGain", Mathf.Lerp( m_armMeshStartEmission, m_armMeshStartEmission + m_results.m_emissionExtra, a_percent ) );
        mat.SetColor( "_TintColor", Color.Lerp( m_armMeshStartColor, m_armMeshGlowColor, a_percent ) );
    }

    //----------------------------------------------------
    // Zone Holder Appear and Disappear
    //----------------------------------------------------

    private void SetZoneVisibility(float a_percent)
    {
        // 0 is the hidden position and 1 the authored one.
        m_zoneHolder.localPosition = Vector3.Lerp( m_zoneHolderHidePos, m_zoneHolderStartPos, a_percent );
    }

    private void HideResults()
    {
        m_results.m_failure.SetActive( false );
        m_results.m_hugeFailure.SetActive( false );
        m_results.m_success.SetActive( false );
        m_results.m_hugeSuccess.SetActive( false );
    }

    //----------------------------------------------------
    // zone Group Creation
    //----------------------------------------------------

    private PendulumZoneGroup CreateZoneGroup(PendulumZoneGroup.Data a_data, PendulumPieces a_pieces, float a_zOffset )
    {
        // Each group is parented under the zone holder, so it moves with the holder when zones
        // show or hide.
        PendulumZoneGroup group = ObjectUtils.Instantiate<PendulumZoneGroup>( m_zoneGroupPrefab, m_zoneHolder, true );
        group.transform.localPosition = new Vector3( 0f, 0f, a_zOffset );
        group.transform.localRotation = Quaternion.identity;

        // The group receives the pivot and the current multiplier, so its timing matches the value
        // from the last SetDifficulty.
        group.Init( a_data, m_pivot, a_pieces, m_globalTimeMultiplier );

        return group;
    }

    //----------------------------------------------------
    // A function that returns the chance type for the subject to use for the current zone they are on
    //----------------------------------------------------

    public ChanceType Evaluate()
    {
        // With no arc under the beam, the result is Failure.
        ChanceType ret = ChanceType.Failure;

        if (m_highlightZone != null)
        {
            ret = m_highlightZone.ChanceType;
        }

        return ret;
    }

    public ChanceType GetBestChanceType()
    {
        // Starts at the lowest rank, so with no zone groups the result is HugeFailure.
        ChanceType ret = ChanceType.HugeFailure;

        for (int i = 0; i < m_zoneGroups.Count; ++i)
        {
            var chanceType = m_zoneGroups[i].GetBestChanceType();

            if (IsChanceBetter(chanceType, ret))
            {
                ret = chanceType;
            }
        }

        return ret;
    }

    /// <summary>
    /// Start animation for results, and apply effects to picked options.
    /// </summary>
    public void ShowResult(ChanceType a_chanceType, Action a_callback)
    {
        // Stops every running coroutine, including arm fades and glows, before the result flip
        // starts.
        StopAllCoroutines();

        HideResults();

        switch ( a_chanceType )
        {
            case ChanceType.Failure:
            {
                m_resultTransform = m_results.m_failure.transform;
                break;
            }
            case ChanceType.HugeFailure:
            {
                m_resultTransform = m_results.m_hugeFailure.transform;
                break;
            }
            case ChanceType.Success:
            {
                m_resultTransform = m_results.m_success.transform;
                break;
            }
            case ChanceType.HugeSuccess:
            {
                m_resultTransform = m_results.m_hugeSuccess.transform;
                break;
            }
        }

        // A chance type outside the four cases leaves m_resultTransform as it was.
        m_resultTransform.gameObject.SetActive( true );

        StartCoroutine( DoResult( a_callback ) );
    }

    /// <summary>
    /// Unlike HideResult(float), this runs even when no result object is showing.
    /// </summary>
    public void HideResult( Action a_callback )
    {
        StartCoroutine( DoHideResult( a_callback ) );
    }

    public void Swing()
    {
        m_doReset = false;

        // Only groups with a positive duration count as moving. The count becomes part of the
        // sound name, so 3 moving groups send the effect ending in _3.
        int numZonesMoving = 0;
        for ( int i = 0; i < m_zoneGroups.Count; i++ )
        {
            m_zoneGroups[i].Swing( m_triggerEffect );

            if (m_zoneGroups[i].Duration > 0f)
            {
                ++numZonesMoving;
            }
        }

        // zones moving sfx
        // pendulum_zonemove_start_2 	pendulum_zonemove_start_hit_2
        // pendulum_zonemove_start_3 	pendulum_zonemove_start_hit_3
        // pendulum_zonemove_start_4 	pendulum_zonemove_start_hit_4
        // pendulum_zonemove_start_5 		            pendulum_zonemove_start_hit_5
        // pendulum_zonemove_start_8 		            pendulum_zonemove_start_hit_8
        // pendulum_zonemove_start_15                   pendulum_zonemove_start_hit_15
        if ( numZonesMoving > 0 )
        {
            TriggerTaskEffect( "pendulum_zonemove_start_" + numZonesMoving );
        }

        m_isSwinging = true;
        // Backdates the start by the saved phase. With m_animStopPercent 1.5 and m_pivotTime 2,
        // the start is 3 s ago, and 3 mod 4 / 2 gives 1.5 again, so the arm continues its return
        // pass.
        m_animStartTime = Time.time - ( m_animStopPercent * m_pivotTime );
    }

    public void GlowArm()
    {
        // The glow color follows the chance type currently under the beam.
        ChanceType type = Evaluate();

        switch ( type )
        {
            case ChanceType.Failure:
            {
                m_armMeshGlowColor = m_pendulumArm.Failure;
                break;
            }
            case ChanceType.HugeFailure:
            {
                m_armMeshGlowColor = m_pendulumArm.HugeFailure;
                break;
            }
            case ChanceType.Success:
            {
                m_armMeshGlowColor = m_pendulumArm.Success;
                break;
            }
            case ChanceType.HugeSuccess:
            {
                m_armMeshGlowColor = m_pendulumArm.HugeSuccess;
                break;
            }
        }

        // The glow color is set before the coroutine starts, and HideArm later fades from it.
        StartCoroutine( DoGlowArm() );
    }

    public void StopGlowArm()
    {
        StartCoroutine( HideGlowArm() );
    }

    public void StopArm()
    {
        StartCoroutine( HideArm() );
    }

    //----------------------------------------------------
    // Stop and OnPlayFinish
    //----------------------------------------------------

    /// <summary>
    /// Called during an onpass response. This stops all movement and sets the values back to their defaults.
    /// </summary>
    public void Stop()
    {
        // Uses the last swinging frame's time, not the current time, so phase and pose match the
        // drawn frame.
        float time = m_lastUpdateTime;

        // Saved unfolded in the range 0 to 2, so Swing resumes in the same direction.
        m_animStopPercent = ( ( time - m_animStartTime ) % ( m_pivotTime * 2 ) ) / m_pivotTime; // time - start

        // One final update leaves the highlight and Evaluate consistent with the frozen pose.
        UpdatePosition( time );

        m_doReset     = false;
        m_isSwinging  = false;

        foreach (var zoneGroup in m_zoneGroups)
        {
            // Every zone group is frozen at the same time as the pivot.
            zoneGroup.Stop(time);
        }
    }

    /// <summary>
    /// Stop all coroutines and effects, reset to idle. Used in various ways, stops pendulum at the end of gameplay.
    /// </summary>
    public void OnPlayFinish()
    {
        // Clears the replay trackers at the end of play.
        ReplayTrackers.Clear();

        StopAllCoroutines();

        StartCoroutine( HideZones() );
        // The result flip away waits 0.5 s, while the zones slide out at once.
        StartCoroutine( HideResult( 0.5f ) );

        // Starts the return to the start angle. Update then destroys the zone groups about three
        // seconds later.
        Reset();
    }

    /// <summary>
    /// Only arms the return. Update acts on it only while m_isSwinging is false, so a swinging
    /// pendulum must be stopped first.
    /// </summary>
    public void Reset()
    {
        m_animStopPercent = 0;
        m_resetTimer = 0f;
        // Stop, Swing and Init clear this flag, so calling any of them cancels a return in
        // progress.
        m_doReset = true;

        if ( m_highlightZone != null )
        {
            m_highlightZone.SetHighlight( false );
            m_highlightZone = null;
        }

        for ( int i = 0; i < m_adjacentHighlights.Count; i++ )
        {
            m_adjacentHighlights[i].SetHighlight( false );
        }
        m_adjacentHighlights.Clear();
    }

    //----------------------------------------------------
    // Clear out zone groups
    //----------------------------------------------------

    private void CleanUp()
    {
        // Entries already destroyed elsewhere are skipped, and the list is emptied either way.
        for (int i = 0; i < m_zoneGroups.Count; i++)
        {
            if ( m_zoneGroups[i] != null )
            {
                m_zoneGroups[i].CleanUp();

                ObjectUtils.Destroy(m_zoneGroups[i].gameObject);
            }
        }

        m_zoneGroups.Clear();
    }

    //----------------------------------------------------
    // Better Chance Type and Enum Int Map
    //----------------------------------------------------

    public static bool IsChanceBetter(ChanceType a_value, ChanceType a_target)
    {
        int valValue = GetChanceValue(a_value);
        int valTarget = GetChanceValue(a_target);

        // Strictly greater, so equal ranks are never better.
        return valValue > valTarget;
    }

    /// <summary>
    /// Ranks HugeFailure 0, Failure 1, Success 2 and HugeSuccess 3. Any other value ranks 0, level
    /// with HugeFailure.
    /// </summary>
    private static int GetChanceValue(ChanceType a_chanceType)
    {
        switch (a_chanceType)
        {
            case ChanceType.HugeFailure:
            {
                return 0;
            }
            case ChanceType.Failure:
            {
                return 1;
            }
            case ChanceType.Success:
            {
                return 2;
            }
            case ChanceType.HugeSuccess:
            {
                return 3;
            }
            default:
            {
                return 0;
            }
        }
    }

    //----------------------------------------------------
    // Difficulty Map
    //----------------------------------------------------

    private PendulumSwingDifficulty GetDifficulty(PendulumDifficulty a_difficulty)
    {
        // Without a Challenge instance no offset applies and the base difficulty is used.
        Int32 difficultyOffset = 0;

        if ( Challenge.Instance != null )
        {
            difficultyOffset = Challenge.Instance.Dungeon.PendulumDifficultyOffset;
        }

        // Offsets are added to the enum value, with VeryEasy counted as one below Easy, so the cap
        // and the fallback below work on that integer. For example, Medium (1) with an offset of -2 gives -1, which falls back to
        // VeryEasy. Hard (2) with +3 gives 5, which is capped to SuperHard (4).
        int difficulty = ( a_difficulty == PendulumDifficulty.VeryEasy ? (int)PendulumDifficulty.Easy - 1 : (int)a_difficulty ) + difficultyOffset;

        // Cap to max difficulty
        difficulty = Mathf.Min(difficulty, (int)PendulumDifficulty.SuperHard);

        // Below Easy, use VeryEasy
        if ( difficulty < (int)PendulumDifficulty.Easy )
        {
            difficulty = (int)PendulumDifficulty.VeryEasy;
        }

        // The integer, now capped and floored, selects the link whose resolved settings are
        // returned.
        switch ((PendulumDifficulty)difficulty )
        {
            case PendulumDifficulty.Easy:
            {
                return m_easyDifficultyLink.Resolve();
            }

            case PendulumDifficulty.Medium:
            {
                return m_mediumDifficultyLink.Resolve();
            }

            case PendulumDifficulty.Hard:
            {
                return m_hardDifficultyLink.Resolve();
            }

            case PendulumDifficulty.VeryHard:
            {
                return m_veryHardDifficultyLink.Resolve();
            }

            case PendulumDifficulty.SuperHard:
            {
                return m_superHardDifficultyLink.Resolve();
            }

            // VeryEasy and any value not listed above both resolve through the very easy link.
            case PendulumDifficulty.VeryEasy:
            default:
            {
                return m_veryEasyDifficultyLink.Resolve();
            }
        }
    }
}

#endregion
