/*
 * Keeps a list of GameObjects aligned by index with the particles of a CardParticleWorld, and
 * Update moves object i to particle i every frame. AddObject appends an object and a particle and
 * lets OnObjectAddedEvent subscribers set up the particle. RemoveObject closes the gap so the
 * alignment holds. Transfer moves an object between two controllers and carries its velocity
 * across.
 */
using Fentera.Particles;

public class CardParticleObjectController : UnityEngine.MonoBehaviour
{
  public delegate void ParticleObjectDelegate(ref CardParticle a_particle, UnityEngine.GameObject a_object);

  [UnityEngine.SerializeField]
  private Fentera.Particles.CardParticleWorld m_cardParticleWorld;
  private System.Collections.Generic.List<UnityEngine.GameObject> m_objects = new System.Collections.Generic.List<UnityEngine.GameObject>();

  public CardParticleWorld CardParticleWorld { get { return m_cardParticleWorld; } }
  public System.Collections.Generic.List<UnityEngine.GameObject> Objects { get { return m_objects; } }

  public ParticleObjectDelegate OnObjectAddedEvent;

  private void Update()
  {
    for (int i = 0; i < m_objects.Count; i++)
    {
      // Assumes Particles has at least as many entries as m_objects.
      m_objects[i].transform.SetPositionAndRotation(m_cardParticleWorld.Particles[i].Position, m_cardParticleWorld.Particles[i].Rotation);
    }
  }

  public static void Transfer(UnityEngine.GameObject a_object, CardParticleObjectController a_from, CardParticleObjectController a_to)
  {
    CardParticle fromParticle = a_from.RemoveObject(a_object);
    CardParticle toParticle = a_to.AddObject(a_object);
    toParticle.Velocity = fromParticle.Velocity;
    // AddObject put the new particle in the last slot, so the copy with the carried velocity is
    // written back there.
    a_to.m_cardParticleWorld.Particles[a_to.m_objects.Count - 1] = toParticle;
  }

  public CardParticle AddObject(UnityEngine.GameObject a_object)
  {
    m_objects.Add(a_object);
    m_cardParticleWorld.AddParticle();

    // The particle is read out, changed by the handlers, then written back in the same slot.
    CardParticle result = m_cardParticleWorld.Particles[m_objects.Count - 1];
    OnObjectAdded(ref result, a_object);
    m_cardParticleWorld.Particles[m_objects.Count - 1] = result;

    return result;
  }

  protected virtual void OnObjectAdded(ref CardParticle a_particle, UnityEngine.GameObject a_object)
  {
    if (OnObjectAddedEvent != null)
      OnObjectAddedEvent(ref a_particle, a_object);
  }

  public CardParticle RemoveObject(UnityEngine.GameObject a_object)
  {
    // Shifts later particles down so each object keeps its own particle, then drops the last slot.
    int index = m_objects.IndexOf(a_object);
    CardParticle removed = index >= 0 ? m_cardParticleWorld.Particles[index] : default(CardParticle);
    // Example: objects [A,B,C], removing A: slot 0 takes slot 1 and slot 1 takes slot 2, then the
    // last slot is dropped, so B and C keep their particles. The loop is skipped when the object
    // isn't found.
    for (int i = index; i >= 0 && i < m_objects.Count - 1; i++)
      m_cardParticleWorld.Particles[i] = m_cardParticleWorld.Particles[i + 1];
    var result = m_cardParticleWorld.RemoveParticle();
    m_objects.RemoveRef(a_object);
    return index >= 0 ? removed : result;
  }
}
