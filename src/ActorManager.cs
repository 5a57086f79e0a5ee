using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene-wide list of the enabled actors.
/// </summary>
public class ActorManager : MonoBehaviour
{
	private static ActorManager m_instance;

	private readonly List<Actor> m_actors = new List<Actor>();

	public static ActorManager Instance { get { return m_instance; } }

	public List<Actor> Actors { get { return m_actors; } }

	private void Awake()
	{
		m_instance = this;

		// Actors enabled before the manager woke are taken in too.
		foreach (Actor actor in FindObjectsOfType<Actor>())
		{
			if (actor.isActiveAndEnabled && !m_actors.Contains(actor))
			{
				m_actors.Add(actor);
			}
		}
	}

	private void OnDestroy()
	{
		if (m_instance == this)
		{
			m_instance = null;
		}
	}
}
