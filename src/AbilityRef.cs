using UnityEngine;

/// <summary>
/// The ability of a weapon, on the prefab of its equipment ref: the attacks it takes to charge and
/// its cooldown.
/// </summary>
public class AbilityRef : MonoBehaviour
{
	[SerializeField]
	private int m_attackCounterTarget;

	[SerializeField]
	private float m_cooldown;

	public int AttackCounterTarget
	{
		get { return m_attackCounterTarget; }
	}

	public float Cooldown
	{
		get { return m_cooldown; }
	}
}
