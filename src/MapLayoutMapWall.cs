/*
 * Ties a wall position between two grid slots of a map layout to an optional spawned MapWall, and
 * shows or hides it to match those slots. Init turns the index into grid coordinates, finds the
 * slot on each side and subscribes to their visibility and card events; each of those events
 * recomputes or reapplies visibility. LoadMapWallData and SaveMapWallData move the wall's state in
 * and out of MapWallData. AddWall and RemoveWall create or destroy the model, keep HasWall in the
 * stored data in step and ask the map to refresh visibility. Discard or destruction unsubscribes
 * from the slots.
 */
using UnityEngine;
using System;
using Fentera.Data;

public class MapLayoutMapWall : MonoBehaviour
{
    // prefill data for generated wall
    private MapWallData m_prefillData;
    // if current wall should be visible
    private bool m_visible;
    // visibility status to take effect after cards animation to complete if on a board
    private bool m_pendingVisibility;
    // spawned mapwall model
    private string m_wallModel;
    private MapWall m_mapWall;

    private int m_x;
    private int m_y;

    private int m_index;

    private MapWall.Direction m_direction;

    /// <summary>
    /// Holds up to two slots on either side of the wall; AddNeighbour fills SlotA first and SlotB
    /// second.
    /// </summary>
    public struct WallSlotNeighbours
    {
        public MapLayoutSlot SlotA;
        public MapLayoutSlot SlotB;
    }
    private WallSlotNeighbours m_neighbours;

    public int Index { get { return m_index; } }
    public MapWall.Direction Direction { get { return m_direction; } }
    /// <summary>
    /// Reads HasWall from the stored data. AddWall sets it only when a model was created, and
    /// RemoveWall always clears it.
    /// </summary>
    public bool Impassable { get { return m_prefillData.HasWall; } }

    public bool Visible { get { return m_visible; } }

    void OnDestroy()
    {
        // Discard may already have removed these handlers; removing a handler that is not
        // subscribed does nothing, so running both is harmless.
        ClearNeighbours();
    }

    public void Init( MapLayout a_layout, int a_index, MapWall.Direction a_direction )
    {
        m_index = a_index;
        m_direction = a_direction;

        int width = a_layout.GridWidth;

        // A row holds one fewer vertical wall than the grid width, because vertical walls sit
        // between horizontally adjacent slots. With GridWidth 5, vertical index 7 gives width 4, y
        // 1, x 3. Horizontal index 7 gives y 1, x 2.
        if ( a_direction == MapWall.Direction.Vertical )
        {
            --width;
        }

        m_y = a_index / width;
        m_x = a_index - m_y * width;

        // Must come after m_x, m_y and m_direction are set, because the neighbour lookup uses
        // them.
        InitVisibility( a_layout );
    }

    private void InitVisibility( MapLayout a_layout )
    {
        GetNeighbours( a_layout );

        UpdateVisibility();
    }

    private void ClearNeighbours()
    {
        if ( m_neighbours.SlotA != null )
        {
            m_neighbours.SlotA.OnSlotVisibilityChangeEvent -= MapLayoutSlot_OnSlotVisibilityChangeEvent;
            m_neighbours.SlotA.CardArrivedEvent -= MapLayoutSlot_CardArrivedEvent;
            m_neighbours.SlotA.CardReleasedEvent -= MapLayoutSlot_CardReleasedEvent;
        }

        if ( m_neighbours.SlotB != null )
        {
            m_neighbours.SlotB.OnSlotVisibilityChangeEvent -= MapLayoutSlot_OnSlotVisibilityChangeEvent;
            m_neighbours.SlotB.CardArrivedEvent -= MapLayoutSlot_CardArrivedEvent;
            m_neighbours.SlotB.CardReleasedEvent -= MapLayoutSlot_CardReleasedEvent;
        }
    }

    private void MapLayoutSlot_CardReleasedEvent( Card a_card )
    {
        // Reapplies the value last stored by UpdateVisibility, undoing any direct SetVisibility
        // call made since then; passing false keeps that stored value.
        SetVisibility( m_pendingVisibility, false );
    }

    private void MapLayoutSlot_CardArrivedEvent( Card a_card )
    {
        SetVisibility( m_pendingVisibility, false );
    }

    private void MapLayoutSlot_OnSlotVisibilityChangeEvent( bool a_visible )
    {
        UpdateVisibility();
    }

    /// <summary>
    /// The flag and the GameObject's active state are both set from the data here, so later calls
    /// to SetVisibility, which do nothing while the value already matches, stay consistent.
    /// </summary>
    public void LoadMapWallData( MapWallData a_data, bool a_spawnEffect )
    {
        m_prefillData = a_data;
        m_visible = a_data.Visible;
        gameObject.SetActive( m_visible );
        m_wallModel = a_data.WallModel;

        // The model is created only when the data marks the spot as blocked. An unblocked entry
        // still keeps its model name for saving.
        if ( a_data.HasWall )
        {
            AddWall( a_data.WallModel, a_spawnEffect );
        }
    }

    public MapWallData SaveMapWallData()
    {
        // Starts from a copy of the loaded data so its other fields survive, then overwrites the
        // two values this object changes at runtime.
        MapWallData data = new MapWallData( m_prefillData );
        data.Visible = m_visible;
        data.WallModel = m_wallModel;
        return data;
    }

