using System;
using System.Collections.Generic;
using System.Linq;
using Fentera.Data;
using UnityEngine;

/// <summary>
/// One cell of the map that holds a stack of cards and the spices placed on it. It knows its grid
/// position, the categories of card it takes, whether it lies out of the visibility range, and
/// whether the player can move to it from the slot they stand on.
/// </summary>
public class MapLayoutSlot : CardContainer
{
	/// <summary>
	/// The kinds of card a slot takes. Transition slots may hold the level's exit; Unmarked slots
	/// take only cards without a dealer mark.
	/// </summary>
	[Flags]
	public enum Category
	{
		Encounter = 1 << 0,
		Transition = 1 << 1,
		Unmarked = 1 << 2,
		Quest = 1 << 3,
	}

	/// <summary>
	/// How far from the slot's centre the spices stand when it holds more than one.
	/// </summary>
	[SerializeField]
	private float m_spiceSpacing = 0.08f;

	private Vector2 m_gridPosition;
	private Category m_allowedCategories;
	private MapSlotData m_prefillData;
	private SimplePathNode m_simplePathNode;
	private List<Spice> m_spices = new List<Spice>();

	/// <summary>
	/// The visibility set by the layout, and the one last shown.
	/// </summary>
	private bool m_hidden;
	private bool m_shownHidden;

	/// <summary>
	/// Working value for searches over the slots (path distances).
	/// </summary>
	public int scratchDistance;

	public event Action<Card> CardReleasedEvent;

	/// <summary>
	/// Raised with the new visibility (true when shown) when UpdateVisibility changes it.
	/// </summary>
	public event Action<bool> OnSlotVisibilityChangeEvent;

	public Vector2 GridPosition { get { return m_gridPosition; } }

	public Category AllowedCategories { get { return m_allowedCategories; } }

	/// <summary>
	/// The slot's data from its layout definition, whose cards are dealt to it when the map is
	/// filled. Null on a slot restored from a save.
	/// </summary>
	public MapSlotData PrefillData { get { return m_prefillData; } }

	public SimplePathNode SimplePathNode { get { return m_simplePathNode; } }

	public List<Spice> Spices { get { return m_spices; } }

	/// <summary>
	/// Out of the visibility range. Setting it only marks the slot; UpdateVisibility shows it.
	/// </summary>
	public bool Hidden
	{
		get { return m_hidden; }
		set { m_hidden = value; }
	}

	/// <summary>
	/// True when there is no encounter left to play here: the top card is not an encounter card,
	/// or it is a complete one.
	/// </summary>
	public bool IsComplete
	{
		get
		{
			EncounterCard encounter = TopCard as EncounterCard;
			return encounter == null || encounter.Complete;
		}
	}

	/// <summary>
	/// A spice that stops the player stands on this slot.
	/// </summary>
	public bool SpiceBlocked
	{
		get { return m_spices.Any(s => s.BlocksPlayer); }
	}

