/*
 * Lays out a ring of shard objects evenly on a circle around this object and animates them in, out
 * and together. BuildShardGroup instantiates a prefab and calls Init, which builds one shard per
 * unit of the shard type's current progress and snaps them into their slots. The per-slot angle
 * cached by ArrangeSlices or ShowShards is read by GetSlicePosition, so positions depend on
 * whichever of those ran last. Show and Hide tween shards between a shared hide point and their
 * slots. AddSlice flies a new shard in at slot 0, and ConvertToToken waits on a flag that
 * ConnectShards or an animation event clears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ShardGroup : MonoBehaviour
{
#region Variables

  // Main slice stuff
  [SerializeField] private float m_shardDistance = 0.005f;
  /// <summary>
  /// Parent of the group's shards; Show activates it, and Hide and QuickHide deactivate it.
  /// </summary>
  [SerializeField] private Transform m_animationTransform;
  /// <summary>
  /// Both this node and the effects node are moved to the manager's combine position at the start
  /// of ConnectShards.
  /// </summary>
  [SerializeField] private Transform m_combineNode;
  [SerializeField] private Transform m_effectsNode;

  private List<Shard> m_shardSlices;
  private string m_shardId;
  /// <summary>
  /// Angle between neighbouring slots in radians and degrees, negative in sign. ArrangeSlices and
  /// ShowShards rewrite it, and it is zero until one of them runs.
  /// </summary>
  private float m_anglePerShard;
  private float m_anglePerShardDeg;

  private MotionController m_tokenMotionController;

  private AnimatedProp m_animatedProp;

  [Header("Shard Connection")]
  [SerializeField] private float m_shardConnectionTime = 0.3f;
  [SerializeField] private float m_shardConnectionEndWaitTime = 0.3f;

  [Header("Shard Appearance Lerp")]
  [SerializeField] private float m_shardLerpDuration = 0.5f;
  [SerializeField] private float m_shardLerpDelay = 0.25f;
  [SerializeField] private GoEaseType m_shardLerpEaseIn = GoEaseType.QuadOut;
  [SerializeField] private GoEaseType m_shardLerpEaseOut = GoEaseType.QuadIn;

  /// <summary>
  /// Set by ConvertToToken and cleared by ConnectShards or the ShardCombineVanish animation event;
  /// ConvertToToken polls it each frame.
  /// </summary>
  private bool m_combineAnimation;

  public MotionController MotionController
  {
    get { return m_tokenMotionController; }
    set { m_tokenMotionController = value; }
  }

  public AnimatedProp Prop
  {
    get { return m_animatedProp; }
  }
  
  public string Id
  {
    get { return m_shardId; }
  }

#endregion

#region public methods

  public static ShardGroup BuildShardGroup(ShardGroup a_groupPrefab, ShardType a_shardType, Transform a_parent)
  {
    ShardGroup groupInstance = ObjectUtils.Instantiate(a_groupPrefab, a_parent, true);
    groupInstance.name = "ShardGroup (" + a_shardType.name + ")";

    if (a_shardType.EffectSet != null)
    {
      // The prefab must carry an AnimatedProp whenever the type has an effect set.
      groupInstance.GetComponent<AnimatedProp>().SetEffectSet(a_shardType.EffectSet);
    }

    // Create the motion controller
    groupInstance.MotionController = groupInstance.gameObject.AddComponent<MotionController>();

    // Init looks the type up again by id in ShardManager, so the type must be known there.
    groupInstance.Init(a_shardType.Id);

    return groupInstance;
  }


  public void Init(string a_shardId)
  {
    m_shardId = a_shardId;
    m_shardSlices = new List<Shard>();
    m_animatedProp = GetComponent<AnimatedProp>();

    ShardType shardType = ShardManager.Instance.GetShardType(m_shardId);
    // One shard per unit of progress; with zero progress the list stays empty.
    for (int currentShardIndex = 0; currentShardIndex < shardType.CurrentProgress; currentShardIndex++)
    {
      // Create a new shard
      Shard shard = Shard.Build(shardType, currentShardIndex);
      // Passing false keeps the shard's local pose from Build, now relative to the animation node;
      // ArrangeSlices then overwrites position and rotation.
      shard.transform.SetParent(m_animationTransform, false);

      m_shardSlices.Add(shard);
    }

    Debug.Log("[ShardGroup] Initialising Group " + a_shardId + " - " + shardType.CurrentProgress);

    // Arrange the shards
    ArrangeSlices(0);
    // Sets this group's own rotation to z = 90 degrees whatever the progress.
    AlignEmpty();
  }

  /// <summary>
  /// Destroys the shard objects and empties the list; the cached angles and id are left as they
  /// were.
  /// </summary>
  public void Clear()
  {
    foreach (Shard shard in m_shardSlices)
    {
      ObjectUtils.Destroy(shard.gameObject);
    }

    m_shardSlices.Clear();
  }

  private void ArrangeSlices(int a_offset)
  {
    // Align the first slice at zero degrees
    ShardType shardType = ShardManager.Instance.GetShardType(m_shardId);
    // Example: with 4 shards per token the step is -90 degrees, about -1.571 radians.
    m_anglePerShardDeg = -(360 / shardType.ShardsPerToken);
    m_anglePerShard = m_anglePerShardDeg * Mathf.Deg2Rad;

    for (int currentShardIndex = 0; currentShardIndex < m_shardSlices.Count; currentShardIndex++)
    {
      // a_offset shifts every shard along the ring by that many slots without reordering the list.
      int sliceIndex = a_offset + currentShardIndex;
      // For slot 1 with a -90 degree step, z is 90 and the final rotation is 0 degrees.
      float z = 0 - (m_anglePerShardDeg * sliceIndex);

      // Running tweens are killed first so they cannot move the shard away from the snapped pose
      // on later frames.
      Go.killAllTweensWithTarget(m_shardSlices[currentShardIndex].transform);

      m_shardSlices[currentShardIndex].transform.localPosition = GetSlicePosition(sliceIndex);
      m_shardSlices[currentShardIndex].transform.localRotation = Quaternion.Euler(0, 0, z - 90);
    }
  }

  private float ShowShards()
  {
    
    // Align the first slice at zero degrees
    ShardType shardType = ShardManager.Instance.GetShardType(m_shardId);
    m_anglePerShardDeg = -(360 / shardType.ShardsPerToken);
    m_anglePerShard = m_anglePerShardDeg * Mathf.Deg2Rad;

    for (int currentShardIndex = 0; currentShardIndex < m_shardSlices.Count; currentShardIndex++)
    {
      // Slots start at 1 here, so shard 0 goes to slot 1, while ArrangeSlices with offset 0 puts
      // it in slot 0.
      int sliceIndex = 0 + currentShardIndex + 1;
      float z = (m_anglePerShardDeg * (sliceIndex));

      // Each shard starts at the shared hide point in world space and tweens to its local slot
      // position.
      m_shardSlices[currentShardIndex].transform.position = ShardManager.Instance.GroupHidePosition.transform.position;
      m_shardSlices[currentShardIndex].transform.localRotation = Quaternion.Euler(0, 0, z - 90);
      Go.to(m_shardSlices[currentShardIndex].transform, m_shardLerpDuration, new GoTweenConfig()
          .localPosition(GetSlicePosition(sliceIndex), false)
          .setEaseType(m_shardLerpEaseIn)
          .setDelay(currentShardIndex * m_shardLerpDelay)
      );
    }

    // Example: 3 shards with a 0.5 s duration and 0.25 s delay return 1.25 s; the last tween
    // starts at 0.5 s and ends at 1.0 s.
    return (m_shardLerpDuration + (m_shardSlices.Count * m_shardLerpDelay));
  }

  private float HideShards()
  {
    for (int currentShardIndex = 0; currentShardIndex < m_shardSlices.Count; currentShardIndex++)
    {
       // Delays run in reverse so the last shard leaves first; with 3 shards the delays are 0.5,
       // 0.25 and 0 s.
       float delay = ((m_shardSlices.Count - 1- currentShardIndex) * m_shardLerpDelay);

      Go.to(m_shardSlices[currentShardIndex].transform, m_shardLerpDuration, new GoTweenConfig()
          .position(ShardManager.Instance.GroupHidePosition.transform.position, false)
          .setEaseType(m_shardLerpEaseOut).setDelay(delay)
      );
    }

    // Equals the end of the first shard's tween: 3 shards give 0.5 + 0.5 = 1.0 s, and an empty
    // list gives 0.25 s.
    return ((m_shardSlices.Count - 1) * m_shardLerpDelay) + m_shardLerpDuration;
  }


  private void AlignEmpty()
  {
    // We need to align the central pivot with the direction we are about to travel
    ShardType shardType = ShardManager.Instance.GetShardType(m_shardId);
    int sliceIndex = shardType.CurrentProgress;

    transform.localRotation = GetRotation(Quaternion.identity);
  }

  private Vector3 GetSlicePosition(int a_sliceIndex, float a_distanceMod = 1.0f)
  {
    // A modifier of 0 returns the centre, and 7 puts the point seven radii out, as ConnectShards
    // does.
    float distance = (a_distanceMod * m_shardDistance);

    // Polar to Cartesian on the XY plane with z at 0; slot 1 at -90 degrees and radius 0.005 gives
    // (0, -0.005, 0).
    float x = Mathf.Cos(m_anglePerShard * a_sliceIndex) * distance;
    float y = Mathf.Sin(m_anglePerShard * a_sliceIndex) * distance;

    return new Vector3(x, y);
  }

  // Shard flyes to center then adds itself to the formed level node
  public IEnumerator AddSlice(Shard a_shardSlice)
  {
    // The shard is reparented keeping its world pose and flown to slot 0. Only then is it inserted
    // at list index 0, which shifts every existing shard's index by one without moving them.
    m_animatedProp.TriggerEffect("new_shard");

    // Reparent the slice
    a_shardSlice.transform.SetParent(m_animationTransform, true);

    // Start the shard off at our root
    Vector3 itemPos = transform.TransformPoint(GetSlicePosition(0));
    // The target rotation is this group's world rotation turned -90 degrees about z.
    Quaternion itemRot = transform.rotation * Quaternion.Euler(0, 0, -90);

    yield return StartCoroutine(AnimateShard(a_shardSlice, itemPos, itemRot, "shards_addslice", m_shardConnectionTime, 0));

    m_shardSlices.Insert(0, a_shardSlice);

    yield return new WaitForSeconds(m_shardConnectionEndWaitTime);
  }

  /// <summary>
  /// Keeps the x and y Euler angles of the given rotation and replaces z with 90 degrees; identity
  /// gives Euler(0, 0, 90).
  /// </summary>
  public Quaternion GetRotation(Quaternion a_targetWorldPosition)
  {
    Vector3 euler = a_targetWorldPosition.eulerAngles;
    return Quaternion.Euler(euler.x, euler.y, 90);
  }

  /// <summary>
  /// Hands the move to the shard's own MotionController, keeps its current local scale, and yields
  /// each frame until that controller reports no target.
  /// </summary>
  private IEnumerator AnimateShard(Shard a_shardSlice, Vector3 a_position, Quaternion a_rotation, string a_flightPath, float a_duration, float a_delay) 
  {
    MotionTarget motionTarget = new MotionTarget();

    motionTarget.ToPosition = a_position;
    motionTarget.ToRotation = a_rotation;
    motionTarget.ToScale = a_shardSlice.transform.localScale;
    motionTarget.Transform = a_shardSlice.transform;
    motionTarget.Duration = a_duration;
    motionTarget.FlightPath = CardManager.Instance.GetCardFlightPath(a_flightPath);
    motionTarget.Delay = a_delay;

    a_shardSlice.MotionController.SetTarget(motionTarget);

    while (a_shardSlice.MotionController.HasTarget == true)
    {
      yield return null;
    }
  }

  public IEnumerator ConvertToToken(Token a_tokenInstance)
  {
    // The flag is set before ConnectShards starts, so the wait loop cannot exit on its first
    // check.
    m_combineAnimation = true;

    StartCoroutine(ConnectShards());

    while(m_combineAnimation)
    {
      yield return null;
    }

    m_animatedProp.PlayAnimation("ShardGroupIdle");
  }

  private IEnumerator ConnectShards()
  {
    // Runs in three phases: shards spread out around the combine point, their effects start one by
    // one, then they collapse onto the point. With 4 shards the waits add up to 0.8 + 0.8 + 0.5 +
    // 0.5 = 2.6 s.
    m_animatedProp.TriggerEffect("pre_activate");

    m_combineNode.transform.position = ShardManager.Instance.GroupCombinePosition.position;
    m_effectsNode.transform.position = ShardManager.Instance.GroupCombinePosition.position;

    // The combine point in this group's local space, used as the centre for the localPosition
    // tweens below.
    Vector3 slicePos = transform.InverseTransformPoint(ShardManager.Instance.GroupCombinePosition.position);

    for (int shardIndex = 0; shardIndex < m_shardSlices.Count; shardIndex++)
    {
      var shard = m_shardSlices[shardIndex];
      // Each shard heads for its slot at seven times the ring radius around the combine point,
      // with starts staggered by 0.2 s.
      Vector3 sSlicePos = slicePos + GetSlicePosition(shardIndex, 7f);
      Go.to(shard.transform, 1f, new GoTweenConfig()
          .localPosition(sSlicePos, false)
          .setDelay(shardIndex * 0.2f)
          .setEaseType(GoEaseType.QuadInOut)
      );
    }

    // This wait is fixed and does not grow with shard count, so later shards may still be moving
    // when their effects start.
    yield return new WaitForSeconds(0.8f);

    for (int i = 0; i < m_shardSlices.Count; i++)
    {
      // Start showing the shard as part of the group
      var shard = m_shardSlices[i];
      shard.AnimatedProp.TriggerEffect("activate_start");

      yield return new WaitForSeconds(0.2f);
    }

    m_animatedProp.TriggerEffect("activate_start");

    yield return new WaitForSeconds(0.5f);

    for (int shardIndex = 0; shardIndex < m_shardSlices.Count; shardIndex++)
    {
      // A modifier of 0 puts every shard exactly on the combine point.
      Vector3 sSlicePos = slicePos + GetSlicePosition(shardIndex, 0f);
      var shard = m_shardSlices[shardIndex];
      shard.AnimatedProp.Animator.SetTrigger("idle");  

      Go.to(shard.transform, 0.5f, new GoTweenConfig()
          .localPosition(sSlicePos, false)
          .setEaseType(GoEaseType.BackOut)
      );
    }

    yield return new WaitForSeconds(0.5f);

    // When ConnectShards clears the flag, the stop loop below runs in the same frame without
    // yielding, so shard effects are already stopped when ConvertToToken resumes.
    m_combineAnimation = false;


    for (int i = 0; i < m_shardSlices.Count; i++)
    {
      var shard = m_shardSlices[i];
      shard.AnimatedProp.TriggerEffect("activate_stop");
    }
  }

  public void StopActivate()
  {
    m_animatedProp.TriggerEffect("activate_stop");
  }

  /// <summary>
  /// Only ShardCombineVanish acts, and the two spin events are ignored. It ends the combine wait
  /// early and stops the group effect while ConnectShards keeps running.
  /// </summary>
  void OnAnimationEvent(AnimatorEvents a_animatorEvents, AnimationEvent a_event) {
    string eventDataStr = a_event.stringParameter;

    switch (eventDataStr) {
      case "ShardCombineBeginSpin":
        break;
      case "ShardCombineEndSpin":
        break;
      case "ShardCombineVanish":
        m_combineAnimation = false;
        m_animatedProp.TriggerEffect("activate_stop");
        break;
    }
  }

  public IEnumerator Show()
  {
    // Enable
    m_animationTransform.gameObject.SetActive(true);

    foreach (var shard in m_shardSlices)
    {
      // Start showing the shard as part of the group
      shard.AnimatedProp.Animator.SetTrigger("shard_hover");
    }

    float duration = ShowShards();
    yield return new WaitForSeconds(duration);
  }

  public IEnumerator Hide()
  {
    float duration = HideShards();
    yield return new WaitForSeconds(duration);

    foreach (var shard in m_shardSlices)
    {
      shard.AnimatedProp.Animator.SetTrigger("idle");
    }

    // Shards get the idle trigger only after the tweens finish, and then the whole parent is
    // disabled.
    m_animationTransform.gameObject.SetActive(false);
  }

  public void QuickHide()
  {
    // Disables the shard parent at once without tweens or triggers, so shards keep their current
    // positions and animator state.
    m_animationTransform.gameObject.SetActive(false);
  }

#endregion

#region gizmos methods

  void OnDrawGizmosSelected()
  {
    // Only in play mode, since the id and angles are set by Init at runtime.
    if (Application.isPlaying == true)
    {
      Gizmos.matrix = transform.localToWorldMatrix;

      // Loop over stuff!
      ShardType shardType = ShardManager.Instance.GetShardType(m_shardId);

      int sliceIndex = shardType.CurrentProgress;
      // Draws yellow lines to each filled slot, 0 through progress minus one, and a green line to
      // the next empty slot.
      for (int i = 0; i < sliceIndex; i++)
      {
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(Vector3.zero, GetSlicePosition(i));
      }

      Gizmos.color = Color.green;
      Gizmos.DrawLine(Vector3.zero, GetSlicePosition(sliceIndex));
    }
  }

#endregion
}
