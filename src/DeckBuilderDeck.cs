using System.Collections;
using UnityEngine;

/// <summary>
/// The pile on the table that shows a deck builder mode's deck. A mode that is newly unlocked
/// starts at its hidden position and slides to its place with TweenToPosition.
/// </summary>
public class DeckBuilderDeck : MonoBehaviour
{
	[SerializeField]
	private CardContainer m_container;

	/// <summary>
	/// Where the deck waits, out of view, before it is revealed.
	/// </summary>
	[SerializeField]
	private Transform m_hiddenPosition;

	[SerializeField]
	private float m_tweenDuration = 0.5f;

	private Vector3 m_position;

	private Quaternion m_rotation;

	public CardContainer Container
	{
		get
		{
			return m_container;
		}
	}

	private void Awake()
	{
		m_position = transform.localPosition;
		m_rotation = transform.localRotation;
	}

	/// <summary>
	/// Slides the deck from its hidden position to its place.
	/// </summary>
	public void TweenToPosition()
	{
		StopAllCoroutines();
		StartCoroutine(DoTweenToPosition());
	}

	private IEnumerator DoTweenToPosition()
	{
		Vector3 fromPosition = m_hiddenPosition != null ? m_hiddenPosition.localPosition : transform.localPosition;
		Quaternion fromRotation = m_hiddenPosition != null ? m_hiddenPosition.localRotation : transform.localRotation;
		float time = 0f;
		while (time < m_tweenDuration)
		{
			float t = Mathf.SmoothStep(0f, 1f, time / m_tweenDuration);
			transform.localPosition = Vector3.Lerp(fromPosition, m_position, t);
			transform.localRotation = Quaternion.Slerp(fromRotation, m_rotation, t);
			time += Time.deltaTime;
			yield return null;
		}
		transform.localPosition = m_position;
		transform.localRotation = m_rotation;
	}
}
