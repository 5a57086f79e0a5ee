using System;
using System.Collections;
using System.Collections.Generic;
using Fentera.Data;
using UnityEngine;

/// <summary>
/// The player's piece on the map. It walks from slot to slot, counting its moves on the level and
/// in the dungeon and the false steps it was made to take; each step that costs fuel eats from the
/// player's supplies and is announced as travel. When a move is over it raises OnMoveComplete with
/// the move's callback.
/// </summary>
public class PlayerCounter : MonoBehaviour
{
	/// <summary>
	/// The counter prefab of a gender.
	/// </summary>
	[Serializable]
	public class GenderCounterPrefab
	{
		public PlayerGender Gender;
		public PlayerCounter Counter;
	}

	[SerializeField] private PlayerGender m_gender;
	[SerializeField] private float m_stepDuration = 0.4f;

	private MapLayoutSlot m_currentSlot;
	private int m_levelMoveCounter;
	private int m_dungeonMoveCounter;
	private int m_falseSteps;
	private int m_falseStepCounter;
	private bool m_moving;

	/// <summary>
	/// Raised when a move ends, with the callback given for the move (which may be null).
	/// </summary>
	public event Action<Action> OnMoveComplete;

	public PlayerGender Gender
	{
		get { return m_gender; }
	}

	/// <summary>
	/// The slot the counter stands on; null while it is off the layout.
	/// </summary>
	public MapLayoutSlot CurrentSlot
	{
		get { return m_currentSlot; }
	}

	public int LevelMoveCounter
	{
		get { return m_levelMoveCounter; }
	}

	public int DungeonMoveCounter
	{
		get { return m_dungeonMoveCounter; }
	}

	/// <summary>
	/// False steps taken in the dungeon.
	/// </summary>
	public int FalseSteps
	{
		get { return m_falseSteps; }
	}

	/// <summary>
	/// False steps still to be walked off; encounters are not engaged while any remain.
	/// </summary>
	public int FalseStepCounter
	{
		get { return m_falseStepCounter; }
	}

	/// <summary>
	/// The counter's rotation; the direction it faces is its right.
	/// </summary>
	public Quaternion Facing
	{
		get { return transform.rotation; }
	}

	public void Load(MapData a_data, MapLayoutSlot a_currentSlot, MapLayoutSlot a_previousSlot)
	{
		m_levelMoveCounter = a_data.LevelMoveCounter;
		m_dungeonMoveCounter = a_data.DungeonMoveCounter;
		m_falseSteps = a_data.FalseSteps;
		m_falseStepCounter = a_data.FalseStepCounter;
		m_currentSlot = a_currentSlot;

		if (a_previousSlot != null && a_currentSlot != null)
		{
			Face(a_currentSlot.transform.position - a_previousSlot.transform.position);
		}
	}

	/// <summary>
	/// Gives a_counter this counter's place, pose and counts.
	/// </summary>
	public void Clone(ref PlayerCounter a_counter)
	{
		a_counter.transform.SetParent(transform.parent, false);
		a_counter.transform.position = transform.position;
		a_counter.transform.rotation = transform.rotation;
		a_counter.m_currentSlot = m_currentSlot;
		a_counter.m_levelMoveCounter = m_levelMoveCounter;
		a_counter.m_dungeonMoveCounter = m_dungeonMoveCounter;
		a_counter.m_falseSteps = m_falseSteps;
		a_counter.m_falseStepCounter = m_falseStepCounter;
		a_counter.SetVisible(IsVisible);
	}

	/// <summary>
	/// A new dungeon: every count starts again and the counter stands on no slot.
	/// </summary>
	public void OnDungeonReset()
	{
		m_currentSlot = null;
		m_levelMoveCounter = 0;
		m_dungeonMoveCounter = 0;
		m_falseSteps = 0;
		m_falseStepCounter = 0;
	}

	public void Show()
	{
		SetVisible(true);
	}

	public void Hide()
	{
		SetVisible(false);
	}

	/// <summary>
	/// Turns the counter so that it faces along the direction, on the table's plane.
	/// </summary>
	public void Face(Vector3 a_direction)
	{
		a_direction.y = 0f;
		if (a_direction.sqrMagnitude > 0f)
		{
			transform.rotation = Quaternion.LookRotation(a_direction) * Quaternion.Euler(0f, -90f, 0f);
		}
	}

	/// <summary>
	/// Counts steps taken. A step that a_moved the counter walks off a false step; one taken in
	/// place (a fake move) is a false step, one more to walk off.
	/// </summary>
	public void Step(int a_steps, bool a_moved)
	{
		m_levelMoveCounter += a_steps;
		m_dungeonMoveCounter += a_steps;
		if (a_moved)
		{
			m_falseStepCounter = Mathf.Max(0, m_falseStepCounter - a_steps);
		}
		else
		{
			m_falseSteps += a_steps;
			m_falseStepCounter += a_steps;
		}
	}