	/// <summary>
	/// The player can step here: it is one step along an actionable path from the slot last
	/// selected on the map.
	/// </summary>
	public bool CanMoveTo
	{
		get
		{
			Map map = Map.Instance;
			MapLayoutSlot current = map.LastSelectedSlot;
			if (current == null || current == this)
			{
				return false;
			}

			SimplePath path = map.FindActionablePath(current.SimplePathNode, SimplePathNode);
			return path.Successful && path.Distance == 1;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		m_simplePathNode = GetComponent<SimplePathNode>();
	}

	/// <summary>
	/// Places the slot on its grid cell. a_prefillData holds the cards to deal to it when the map
	/// is filled; it is null for a slot whose cards are already made.
	/// </summary>
	public void Init(int a_x, int a_y, Category a_allowedCategories, MapSlotData a_prefillData)
	{
		m_gridPosition = new Vector2(a_x, a_y);
		m_allowedCategories = a_allowedCategories;
		m_prefillData = a_prefillData;

		if (m_simplePathNode != null)
		{
			m_simplePathNode.GridPosition = m_gridPosition;
		}
	}

	/// <summary>
	/// Starts the slot hidden or shown at once, as it was saved; its cards and spices are made
	/// afterwards and come in that state.
	/// </summary>
	public void InitVisibility(bool a_hidden)
	{
		m_hidden = a_hidden;
		m_shownHidden = a_hidden;
		if (a_hidden)
		{
			Hide();
		}
	}

	public bool InColumn(float a_x)
	{
		return Mathf.RoundToInt(m_gridPosition.x) == Mathf.RoundToInt(a_x);
	}

	public bool InRow(float a_y)
	{
		return Mathf.RoundToInt(m_gridPosition.y) == Mathf.RoundToInt(a_y);
	}

	public bool IsAt(Vector2 a_gridPosition)
	{
		return InColumn(a_gridPosition.x) && InRow(a_gridPosition.y);
	}

	/// <summary>
	/// Lets the player select the slot only when they can move to it.
	/// </summary>
	public void UpdateSlot()
	{
		if (Selectable != null)
		{
			Selectable.IsSelectable = CanMoveTo;
		}
	}

	/// <summary>
	/// Shows or hides the cards and spices as Hidden says. Returns true when it changed them (or
	/// a_force makes it apply again); listeners hear of the change.
	/// </summary>
	public bool UpdateVisibility(bool a_force)
	{
		if (!a_force && m_hidden == m_shownHidden)
		{
			return false;
		}

		bool wasHidden = m_shownHidden;
		m_shownHidden = m_hidden;

		if (m_hidden)
		{
			Hide();
		}
		else
		{
			Show();
		}

		// Spices count their hides (and keep the count in their save), so they are only told
		// when the shown state really changes.
		if (wasHidden != m_hidden)
		{
			for (int i = 0; i < m_spices.Count; i++)
			{
				if (m_hidden)
				{
					m_spices[i].Hide();
				}
				else
				{
					m_spices[i].Show();
				}
			}
		}

		if (OnSlotVisibilityChangeEvent != null)
		{
			OnSlotVisibilityChangeEvent(!m_hidden);
		}

		return true;
	}

	/// <summary>
	/// The spices on the slot jump as its cards turn over, except those that ask not to.
	/// </summary>
	public void PlayRevealAnimation(CardManager.CardFlipData a_revealData)
	{
		for (int i = 0; i < m_spices.Count; i++)
		{
			Spice spice = m_spices[i];
			if (!spice.DontJumpOnFlip)
			{
				spice.PlayRevealAnimation(a_revealData);
			}
		}
	}

	protected override void OnCardRemoved(Card a_card)
	{
		base.OnCardRemoved(a_card);

		if (CardReleasedEvent != null)
		{
			CardReleasedEvent(a_card);
		}
	}

	#region Spices

	public void AddSpice(Spice a_spice)
	{
		if (!m_spices.Contains(a_spice))
		{
			m_spices.Add(a_spice);
		}
	}

	public void RemoveSpice(Spice a_spice)
	{
		m_spices.Remove(a_spice);
	}

	/// <summary>
	/// Hands a_spice over to a_target at once; it travels there afterwards and reports its
	/// arrival to a_target.
	/// </summary>
	public void MoveSpice(Spice a_spice, MapLayoutSlot a_target)
	{
		RemoveSpice(a_spice);
		a_target.AddSpice(a_spice);
	}

	public void OnSpiceArrived(Spice a_spice)
	{
		a_spice.transform.parent = transform;
	}

	/// <summary>
	/// Destroys every spice here that is of a_spicePrefab's kind.
	/// </summary>
	public void DestroySpices(Spice a_spicePrefab)
	{
		List<Spice> spices = m_spices.Where(s => s.Id == a_spicePrefab.Id).ToList();
		for (int i = 0; i < spices.Count; i++)
		{
			spices[i].Destroy();
		}
	}

	/// <summary>
	/// Where a_spice stands: the slot's centre when it is alone, else its place on a small circle
	/// around the centre, in the order the spices came.
	/// </summary>
	public Vector3 GetSpiceWorldPosition(Spice a_spice)
	{
		int count = m_spices.Count;
		int index = m_spices.IndexOf(a_spice);
		if (count <= 1 || index < 0)
		{
			return transform.position;
		}

		float angle = (Mathf.PI * 2f * index) / count;
		Vector3 offset = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * m_spiceSpacing;
		return transform.position + transform.rotation * offset;
	}

	/// <summary>
	/// The spices here that fire at a_trigger and are still to be applied, leaving out those
	/// already engaged.
	/// </summary>
	public List<Spice> GetSpices(Spice.ActivationTriggerType a_trigger, List<Spice> a_engagedSpices)
	{
		return m_spices.Where(s => s.ActivationTrigger == a_trigger && !s.Complete && !a_engagedSpices.Contains(s)).ToList();
	}

	/// <summary>
	/// Applies a_spices one after another, each marked as engaged first. If the player dies on
	/// the way, a_onFail runs once the run has ended and no further spice is applied. Otherwise
	/// a_onApply is told whether to go on: not when one of the spices stops the player.
	/// </summary>
	public void ApplySpices(List<Spice> a_spices, Action<bool> a_onApply, Action a_onFail, List<Spice> a_engagedSpices)
	{
		ApplySpice(new List<Spice>(a_spices), 0, false, a_onApply, a_onFail, a_engagedSpices);
	}

	void ApplySpice(List<Spice> a_spices, int a_index, bool a_blocked, Action<bool> a_onApply, Action a_onFail, List<Spice> a_engagedSpices)
	{
		if (a_index >= a_spices.Count)
		{
			a_onApply(!a_blocked);
			return;
		}

		Spice spice = a_spices[a_index];
		a_engagedSpices.Add(spice);
		bool blocked = a_blocked || spice.BlocksPlayer;

		spice.Apply(() =>
		{
			if (Player.Instance.TryEndRun(PlayerDeathType.Wounds, a_onFail))
			{
				return;
			}

			ApplySpice(a_spices, a_index + 1, blocked, a_onApply, a_onFail, a_engagedSpices);
		});
	}

	#endregion
}
