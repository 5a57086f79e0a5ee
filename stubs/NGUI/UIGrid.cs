// Stand-in for UIGrid (NGUI): lays its children out in cells of cellWidth by cellHeight, in
// sibling order, from the top left (x to the right, y down), maxPerLine to a line (0: one line).
// It lays out at Start, on Reposition, and on the next Update after repositionNow is set.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    /// <summary>
    /// Inactive children take no cell.
    /// </summary>
    public bool hideInactive = false;

    private bool m_reposition;

    /// <summary>
    /// Asks for a layout on the grid's next Update.
    /// </summary>
    public bool repositionNow
    {
        set
        {
            if (value)
            {
                m_reposition = true;
                enabled = true;
            }
        }
    }

    protected virtual void Start()
    {
        Reposition();
        enabled = false;
    }

    protected virtual void Update()
    {
        if (m_reposition)
        {
            Reposition();
        }
        enabled = false;
    }

    public void Reposition()
    {
        m_reposition = false;

        List<Transform> children = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf)
            {
                children.Add(child);
            }
        }

        for (int i = 0; i < children.Count; i++)
        {
            // Place along the line, then the line number.
            int along = maxPerLine > 0 ? i % maxPerLine : i;
            int line = maxPerLine > 0 ? i / maxPerLine : 0;
            int column = arrangement == Arrangement.Horizontal ? along : line;
            int row = arrangement == Arrangement.Horizontal ? line : along;

            Transform child = children[i];
            child.localPosition = new Vector3(cellWidth * column, -cellHeight * row, child.localPosition.z);
        }
    }
}