    public void AddWall( string a_wallType, bool a_spawnAnimation )
    {
        // Allows at most one wall per spot; a second call leaves the existing model as it is and
        // skips the map refresh.
        if ( m_mapWall != null )
        {
            return;
        }

        MapWall prefab = null;

        // An empty type falls back to the current challenge's wall prefab. If neither gives a
        // prefab, HasWall and the stored model name stay as they were.
        if ( !string.IsNullOrEmpty( a_wallType ) )
        {
            MapWall loaded = AssetManager.Instance.MapWalls.GetById( a_wallType );
            prefab = MapWall.Create( loaded, transform, a_spawnAnimation );
        }
        else if ( Challenge.Instance.MapWall != null )
        {
            prefab = MapWall.Create( Challenge.Instance.MapWall, transform, a_spawnAnimation );
        }

        if ( prefab != null )
        {
            // Stores the requested type even when it is empty, so a wall built from the challenge
            // fallback saves an empty name and reloads through the same fallback.
            m_wallModel = a_wallType;
            m_prefillData.HasWall = true;
            m_mapWall = prefab;
        }

        // Runs even when no wall was created.
        Map.Instance.RefreshVisibility();
    }

    public void RemoveWall()
    {
        if ( m_mapWall != null )
        {
            m_mapWall.Destroy();
            m_mapWall = null;
        }

        // Cleared even when no model existed, so the spot always ends up passable.
        m_prefillData.HasWall = false;
        Map.Instance.RefreshVisibility();
    }

    public void Discard()
    {
        RemoveWall();

        ClearNeighbours();
    }

    public void SetVisibility( bool a_visible, bool a_setPending = false )
    {
        // The pending value is stored whether or not the active state changes below, so card
        // events can restore it later.
        if ( a_setPending )
        {
            m_pendingVisibility = a_visible;
        }

        // This early return is correct only while m_visible tracks the GameObject's active state.
        if ( m_visible == a_visible )
        {
            return;
        }

        gameObject.SetActive( a_visible );
        m_visible = a_visible;
    }

    public void UpdateVisibility()
    {
        // A missing slot counts as hidden. An edge wall with one slot follows that slot alone, and
        // a wall with no slots is hidden.
        bool slotAVisible = m_neighbours.SlotA == null ? false : m_neighbours.SlotA.Hidden == false;
        bool slotBVisible = m_neighbours.SlotB == null ? false : m_neighbours.SlotB.Hidden == false;

        SetVisibility( slotAVisible || slotBVisible, a_setPending: true );
    }

    public void AddNeighbour( MapLayoutSlot a_slot )
    {
        // A null slot is ignored, which leaves that side empty.
        if ( a_slot == null )
        {
            return;
        }

        if ( m_neighbours.SlotA == null )
        {
            m_neighbours.SlotA = a_slot;
            m_neighbours.SlotA.OnSlotVisibilityChangeEvent += MapLayoutSlot_OnSlotVisibilityChangeEvent;
            m_neighbours.SlotA.CardArrivedEvent += MapLayoutSlot_CardArrivedEvent;
            m_neighbours.SlotA.CardReleasedEvent += MapLayoutSlot_CardReleasedEvent;
        }
        else if ( m_neighbours.SlotB == null )
        {
            m_neighbours.SlotB = a_slot;
            m_neighbours.SlotB.OnSlotVisibilityChangeEvent += MapLayoutSlot_OnSlotVisibilityChangeEvent;
            m_neighbours.SlotB.CardArrivedEvent += MapLayoutSlot_CardArrivedEvent;
            m_neighbours.SlotB.CardReleasedEvent += MapLayoutSlot_CardReleasedEvent;
        }
        else
        {
            // A third slot is logged and not stored; visibility is still recomputed below.
            Debug.LogErrorFormat("Trying to add neighbour {0} to wall {3}-{4} when two are already assigned: {1} and {2}",
                                 a_slot.GridPosition,
                                 m_neighbours.SlotA.GridPosition,
                                 m_neighbours.SlotB.GridPosition,
                                 m_direction,
                                 m_index);
        }

        UpdateVisibility();
    }

    public void RemoveNeighbour( MapLayoutSlot a_slot )
    {
        // Visibility is not recomputed here, so the wall keeps its current state until the next
        // UpdateVisibility.
        if ( m_neighbours.SlotA == a_slot )
        {
            m_neighbours.SlotA.OnSlotVisibilityChangeEvent -= MapLayoutSlot_OnSlotVisibilityChangeEvent;
            m_neighbours.SlotA.CardArrivedEvent -= MapLayoutSlot_CardArrivedEvent;
            m_neighbours.SlotA.CardReleasedEvent -= MapLayoutSlot_CardReleasedEvent;
            m_neighbours.SlotA = null;
        }
        else if ( m_neighbours.SlotB == a_slot )
        {
            m_neighbours.SlotB.OnSlotVisibilityChangeEvent -= MapLayoutSlot_OnSlotVisibilityChangeEvent;
            m_neighbours.SlotB.CardArrivedEvent -= MapLayoutSlot_CardArrivedEvent;
            m_neighbours.SlotB.CardReleasedEvent -= MapLayoutSlot_CardReleasedEvent;
            m_neighbours.SlotB = null;
        }
    }

    private void GetNeighbours( MapLayout a_layout )
    {
        Vector2 neighbourA, neighbourB;

        // A horizontal wall lies between its own cell and the one at y+1, a vertical wall between
        // its own cell and the one at x+1.
        if ( m_direction == MapWall.Direction.Horizontal )
        {
            neighbourA = new Vector2(m_x, m_y);
            neighbourB = new Vector2(m_x, m_y+1);
        }
        else
        {
            neighbourA = new Vector2(m_x, m_y);
            neighbourB = new Vector2(m_x+1, m_y);
        }

        AddNeighbour( a_layout.GetSlot( neighbourA ) );
        AddNeighbour( a_layout.GetSlot( neighbourB ) );
    }
}
