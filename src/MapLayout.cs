using System.Collections.Generic;
using System.Linq;
using Fentera.Data;
using UnityEngine;

/// <summary>
/// The map of one dungeon level: a grid of cells, some of them holding a slot, with wall places
/// between neighbouring cells. Grid y grows downward (towards -z), and the grid is centred on the
/// layout's transform.
/// </summary>
public class MapLayout : MonoBehaviour
{
	/// <summary>
	/// The distance between the centres of neighbouring cells, across (x) and down (y).
	/// </summary>
	[SerializeField]
	private Vector2 m_cellSize = new Vector2(1.2f, 1.6f);

	private int m_gridWidth;
	private int m_gridHeight;
	private List<MapLayoutSlot> m_slots = new List<MapLayoutSlot>();
	private MapLayoutSlot m_entry;
	private MapLayoutSlot m_exitSlot;
	private List<MapLayoutMapWall> m_horizontalWalls = new List<MapLayoutMapWall>();
	private List<MapLayoutMapWall> m_verticalWalls = new List<MapLayoutMapWall>();
	private List<MapLayoutSlot> m_visibilityIgnoreSlots = new List<MapLayoutSlot>();
	private bool m_loaded;

	public int GridWidth { get { return m_gridWidth; } }
	public int GridHeight { get { return m_gridHeight; } }

	public List<MapLayoutSlot> Slots { get { return m_slots; } }

	/// <summary>
	/// The slot the player enters the level on.
	/// </summary>
	public MapLayoutSlot Entry { get { return m_entry; } }

	public MapLayoutSlot ExitSlot
	{
		get { return m_exitSlot; }
		set { m_exitSlot = value; }
	}

	/// <summary>
	/// The slots the player can act on: those holding cards.
	/// </summary>
	public List<MapLayoutSlot> ActionableSlots
	{
		get { return m_slots.Where(s => s.Cards.Count > 0).ToList(); }
	}

	/// <summary>
	/// Slots that are shown whatever the visibility range.
	/// </summary>
	public List<MapLayoutSlot> VisibilityIgnoreSlots { get { return m_visibilityIgnoreSlots; } }

	/// <summary>
	/// Builds the slots and walls of a_layoutData. With a_instantiateCards the saved cards and
	/// spices are made on their slots and each slot keeps its saved visibility (a saved map);
	/// otherwise the slots keep their data as prefill for Map.FillLayout and the spices of the
	/// definition are made new. a_mapData, when given, names the exit slot.
	/// </summary>
	public void Load(MapLayoutData a_layoutData, MapData a_mapData, bool a_instantiateCards)
	{
		m_gridWidth = a_layoutData.GridWidth;
		m_gridHeight = a_layoutData.GridHeight;

		for (int i = 0; i < a_layoutData.SlotData.Length; i++)
		{
			MapSlotData slotData = a_layoutData.SlotData[i];
			MapLayoutSlot slot = CreateSlot(slotData.X, slotData.Y, slotData.AllowedCategories, a_instantiateCards ? null : slotData);

			if (a_instantiateCards)
			{
				slot.InitVisibility(slotData.Hidden);
				for (int c = 0; c < slotData.CardData.Count; c++)
				{
					Card.Create(slotData.CardData[c], slot, true);
				}
			}

			for (int s = 0; s < slotData.SpiceData.Count; s++)
			{
				SpiceData spiceData = slotData.SpiceData[s];
				Spice spicePrefab = AssetManager.Instance.Spices.GetById(spiceData.Id);
				if (spicePrefab != null)
				{
					Spice.Create(spicePrefab, slot, spiceData);
				}
			}
		}

		m_entry = GetSlot(this, a_layoutData.EntrySlotIndex);
		if (a_mapData != null)
		{
			m_exitSlot = GetSlot(this, a_mapData.ExitSlotIndex);
		}

		CreateWalls(m_horizontalWalls, MapWall.Direction.Horizontal, m_gridWidth * (m_gridHeight - 1), a_layoutData.HorizontalWallData, !a_instantiateCards);
		CreateWalls(m_verticalWalls, MapWall.Direction.Vertical, (m_gridWidth - 1) * m_gridHeight, a_layoutData.VerticalWallData, !a_instantiateCards);

		m_loaded = true;
	}

