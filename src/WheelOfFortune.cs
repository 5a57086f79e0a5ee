using System;
using System.Collections;
using System.Collections.Generic;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// The wheel of fortune, on the wheel spin container. Its segments are the cards dealt to it,
/// one each, spaced evenly clockwise from the pointer at the top. A spin speeds up to one turn
/// per turn duration and keeps turning until it is stopped; it then slows to rest and the segment
/// under the pointer is the result. Respins, nudges and a backwards spin are counters that the
/// wheel's listeners add to.
/// </summary>
public class WheelOfFortune : MonoBehaviour
{
	/// <summary>
	/// One segment of the wheel: the card on it and the id of the segment data it came from.
	/// </summary>
	public class CardSegment
	{
		public Card card;
		public string Id;
	}

	/// <summary>
	/// A group of segments: the cards of a blackboard list, all marked with Id.
	/// </summary>
	[Serializable]
	public class SegmentData
	{
		public string Id;
		public BBParameter<List<CardLink>> BBCards = new BBParameter<List<CardLink>>();
	}

	[Serializable]
	public class WheelData
	{
		public List<SegmentData> Segments = new List<SegmentData>();
	}

	[SerializeField]
	private WheelOfFortuneConfig m_config = new WheelOfFortuneConfig();

	/// <summary>
	/// What turns; the container itself when unset.
	/// </summary>
	[SerializeField]
	private Transform m_wheel;

	[SerializeField]
	private Dialogue m_nudgePromptDialoguePrefab;

	private CardContainer m_spinContainer;
	private UISelectableGroup m_selectableGroup;
	private List<CardSegment> m_segments = new List<CardSegment>();
	private List<ChanceCard> m_createdChanceCards = new List<ChanceCard>();
	private List<Card> m_duplicatedCards = new List<Card>();
	private List<Agent> m_replayTrackers = new List<Agent>();

	private float m_angle;
	private float m_speed;
	private bool m_stopping;
	private int m_respinsLeft;
	private int m_nudgesLeft;
	private int m_spinBackwards;
	private bool m_canPromptReplay;

	/// <summary>
	/// Raised with the segment under the pointer when the wheel comes to rest.
	/// </summary>
	public event Action<CardSegment> OnSpinComplete;

	/// <summary>
	/// Raised when a spin reaches full speed and can be stopped.
	/// </summary>
	public event Action OnSpinFullSpeed;

	public WheelOfFortuneConfig Config { get { return m_config; } }

	public CardContainer SpinContainer { get { return m_spinContainer; } }

	public UISelectableGroup SelectableGroup { get { return m_selectableGroup; } }

	public Dialogue NudgePromptDialoguePrefab { get { return m_nudgePromptDialoguePrefab; } }

	public List<CardSegment> Segments { get { return m_segments; } }

	/// <summary>
	/// The chance cards made for this wheel; they go when it is done.
	/// </summary>
	public List<ChanceCard> CreatedChanceCards { get { return m_createdChanceCards; } }

	/// <summary>
	/// The copies made of cards that stand on more than one segment; they go when it is done.
	/// </summary>
	public List<Card> DuplicatedCards { get { return m_duplicatedCards; } }

	/// <summary>
	/// The agents that granted this wheel its respins.
	/// </summary>
	public List<Agent> ReplayTrackers { get { return m_replayTrackers; } }

	public bool CanPromptReplay
	{
		get { return m_canPromptReplay; }
		set { m_canPromptReplay = value; }
	}

	public int RespinsLeft
	{
		get { return m_respinsLeft; }
		set { m_respinsLeft = value; }
	}

	public int NudgesLeft
	{
		get { return m_nudgesLeft; }
		set { m_nudgesLeft = value; }
	}

	/// <summary>
	/// The wheel turns backwards while this is above zero.
	/// </summary>
	public int SpinBackwards
	{
		get { return m_spinBackwards; }
		set { m_spinBackwards = value; }
	}

	void Awake()
	{
		m_spinContainer = GetComponent<CardContainer>();
		m_selectableGroup = GetComponent<UISelectableGroup>();
		if (m_wheel == null)
		{
			m_wheel = transform;
		}
	}

