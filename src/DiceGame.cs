/*
 * Holds a dice roller and a set of side colliders, which start disabled and are switched on or off
 * together.
 */
using UnityEngine;

public class DiceGame : MonoBehaviour
{
	[SerializeField]
	private DiceRoller m_diceRoller;
	[SerializeField]
	private Collider[] m_sideColliders;

	public DiceRoller DiceRoller { get { return m_diceRoller; } }

	private void Start()
	{
		DisableSideColliders();
	}

	public void EnableSideColliders()
	{
		// An empty array makes both toggles do nothing.
		for (int i = 0; i < m_sideColliders.Length; i++)
		{
			m_sideColliders[i].enabled = true;
		}
	}

	public void DisableSideColliders()
	{
		for (int i = 0; i < m_sideColliders.Length; i++)
		{
			m_sideColliders[i].enabled = false;
		}
	}
}
