/*
 * Grid path-search node holding a grid position plus per-search parent link and costs. FScore is
 * GCost plus HScore, for example 3 + 4 = 7.
 */
using UnityEngine;

public class SimplePathNode : MonoBehaviour
{
    [SerializeField]
    private Vector2 m_gridPosition;
    private SimplePathNode m_parent = null;
    private int m_gCost = 0;
    private int m_hScore = 0;

    public Vector2 GridPosition { get { return m_gridPosition; } set { m_gridPosition = value; } }

    public SimplePathNode Parent { get { return m_parent; } set { m_parent = value; } }
    public int GCost { get { return m_gCost; } set { m_gCost = value; } }
    public int HScore { get { return m_hScore; } set { m_hScore = value; } }

    public int FScore { get { return m_gCost + m_hScore; } }

    /// <summary>
    /// Clears only the search state; the grid position is kept so the node can be reused for the
    /// next search.
    /// </summary>
    public void Reset()
    {
        m_gCost = 0;
        m_hScore = 0;
        m_parent = null;
    }
}