	/// <summary>
	/// One step's cost: the player uses up a fuel, the step is announced as travel and, unless
	/// a_ignoreCompanion, the companion takes its step too. a_callback follows once all of that
	/// has played out.
	/// </summary>
	public void TryConsumeFuel(Action a_callback, bool a_ignoreCompanion)
	{
		Player.Instance.UseFuel();

		Fentera.EventManager.Trigger<Fentera.SimpleEventOnTravel>(a =>
		{
			if (a_ignoreCompanion)
			{
				if (a_callback != null)
				{
					a_callback();
				}
				return;
			}

			Fentera.EventManager.Trigger<Fentera.SimpleEventOnAfterPlayerCompanionStep>(b =>
			{
				if (a_callback != null)
				{
					a_callback();
				}
			});
		});
	}

	/// <summary>
	/// Walks straight onto the slot.
	/// </summary>
	public void MoveTo(MapLayoutSlot a_slot, bool a_consumeFuel, Action a_callback = null)
	{
		StartCoroutine(Walk(new List<MapLayoutSlot> { a_slot }, a_consumeFuel, a_callback));
	}

	/// <summary>
	/// Walks off the layout, to a place on the table.
	/// </summary>
	public void MoveTo(Vector3 a_position, bool a_consumeFuel, Action a_callback = null)
	{
		StartCoroutine(WalkOff(a_position, a_consumeFuel, a_callback));
	}

	/// <summary>
	/// Walks slot by slot along the path from the current slot to a_slot (straight there when
	/// there is no path).
	/// </summary>
	public void TravelTo(MapLayoutSlot a_slot, bool a_consumeFuel, Action a_callback)
	{
		List<MapLayoutSlot> route = new List<MapLayoutSlot>();
		if (m_currentSlot != null && Map.Instance != null)
		{
			SimplePath.SearchData searchData = new SimplePath.SearchData();
			searchData.Origin = m_currentSlot.SimplePathNode;
			searchData.Target = a_slot.SimplePathNode;
			SimplePath path = Map.Instance.PathFinder.FindPath(searchData);
			if (path.Successful)
			{
				foreach (SimplePathNode node in path.Nodes)
				{
					route.Add(node.GetComponent<MapLayoutSlot>());
				}
			}
		}
		if (route.Count == 0)
		{
			route.Add(a_slot);
		}

		StartCoroutine(Walk(route, a_consumeFuel, a_callback));
	}

	public IEnumerator WaitForMove()
	{
		while (m_moving)
		{
			yield return null;
		}
	}

	private IEnumerator Walk(List<MapLayoutSlot> a_route, bool a_consumeFuel, Action a_callback)
	{
		m_moving = true;
		foreach (MapLayoutSlot slot in a_route)
		{
			yield return StartCoroutine(StepTo(slot.transform.position));
			m_currentSlot = slot;

			if (a_consumeFuel)
			{
				Step(1, true);
				bool consumed = false;
				TryConsumeFuel(() => consumed = true, false);
				while (!consumed)
				{
					yield return null;
				}
			}
		}

		if (a_consumeFuel)
		{
			bool ended = false;
			Fentera.EventManager.Trigger<Fentera.SimpleEventOnTravelEnd>(a => ended = true);
			while (!ended)
			{
				yield return null;
			}
		}

		EndMove(a_callback);
	}

	private IEnumerator WalkOff(Vector3 a_position, bool a_consumeFuel, Action a_callback)
	{
		m_moving = true;
		yield return StartCoroutine(StepTo(a_position));
		m_currentSlot = null;
		if (a_consumeFuel)
		{
			Step(1, true);
		}
		EndMove(a_callback);
	}

	private IEnumerator StepTo(Vector3 a_position)
	{
		Vector3 start = transform.position;
		if (start != a_position)
		{
			Face(a_position - start);
		}

		float time = 0f;
		while (time < m_stepDuration)
		{
			transform.position = Vector3.Lerp(start, a_position, time / m_stepDuration);
			time += Time.deltaTime;
			yield return null;
		}
		transform.position = a_position;
	}

	private void EndMove(Action a_callback)
	{
		m_moving = false;
		if (OnMoveComplete != null)
		{
			OnMoveComplete(a_callback);
		}
		else if (a_callback != null)
		{
			a_callback();
		}
	}

	private bool IsVisible
	{
		get
		{
			Renderer counterRenderer = GetComponentInChildren<Renderer>(true);
			return counterRenderer == null || counterRenderer.enabled;
		}
	}

	private void SetVisible(bool a_visible)
	{
		foreach (Renderer counterRenderer in GetComponentsInChildren<Renderer>(true))
		{
			counterRenderer.enabled = a_visible;
		}
	}
}
