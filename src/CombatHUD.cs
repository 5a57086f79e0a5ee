using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fight's heads-up display: a boss health bar and a row of health bars for the other
/// combatants that show one (AIRef.ShowHealthBar). It comes in when a fight's transition in is
/// complete, or when called for.
/// </summary>
public class CombatHUD : MonoBehaviour
{
	[SerializeField] private GameObject m_root;
	[SerializeField] private HealthBar m_bossHealthBar;
	[SerializeField] private HealthBar[] m_healthBars = new HealthBar[0];

	private bool m_isShowing;

	public bool IsShowing { get { return m_isShowing; } }

	private void OnEnable()
	{
		CombatEncounter.OnTransitionInComplete += OnTransitionInComplete;
	}

	private void OnDisable()
	{
		CombatEncounter.OnTransitionInComplete -= OnTransitionInComplete;
	}

	/// <summary>
	/// Shows the HUD for the fight: the bars are given to the fight's combatants with health bars,
	/// the boss to the boss bar and the others in order.
	/// </summary>
	public void ManualTransitionIn(CombatEncounter a_encounter)
	{
		m_isShowing = true;
		m_root.SetActive(true);

		int slot = 0;
		List<AI> ais = a_encounter.AIWithHealthBars;
		for (int i = 0; i < ais.Count; i++)
		{
			AI ai = ais[i];
			if (ai == null)
			{
				continue;
			}

			HealthBar bar = null;
			if (ai.Ref != null && ai.Ref.Boss && m_bossHealthBar != null && m_bossHealthBar.Target == null)
			{
				bar = m_bossHealthBar;
			}
			else if (slot < m_healthBars.Length)
			{
				bar = m_healthBars[slot++];
			}

			if (bar != null)
			{
				bar.Target = ai.GetComponent<Destroyable>();
				ai.HealthBar = bar;
			}
		}
	}

	public void Hide()
	{
		m_isShowing = false;
		m_root.SetActive(false);

		if (m_bossHealthBar != null)
		{
			m_bossHealthBar.Target = null;
		}
		for (int i = 0; i < m_healthBars.Length; i++)
		{
			m_healthBars[i].Target = null;
		}
	}

	public void SetBossHealthBarVisible(bool a_visible)
	{
		if (m_bossHealthBar != null)
		{
			m_bossHealthBar.gameObject.SetActive(a_visible);
		}
	}

	public void SetHealthBarVisible(int a_index, bool a_visible)
	{
		if (a_index >= 0 && a_index < m_healthBars.Length)
		{
			m_healthBars[a_index].gameObject.SetActive(a_visible);
		}
	}

	private void OnTransitionInComplete(CombatEncounter a_encounter)
	{
		if (!m_isShowing)
		{
			ManualTransitionIn(a_encounter);
		}
	}
}