	/// <summary>
	/// The layout as it stands now: its slots with their cards and spices, and its walls.
	/// </summary>
	public MapLayoutData Save()
	{
		MapLayoutData data = new MapLayoutData();
		data.GridWidth = m_gridWidth;
		data.GridHeight = m_gridHeight;
		data.EntrySlotIndex = GetSlotIndex(this, m_entry);
		data.SlotData = m_slots.Select(s => SaveSlot(s)).ToArray();
		data.HorizontalWallData = m_horizontalWalls.Select(w => w.SaveMapWallData()).ToArray();
		data.VerticalWallData = m_verticalWalls.Select(w => w.SaveMapWallData()).ToArray();
		return data;
	}

	MapSlotData SaveSlot(MapLayoutSlot a_slot)
	{
		MapSlotData data = new MapSlotData();
		data.X = Mathf.RoundToInt(a_slot.GridPosition.x);
		data.Y = Mathf.RoundToInt(a_slot.GridPosition.y);
		data.AllowedCategories = a_slot.AllowedCategories;
		data.Hidden = a_slot.Hidden;
		data.CardData = a_slot.Save();
		data.SpiceData = a_slot.Spices.Select(s => s.Save()).ToList();
		return data;
	}

	/// <summary>
	/// Adds a slot on the cell (a_x, a_y) that takes the categories of a_data and keeps it as
	/// prefill. A slot added to a loaded layout joins its walls and the map's paths at once.
	/// </summary>
	public MapLayoutSlot CreateSlot(int a_x, int a_y, MapSlotData a_data)
	{
		MapLayoutSlot slot = CreateSlot(a_x, a_y, a_data.AllowedCategories, a_data);

		if (m_loaded)
		{
			// The walls on the four sides of the cell.
			AddWallNeighbour(m_horizontalWalls, a_y - 1 >= 0 ? a_x + (a_y - 1) * m_gridWidth : -1, slot);
			AddWallNeighbour(m_horizontalWalls, a_y < m_gridHeight - 1 ? a_x + a_y * m_gridWidth : -1, slot);
			AddWallNeighbour(m_verticalWalls, a_x - 1 >= 0 ? (a_x - 1) + a_y * (m_gridWidth - 1) : -1, slot);
			AddWallNeighbour(m_verticalWalls, a_x < m_gridWidth - 1 ? a_x + a_y * (m_gridWidth - 1) : -1, slot);

			Map.Instance.RefreshPathfinderNodes();
		}

		return slot;
	}

	MapLayoutSlot CreateSlot(int a_x, int a_y, MapLayoutSlot.Category a_allowedCategories, MapSlotData a_prefillData)
	{
		MapLayoutSlot slot = Instantiate(Map.Instance.MapLayoutSlotPrefab);
		slot.transform.parent = transform;
		slot.transform.localPosition = GetCellPosition(a_x, a_y);
		slot.transform.localRotation = Quaternion.identity;
		slot.transform.localScale = Vector3.one;
		slot.Init(a_x, a_y, a_allowedCategories, a_prefillData);

		m_slots.Add(slot);
		return slot;
	}

	void AddWallNeighbour(List<MapLayoutMapWall> a_walls, int a_index, MapLayoutSlot a_slot)
	{
		if (a_index >= 0 && a_index < a_walls.Count)
		{
			a_walls[a_index].AddNeighbour(a_slot);
		}
	}

