using UnityEngine;

/// <summary>
/// On the broken version of a breakable: the pieces that fly off when it breaks.
/// </summary>
public class BreakableDefinition : MonoBehaviour
{
	[SerializeField] private Transform[] m_breakableImpulseBodies = new Transform[0];

	public Transform[] GetBreakableImpulseBodies()
	{
		return m_breakableImpulseBodies;
	}
}