	/// <summary>
	/// Deals the wheel's cards: those of a_data's lists, in the order a_shuffleType gives, cycled
	/// round until there are at least Config.MinSegments. Chance cards are made afresh, and a card
	/// that is already on the wheel is copied.
	/// </summary>
	public void DrawCards(WheelData a_data, BBParameter<WheelSpinTask.SHUFFLE_TYPE> a_shuffleType)
	{
		m_segments.Clear();
		m_createdChanceCards.Clear();
		m_duplicatedCards.Clear();
		m_replayTrackers.Clear();
		m_respinsLeft = 0;
		m_nudgesLeft = 0;
		m_angle = 0f;
		m_speed = 0f;
		m_wheel.localRotation = Quaternion.identity;

		List<KeyValuePair<string, Card>> entries = OrderEntries(a_data, a_shuffleType.value);
		if (entries.Count == 0)
		{
			return;
		}

		int count = Mathf.Max(entries.Count, m_config.MinSegments);
		List<Card> used = new List<Card>();
		for (int i = 0; i < count; i++)
		{
			KeyValuePair<string, Card> entry = entries[i % entries.Count];
			Card card = entry.Value;

			if (card is ChanceCard)
			{
				card = Card.Create(card, m_spinContainer, false);
				m_createdChanceCards.Add((ChanceCard)card);
			}
			else if (used.Contains(card))
			{
				card = Card.Create(card, m_spinContainer, false);
				m_duplicatedCards.Add(card);
			}
			used.Add(entry.Value);

			m_segments.Add(new CardSegment { card = card, Id = entry.Key });
		}
	}

	List<KeyValuePair<string, Card>> OrderEntries(WheelData a_data, WheelSpinTask.SHUFFLE_TYPE a_shuffleType)
	{
		List<List<KeyValuePair<string, Card>>> lists = new List<List<KeyValuePair<string, Card>>>();
		foreach (SegmentData segmentData in a_data.Segments)
		{
			List<KeyValuePair<string, Card>> list = new List<KeyValuePair<string, Card>>();
			if (segmentData.BBCards != null && segmentData.BBCards.value != null)
			{
				foreach (CardLink link in segmentData.BBCards.value)
				{
					Card card = link != null ? link.Resolve() : null;
					if (card != null)
					{
						list.Add(new KeyValuePair<string, Card>(segmentData.Id, card));
					}
				}
			}
			lists.Add(list);
		}

		List<KeyValuePair<string, Card>> entries = new List<KeyValuePair<string, Card>>();
		switch (a_shuffleType)
		{
			case WheelSpinTask.SHUFFLE_TYPE.RoundRobin:
				for (int i = 0; lists.Exists(l => i < l.Count); i++)
				{
					foreach (List<KeyValuePair<string, Card>> list in lists)
					{
						if (i < list.Count)
						{
							entries.Add(list[i]);
						}
					}
				}
				break;

			case WheelSpinTask.SHUFFLE_TYPE.Random:
				lists.ForEach(l => entries.AddRange(l));
				entries.Shuffle();
				break;

			case WheelSpinTask.SHUFFLE_TYPE.ListByList:
				lists.ForEach(l => entries.AddRange(l));
				break;

			default:
				throw new NotSupportedException();
		}
		return entries;
	}

	/// <summary>
	/// Deals the segments' cards onto the wheel, one place each, and calls a_callback once every
	/// card has landed.
	/// </summary>
	public IEnumerator SpreadCards(Action a_callback)
	{
		WheelSpinLayout layout = m_spinContainer.Layout as WheelSpinLayout;
		if (layout != null)
		{
			layout.CardCapacity = m_segments.Count;
		}

		int pending = m_segments.Count;
		for (int i = 0; i < m_segments.Count; i++)
		{
			Card.Deal(m_segments[i].card, m_spinContainer, i, (c, cc) => pending--);
		}

		while (pending > 0)
		{
			yield return null;
		}

		if (a_callback != null)
		{
			a_callback();
		}
	}

	/// <summary>
	/// Spins the wheel up to one turn every a_turnDuration seconds, backwards while SpinBackwards
	/// is above zero; it keeps turning until StopSpin.
	/// </summary>
	public void StartSpin(float a_turnDuration)
	{
		StopAllCoroutines();
		StartCoroutine(Spin(a_turnDuration));
	}

