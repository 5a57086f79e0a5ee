/*
 * Spawns one wraith at Start and completes when it is destroyed, while reanimation puts it back in
 * play. The destruction and reanimation handlers swap their subscriptions so the wraith is tracked
 * once per life. Reanimating clears IsComplete, so the spawner counts as active again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AISpawnerWraith : AISpawner
{
	//--------------------------------------------------------------
	[SerializeField]
	private Template m_wraith;
	
	private List<AI> m_ai = new List<AI>();
	
	//--------------------------------------------------------------
	override public int Count { get { return 1; } }
	override public IEnumerable<AI> AI { get { return m_ai; } }
	
	override public IEnumerable<Template> AllTemplates
	{
		get
		{
			// An unassigned template yields nothing instead of a null entry.
			if (m_wraith != null)
			{
				yield return m_wraith;
			}
		}
	}
	
	//--------------------------------------------------------------
	void Start()
	{
		AI ai = Spawn(m_wraith, false);
		Destroyable d = ai.GetComponent<Destroyable>();
		d.OnDestroyed += OnWraithAIDestroyed;
		d.OnReanimated += OnWraithAIReanimated;
		m_ai.Add(ai);
	}
	
	public override void Preload()
	{
		base.Preload();
		PreloadMultiple(m_wraith);
	}
	
	//--------------------------------------------------------------
	void OnWraithAIDestroyed(Destroyable a_destroyable, ICombatEffectContainer a_container)
	{
		// Destroyed is unhooked here and hooked again only by the reanimation handler.
		a_destroyable.OnDestroyed -= OnWraithAIDestroyed;
		m_ai.Remove(a_destroyable.GetComponent<AI>());
		
		if (m_ai.Count == 0)
		{
			Complete(a_destroyable.gameObject, a_container);
		}
	}
	
	//--------------------------------------------------------------
	void OnWraithAIReanimated(Destroyable a_destroyable)
	{
		a_destroyable.OnDestroyed += OnWraithAIDestroyed;
		a_destroyable.OnReanimated -= OnWraithAIReanimated;
		
		AI ai = a_destroyable.GetComponent<AI>();
		m_ai.Add(ai);
		
		IsComplete = false;
	}
}
