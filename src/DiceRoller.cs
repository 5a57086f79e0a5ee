using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dice of a dice roll. The dice are gathered, thrown (each die in use lands on a random
/// face) and, once settled, their upward faces are added up for the result. Between throws the
/// player can mark dice to throw again, or the roller waits on another selectable.
/// </summary>
public class DiceRoller : MonoBehaviour
{
	public enum State
	{
		Idle,
		Gathering,
		Ready,
		Rolling,
		Marking,
		Waiting,
		Return,
	}

	/// <summary>
	/// The turns that bring each of a die's six faces (+y, -y, +x, -x, +z, -z) to the top.
	/// </summary>
	private static readonly Vector3[] k_faceUpRotations =
	{
		new Vector3(0f, 0f, 0f),
		new Vector3(180f, 0f, 0f),
		new Vector3(0f, 0f, 90f),
		new Vector3(0f, 0f, -90f),
		new Vector3(-90f, 0f, 0f),
		new Vector3(90f, 0f, 0f),
	};

	[SerializeField]
	private Die m_diePrefab;

	/// <summary>
	/// Where the dice wait before a throw, and where they go back to.
	/// </summary>
	[SerializeField]
	private Transform m_gatherPoint;

	/// <summary>
	/// The middle of the area the dice land in.
	/// </summary>
	[SerializeField]
	private Transform m_rollArea;

	[SerializeField]
	private Vector2 m_rollAreaSize = new Vector2(0.6f, 0.3f);

	/// <summary>
	/// Where the settled dice are lined up.
	/// </summary>
	[SerializeField]
	private Transform m_alignPoint;

	[SerializeField]
	private float m_dieSpacing = 0.08f;

	[SerializeField]
	private float m_gatherDuration = 0.5f;

	[SerializeField]
	private float m_settleDuration = 1.5f;

	[SerializeField]
	private float m_bounceThreshold = 0.5f;

	private List<Die> m_activeDice = new List<Die>();
	private State m_state = State.Idle;
	private UISelectableGroup m_selectableGroup;
	private UISelectable m_waitingSelectable;

	public event Action<State> OnSetState;

	/// <summary>
	/// Raised whenever the player marks or unmarks a die.
	/// </summary>
	public event Action<DiceRoller> OnMarkingsUpdated;

	public List<Die> ActiveDice { get { return m_activeDice; } }

	/// <summary>
	/// The physics bounce threshold used while the dice roll.
	/// </summary>
	public float BounceThreshold { get { return m_bounceThreshold; } }

	public UISelectableGroup SelectableGroup { get { return m_selectableGroup; } }

	/// <summary>
	/// The selectable the roller waits on in the Waiting state.
	/// </summary>
	public UISelectable WaitingSelectable
	{
		get { return m_waitingSelectable; }
		set { m_waitingSelectable = value; }
	}

	void Awake()
	{
		m_selectableGroup = GetComponent<UISelectableGroup>();
	}

	/// <summary>
	/// Starts a roll with a_count dice waiting at the gather point.
	/// </summary>
	public void Init(int a_count)
	{
		Clear();
		for (int i = 0; i < a_count; i++)
		{
			AddDieToGather();
		}
	}

	/// <summary>
	/// Adds one die to the roll, waiting at the gather point to be thrown.
	/// </summary>
	public void AddDieToGather()
	{
		Die die = Instantiate(m_diePrefab);
		die.transform.parent = transform;
		die.transform.position = GetGatherPosition(m_activeDice.Count);
		die.transform.rotation = Quaternion.identity;
		die.Use = true;
		m_activeDice.Add(die);

		UISelectable selectable = die.GetComponent<UISelectable>();
		if (selectable != null)
		{
			m_selectableGroup.Add(selectable);
			selectable.SelectAction = s => ToggleMark(die);
		}
	}

	/// <summary>
	/// Takes the last die out of the roll.
	/// </summary>
	public void RemoveDie()
	{
		if (m_activeDice.Count == 0)
		{
			return;
		}

		Die die = m_activeDice[m_activeDice.Count - 1];
		m_activeDice.RemoveAt(m_activeDice.Count - 1);
		DestroyDie(die);
	}

	/// <summary>
	/// Takes every die out of the roll.
	/// </summary>
	public void Clear()
	{
		for (int i = 0; i < m_activeDice.Count; i++)
		{
			DestroyDie(m_activeDice[i]);
		}
		m_activeDice.Clear();
		SetState(State.Idle);
	}

	/// <summary>
	/// Gathers the dice in use; the roller is Ready once they are in hand.
	/// </summary>
	public void StartDice()
	{
		StartCoroutine(Gather());
	}

	IEnumerator Gather()
	{
		SetState(State.Gathering);

		int index = 0;
		for (int i = 0; i < m_activeDice.Count; i++)
		{
			if (m_activeDice[i].Use)
			{
				m_activeDice[i].transform.position = GetGatherPosition(index++);
			}
		}

		yield return new WaitForSeconds(m_gatherDuration);
		SetReady();
	}

	/// <summary>
	/// Throws the dice in use: each lands somewhere in the roll area on a random face. Once they
	/// have settled, a_callback gets the total of every die's upward face.
	/// </summary>
	public void RollDice(Action<int> a_callback)
	{
		StartCoroutine(Roll(a_callback));
	}

	IEnumerator Roll(Action<int> a_callback)
	{
		SetState(State.Rolling);

		for (int i = 0; i < m_activeDice.Count; i++)
		{
			Die die = m_activeDice[i];
			if (die.Use)
			{
				Vector3 faceUp = k_faceUpRotations[UnityEngine.Random.Range(0, k_faceUpRotations.Length)];
				Quaternion yaw = Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f);
				die.transform.rotation = yaw * Quaternion.Euler(faceUp);

				Vector3 offset = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f) * m_rollAreaSize.x, 0f, UnityEngine.Random.Range(-0.5f, 0.5f) * m_rollAreaSize.y);
				die.transform.position = m_rollArea.position + m_rollArea.rotation * offset;
			}
		}

		yield return new WaitForSeconds(m_settleDuration);

		int total = 0;
		for (int i = 0; i < m_activeDice.Count; i++)
		{
			total += m_activeDice[i].GetSideValue(Vector3.up);
		}

		a_callback(total);
	}

	/// <summary>
	/// Lines the dice up at the align point, keeping the face each shows.
	/// </summary>
	public void Align()
	{
		for (int i = 0; i < m_activeDice.Count; i++)
		{
			float x = (i - (m_activeDice.Count - 1) * 0.5f) * m_dieSpacing;
			m_activeDice[i].transform.position = m_alignPoint.position + m_alignPoint.right * x;
		}
	}

	/// <summary>
	/// The player marks the dice to throw again: selecting a die marks or unmarks it.
	/// </summary>
	public void SetMarking()
	{
		SetState(State.Marking);
	}

	/// <summary>
	/// The roller waits on WaitingSelectable rather than on the player's marks.
	/// </summary>
	public void SetWaiting()
	{
		SetState(State.Waiting);
		if (m_waitingSelectable != null)
		{
			m_selectableGroup.DefaultSelectable = m_waitingSelectable;
		}
	}

	public void SetReady()
	{
		SetState(State.Ready);
	}

	/// <summary>
	/// The dice go back to the gather point.
	/// </summary>
	public void SetReturn()
	{
		SetState(State.Return);
		for (int i = 0; i < m_activeDice.Count; i++)
		{
			m_activeDice[i].transform.position = GetGatherPosition(i);
		}
	}

	void ToggleMark(Die a_die)
	{
		if (m_state != State.Marking)
		{
			return;
		}

		a_die.Marked = !a_die.Marked;
		if (OnMarkingsUpdated != null)
		{
			OnMarkingsUpdated(this);
		}
	}

	void SetState(State a_state)
	{
		m_state = a_state;
		if (OnSetState != null)
		{
			OnSetState(a_state);
		}
	}

	void DestroyDie(Die a_die)
	{
		UISelectable selectable = a_die.GetComponent<UISelectable>();
		if (selectable != null)
		{
			m_selectableGroup.Remove(selectable);
		}
		Destroy(a_die.gameObject);
	}

	Vector3 GetGatherPosition(int a_index)
	{
		return m_gatherPoint.position + m_gatherPoint.right * (a_index * m_dieSpacing);
	}
}
