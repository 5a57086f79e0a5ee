/*
 * Moves one shared list of GameObjects between four particle controllers (orbit, structure,
 * bad-ending orbit, throne orbit), each with a force registered in Awake. Init supplies the
 * objects and respawns the orbit and structure particles. OrbitObjects then adds every object to
 * the orbit or bad-ending controller, and the Send methods move them between controller pairs
 * while keeping their velocity. Every public method after Init loops over m_objects, so Init must
 * run first.
 */
using Fentera.Particles;
using Fentera.Particles.Forces;

public class CardParticleManagerBossBattle : UnityEngine.MonoBehaviour
{
  [System.Serializable]
  public class CardParticleData
  {
    public CardParticleObjectController controller;
    public Fentera.Particles.Forces.CardParticleBaseForce force;
  }

  [UnityEngine.SerializeField]
  private CardParticleData m_orbit;
  [UnityEngine.SerializeField]
  private CardParticleData m_structure;
  [UnityEngine.SerializeField]
  private CardParticleData m_orbitBadEnd;
  [UnityEngine.SerializeField]
  private CardParticleData m_orbitThrone;

  [UnityEngine.SerializeField]
  private UnityEngine.Collider m_collider;

  private System.Collections.Generic.List<UnityEngine.GameObject> m_objects;

  private UnityEngine.Coroutine m_followTargetTransform;

  /// <summary>
  /// The shared handler starts each new particle at its object's current pose, so the object
  /// doesn't jump when Update begins copying the particle pose onto it.
  /// </summary>
  private void Awake()
  {
    m_orbit.controller.CardParticleWorld.Add(m_orbit.force);
    m_orbit.controller.OnObjectAddedEvent += OnObjectAddedToController;

    m_structure.controller.CardParticleWorld.Add(m_structure.force);
    m_structure.controller.OnObjectAddedEvent += OnObjectAddedToController;

    m_orbitBadEnd.controller.CardParticleWorld.Add(m_orbitBadEnd.force);
    m_orbitBadEnd.controller.OnObjectAddedEvent += OnObjectAddedToController;

    m_orbitThrone.controller.CardParticleWorld.Add(m_orbitThrone.force);
    m_orbitThrone.controller.OnObjectAddedEvent += OnObjectAddedToController;
  }

  public void Init(System.Collections.Generic.List<UnityEngine.GameObject> a_objects)
  {
    m_objects = a_objects;

    m_orbit.controller.CardParticleWorld.RespawnAllParticles();
    m_structure.controller.CardParticleWorld.RespawnAllParticles();
  }

  public void OrbitObjects(bool a_goodEnding)
  {
    // The good ending uses m_orbit, which pairs with the structure controller. The bad ending uses
    // m_orbitBadEnd, which pairs with the throne controller.
    var data = a_goodEnding ? m_orbit : m_orbitBadEnd;
    for (int i = 0; i < m_objects.Count; i++)
    {
      data.controller.AddObject(m_objects[i]);
    }
  }

  public void SendObjectsToPoint(UnityEngine.Transform a_target)
  {
    // Stops the previous follow coroutine so only one coroutine moves the structure force at a
    // time.
    if (m_followTargetTransform != null)
    {
      StopCoroutine(m_followTargetTransform);
    }
    m_structure.force.transform.SetPositionAndRotation(a_target.position, a_target.rotation);
    m_followTargetTransform = StartCoroutine(MatchTransforms(m_structure.force.transform, a_target));

    for (int i = 0; i < m_objects.Count; i++)
    {
      // Each object must already be in the orbit controller, as left by OrbitObjects(true) or
      // SendObjectsToOrbit.
      CardParticleObjectController.Transfer(m_objects[i], m_orbit.controller, m_structure.controller);
    }
  }

  public void SendObjectsToOrbitThrone()
  {
    for (int i = 0; i < m_objects.Count; i++)
    {
      // Each object must already be in the bad-ending controller, as left by OrbitObjects(false).
      CardParticleObjectController.Transfer(m_objects[i], m_orbitBadEnd.controller, m_orbitThrone.controller);
    }
  }

  private System.Collections.IEnumerator MatchTransforms(UnityEngine.Transform a_source, UnityEngine.Transform a_target)
  {
    // Has no exit of its own; here only the StopCoroutine call in SendObjectsToPoint ends it. It
    // keeps the structure force on the target every frame.
    while (true)
    {
      a_source.transform.SetPositionAndRotation(a_target.position, a_target.rotation);

      yield return null;
    }
  }

  public void SendObjectsToOrbit()
  {
    for (int i = 0; i < m_objects.Count; i++)
    {
      // Reverses SendObjectsToPoint. The follow coroutine keeps running.
      CardParticleObjectController.Transfer(m_objects[i], m_structure.controller, m_orbit.controller);
    }
  }

  private void OnObjectAddedToController(ref CardParticle a_particle, UnityEngine.GameObject a_object)
  {
    a_particle.Position = a_object.transform.position;
    a_particle.Rotation = a_object.transform.rotation;
  }

  private void OnTriggerEnter(UnityEngine.Collider a_collider)
  {

  }
}