	/// <summary>
	/// Makes a_count wall places, each from its saved data when there is one for it.
	/// </summary>
	void CreateWalls(List<MapLayoutMapWall> a_walls, MapWall.Direction a_direction, int a_count, MapWallData[] a_data, bool a_spawnEffect)
	{
		int rowWidth = a_direction == MapWall.Direction.Vertical ? m_gridWidth - 1 : m_gridWidth;

		for (int i = 0; i < a_count; i++)
		{
			int y = i / rowWidth;
			int x = i - y * rowWidth;

			GameObject wallObject = new GameObject(string.Format("MapWall {0} {1}", a_direction, i));
			wallObject.transform.parent = transform;
			wallObject.transform.localScale = Vector3.one;

			// A wall stands halfway between the two cells it parts, turned along the gap.
			if (a_direction == MapWall.Direction.Horizontal)
			{
				wallObject.transform.localPosition = (GetCellPosition(x, y) + GetCellPosition(x, y + 1)) * 0.5f;
				wallObject.transform.localRotation = Quaternion.identity;
			}
			else
			{
				wallObject.transform.localPosition = (GetCellPosition(x, y) + GetCellPosition(x + 1, y)) * 0.5f;
				wallObject.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
			}

			MapLayoutMapWall wall = wallObject.AddComponent<MapLayoutMapWall>();
			a_walls.Add(wall);
			wall.Init(this, i, a_direction);

			MapWallData data = (a_data != null && i < a_data.Length) ? a_data[i] : new MapWallData();
			wall.LoadMapWallData(new MapWallData(data), a_spawnEffect);
		}
	}

	Vector3 GetCellPosition(int a_x, int a_y)
	{
		float x = (a_x - (m_gridWidth - 1) * 0.5f) * m_cellSize.x;
		float z = ((m_gridHeight - 1) * 0.5f - a_y) * m_cellSize.y;
		return new Vector3(x, 0f, z);
	}

	public MapLayoutSlot GetSlot(Vector2 a_gridPosition)
	{
		for (int i = 0; i < m_slots.Count; i++)
		{
			if (m_slots[i].IsAt(a_gridPosition))
			{
				return m_slots[i];
			}
		}
		return null;
	}

	public MapLayoutSlot GetSlot(float a_x, float a_y)
	{
		return GetSlot(new Vector2(a_x, a_y));
	}

	/// <summary>
	/// The slot at a_index in a_layout's slots (the order they are saved in), or null.
	/// </summary>
	public static MapLayoutSlot GetSlot(MapLayout a_layout, int a_index)
	{
		if (a_index < 0 || a_index >= a_layout.Slots.Count)
		{
			return null;
		}
		return a_layout.Slots[a_index];
	}

	/// <summary>
	/// a_slot's index in a_layout's slots, -1 when it is not one of them.
	/// </summary>
	public static int GetSlotIndex(MapLayout a_layout, MapLayoutSlot a_slot)
	{
		return a_layout.Slots.IndexOf(a_slot);
	}

	/// <summary>
	/// Marks a_slot out of the visibility range. A slot with no cards yet is hidden at once, so
	/// the cards dealt to it arrive hidden.
	/// </summary>
	public void HideSlot(MapLayoutSlot a_slot)
	{
		a_slot.Hidden = true;
		if (a_slot.Cards.Count == 0)
		{
			a_slot.UpdateVisibility(false);
		}
	}

	/// <summary>
	/// Marks a_slot within the visibility range; an empty slot is shown at once.
	/// </summary>
	public void ShowSlot(MapLayoutSlot a_slot)
	{
		a_slot.Hidden = false;
		if (a_slot.Cards.Count == 0)
		{
			a_slot.UpdateVisibility(false);
		}
	}

	public bool CheckIgnoreVisibilityRange(MapLayoutSlot a_slot)
	{
		return m_visibilityIgnoreSlots.Contains(a_slot);
	}

	/// <summary>
	/// True when a wall stands in any wall place.
	/// </summary>
	public bool HasWalls()
	{
		return m_horizontalWalls.Any(w => w.Impassable) || m_verticalWalls.Any(w => w.Impassable);
	}

	public void DiscardWalls()
	{
		for (int i = 0; i < m_horizontalWalls.Count; i++)
		{
			m_horizontalWalls[i].Discard();
		}
		for (int i = 0; i < m_verticalWalls.Count; i++)
		{
			m_verticalWalls[i].Discard();
		}
	}
}