	IEnumerator Spin(float a_turnDuration)
	{
		m_stopping = false;
		float fullSpeed = 360f / Mathf.Max(a_turnDuration, 0.01f) * (m_spinBackwards > 0 ? -1f : 1f);

		float time = 0f;
		while (time < m_config.SpinUpDuration)
		{
			time += Time.deltaTime;
			m_speed = fullSpeed * Mathf.Clamp01(time / m_config.SpinUpDuration);
			Turn(m_speed * Time.deltaTime);
			yield return null;
		}

		m_speed = fullSpeed;
		if (OnSpinFullSpeed != null)
		{
			OnSpinFullSpeed();
		}

		while (!m_stopping)
		{
			Turn(m_speed * Time.deltaTime);
			yield return null;
		}
	}

	/// <summary>
	/// Slows the wheel to rest over a_duration seconds, give or take a random part of
	/// a_variance, and settles it on the segment under the pointer.
	/// </summary>
	public void StopSpin(float a_duration, float a_variance)
	{
		m_stopping = true;
		StopAllCoroutines();
		float duration = Mathf.Max(a_duration + UnityEngine.Random.Range(-a_variance, a_variance), 0.01f);
		StartCoroutine(SlowDown(duration));
	}

	IEnumerator SlowDown(float a_duration)
	{
		float startSpeed = m_speed;
		float time = 0f;
		while (time < a_duration)
		{
			time += Time.deltaTime;
			m_speed = startSpeed * (1f - Mathf.Clamp01(time / a_duration));
			Turn(m_speed * Time.deltaTime);
			yield return null;
		}

		m_speed = 0f;
		yield return StartCoroutine(TurnTo(GetCurrentIndex(), m_config.GoToSegmentDuration * 0.5f));
		RaiseSpinComplete();
	}

	/// <summary>
	/// The index of the segment under the pointer.
	/// </summary>
	public int GetCurrentIndex()
	{
		int count = m_segments.Count;
		if (count == 0)
		{
			return -1;
		}

		float segmentAngle = 360f / count;
		int index = Mathf.RoundToInt(Wrap(m_angle) / segmentAngle);
		return index % count;
	}

	/// <summary>
	/// Turns the wheel the short way to a_index and reports that segment as the result.
	/// </summary>
	public void GoToSegment(int a_index)
	{
		StopAllCoroutines();
		StartCoroutine(GoTo(a_index));
	}

	IEnumerator GoTo(int a_index)
	{
		yield return StartCoroutine(TurnTo(a_index, m_config.GoToSegmentDuration));
		RaiseSpinComplete();
	}

	IEnumerator TurnTo(int a_index, float a_duration)
	{
		if (a_index < 0)
		{
			yield break;
		}

		float from = m_angle;
		float delta = Wrap(a_index * 360f / m_segments.Count - from);
		if (delta > 180f)
		{
			delta -= 360f;
		}
		float to = from + delta;
		float time = 0f;
		while (time < a_duration)
		{
			time += Time.deltaTime;
			SetAngle(Mathf.Lerp(from, to, Mathf.SmoothStep(0f, 1f, Mathf.Clamp01(time / a_duration))));
			yield return null;
		}
		SetAngle(to);
	}

	void RaiseSpinComplete()
	{
		int index = GetCurrentIndex();
		if (OnSpinComplete != null)
		{
			OnSpinComplete(index >= 0 ? m_segments[index] : null);
		}
	}

	/// <summary>
	/// a_angle brought into [0, 360).
	/// </summary>
	static float Wrap(float a_angle)
	{
		return ((a_angle % 360f) + 360f) % 360f;
	}

	void Turn(float a_degrees)
	{
		SetAngle(m_angle + a_degrees);
	}

	/// <summary>
	/// At angle a the segment a / (360 / count) clockwise from the top stands under the pointer.
	/// </summary>
	void SetAngle(float a_angle)
	{
		m_angle = a_angle;
		m_wheel.localRotation = Quaternion.Euler(0f, 0f, m_angle);
	}
}
