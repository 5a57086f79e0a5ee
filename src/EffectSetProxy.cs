/*
 * Initializes its serialized effect set once at Start, if one is assigned, and exposes it
 * read-only.
 */
using UnityEngine;

public class EffectSetProxy : MonoBehaviour
{
	[SerializeField]
	private EffectSet m_effectSet; public EffectSet EffectSet { get { return m_effectSet; } }

	// Use this for initialization
	void Start ()
	{
		if (m_effectSet != null)
		{
			m_effectSet.Init();
		}
	}
}
