/*
 * Holds a static reference to the most recently awoken EncounterVariables component, set to null
 * when any instance is destroyed.
 */
using UnityEngine;
using NodeCanvas.Framework;

public class EncounterVariables : MonoBehaviour
{
	private static EncounterVariables m_instance;

	public static EncounterVariables Instance
	{
		get
		{
			return m_instance;
		}
	}

	private void Awake()
	{
		m_instance = this;
	}

	private void OnDestroy()
	{
		m_instance = null;
	}
}
