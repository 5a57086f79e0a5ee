using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts the current challenge's props on the card table. They are made hidden; the challenge
/// shows them as it deals.
/// </summary>
public class CardTableChallengeProps : MonoBehaviour
{
	private static CardTableChallengeProps s_instance;

	private readonly List<GameObject> m_props = new List<GameObject>();

	public static CardTableChallengeProps Instance
	{
		get { return s_instance; }
	}

	private void Awake()
	{
		s_instance = this;
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	/// <summary>
	/// Replaces the props of the last challenge with those of the current one. The challenge's
	/// prop list then names the props on the table.
	/// </summary>
	public void CreateProps()
	{
		foreach (GameObject prop in m_props)
		{
			if (prop != null)
			{
				Destroy(prop);
			}
		}
		m_props.Clear();

		GameObject[] props = Challenge.Instance.ChallengeSetup.CardTableProps;
		if (props == null)
		{
			return;
		}

		for (int i = 0; i < props.Length; i++)
		{
			GameObject prop = Instantiate(props[i], transform, false);
			prop.SetActive(false);
			m_props.Add(prop);
			props[i] = prop;
		}
	}
}
