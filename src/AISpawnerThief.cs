/*
 * Spawns thieves from its templates one at a time on a coroutine, and completes once every spawned
 * thief has been destroyed or has escaped. Start launches the coroutine. Each instance is hooked
 * to both its destroyed and escape events. Whichever event fires first unhooks the other, removes
 * the thief from m_ai and forwards to the public callback, then checks for completion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AISpawnerThief : AISpawner
{
	//--------------------------------------------------------------
	[SerializeField]
	private float m_delay;

	[SerializeField]
	private float m_interval;

	private List<AI>					m_ai = new List<AI>();
	private Destroyable.DestroyDelegate m_onDestroyed;
	private ThiefController.EscapeDelegate m_onEscaped;
	
	//--------------------------------------------------------------
	public override IEnumerable<AI> AI { get { return m_ai; } }
	public Destroyable.DestroyDelegate OnDestroyed { get { return m_onDestroyed; } set { m_onDestroyed = value; } }
	public ThiefController.EscapeDelegate OnEscaped { get { return m_onEscaped; } set { m_onEscaped = value; } }
	
	//--------------------------------------------------------------
	void Start()
	{
		StartCoroutine(Spawn());
	}
	
	//--------------------------------------------------------------
	void OnAIDestroyed(Destroyable a_destroyable, ICombatEffectContainer a_container)
	{
		// Both subscriptions are dropped here so a thief is counted out only once, whichever event
		// came first.
		a_destroyable.OnDestroyed -= OnAIDestroyed;

		ThiefController tc = a_destroyable.GetComponent<ThiefController>();
		tc.OnEscape -= OnAIEscape;

		m_ai.Remove(a_destroyable.GetComponent<AI>());
		
		if (m_onDestroyed != null)
		{
			m_onDestroyed(a_destroyable, a_container);
		}
		
		if (m_ai.Count == 0)
		{
			// The last thief's object and the container that destroyed it are passed on to
			// Complete.
			Complete(a_destroyable.gameObject, a_container);
		}
	}

	void OnAIEscape(ThiefController a_controller)
	{
		a_controller.OnEscape -= OnAIEscape;

		Destroyable d = a_controller.GetComponent<Destroyable>();
		// Unhooking destruction stops a later destroy of the escaped thief from removing it or
		// completing a second time.
		d.OnDestroyed -= OnAIDestroyed;

		m_ai.Remove(a_controller.GetComponent<AI>());

		if (m_onEscaped != null)
		{
			m_onEscaped(a_controller);
		}

		if (m_ai.Count == 0)
		{
			// An escape has no destroyed object or effect container, so Complete receives nulls.
			Complete(null, null);
		}
	}

	//--------------------------------------------------------------
	IEnumerator Spawn()
	{
		yield return new WaitForSeconds(m_delay);

		CombatEncounter encounter = CombatEncounter.Instance;
		CombatObjectiveThief objective = encounter.GetObjective<CombatObjectiveThief>();

		for (int ii = 0; ii < m_templates.Length; ++ii)
		{
			Template t = m_templates[ii];

			bool stolen = false;
			if (objective != null)
			{
				// A thief carries stolen equipment when the objective has a stolen card or dev
				// stealing is on, and none has been assigned yet. With no thief objective it never
				// does.
				stolen = (objective.DevStealEquipment || objective.StolenEquipmentCard != null) && !objective.HasStolenEquipmentBeenAssigned;
			}

			AI ai = t.Ref.ResolveAIPrefab();
			ThiefController c = ai.GetComponent<ThiefController>();
			// The model choice is made on the prefab's controller before instancing, so the
			// spawned copy uses it.
			c.SelectModelPrefab(stolen);

			AI instance = Spawn(t, stolen);
			Destroyable d = instance.GetComponent<Destroyable>();
			d.OnDestroyed += OnAIDestroyed;

			ThiefController tc = instance.GetComponent<ThiefController>();
			tc.OnEscape += OnAIEscape;
			tc.Init();

			m_ai.Add(instance);

			// The interval also elapses after the last spawn, which ends the coroutine.
			yield return new WaitForSeconds(m_interval);
		}
	}
}
