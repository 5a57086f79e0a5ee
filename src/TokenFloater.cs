using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gathers collected tokens in a ring above the table and activates them one after another.
/// While it works through them, the player's selection is blocked.
/// </summary>
public class TokenFloater : MonoBehaviour
{
	[SerializeField] private UISelectable m_selectable;
	[SerializeField] private float m_radius = 1f;
	[SerializeField] private float m_travelTime = 0.5f;

	private readonly List<Token> m_tokens = new List<Token>();
	private int m_cachedTokenCount;
	private Token m_activeToken;

	/// <summary>
	/// The tokens still waiting to be activated.
	/// </summary>
	public List<Token> Tokens
	{
		get { return m_tokens; }
	}

	/// <summary>
	/// How many tokens the ring is laid out for.
	/// </summary>
	public int CachedTokenCount
	{
		set { m_cachedTokenCount = value; }
	}

	public void BlockSelection()
	{
		UISelection.BlockSelection(m_selectable);
	}

	/// <summary>
	/// Takes the token into the ring, at the next free place of CachedTokenCount places.
	/// </summary>
	public void Attach(Token a_token)
	{
		int count = Mathf.Max(1, m_cachedTokenCount);
		float angle = (m_tokens.Count % count) * Mathf.PI * 2f / count;
		Vector3 place = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * m_radius;

		m_tokens.Add(a_token);
		a_token.transform.SetParent(transform, true);
		StartCoroutine(MoveTo(a_token.transform, place));
	}

	/// <summary>
	/// Activates the next token once the one before has finished; the last one unblocks the
	/// selection.
	/// </summary>
	public void SelectNextToken()
	{
		if (m_activeToken != null || m_tokens.Count == 0)
		{
			return;
		}

		m_activeToken = m_tokens[0];
		m_activeToken.DoActivate(OnTokenActivated);
	}

	private void OnTokenActivated(Token a_token)
	{
		m_tokens.Remove(a_token);
		m_activeToken = null;
		if (m_tokens.Count == 0)
		{
			UISelection.UnlockGroup(m_selectable);
		}
	}

	private System.Collections.IEnumerator MoveTo(Transform a_token, Vector3 a_localPosition)
	{
		Vector3 start = a_token.localPosition;
		float time = 0f;
		while (time < m_travelTime && a_token != null)
		{
			a_token.localPosition = Vector3.Lerp(start, a_localPosition, time / m_travelTime);
			time += Time.deltaTime;
			yield return null;
		}
		if (a_token != null)
		{
			a_token.localPosition = a_localPosition;
		}
	}
}
