// Stand-in for UITable (NGUI): lays its children out in rows of `columns` (0: one row), in sibling
// order from the top left, each cell as wide as the widest child of its column and as tall as the
// tallest child of its row, padding on every side. A child's size is the box around the widgets
// under it. It lays out at Start and on Reposition.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
    public int columns = 0;
    public Vector2 padding = Vector2.zero;
    /// <summary>
    /// Inactive children take no cell, and inactive widgets add nothing to a child's size.
    /// </summary>
    public bool hideInactive = true;

    protected virtual void Start()
    {
        Reposition();
    }

    public void Reposition()
    {
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf)
            {
                children.Add(child);
            }
        }

        int count = children.Count;
        int perRow = columns > 0 ? columns : Mathf.Max(count, 1);
        int rowCount = (count + perRow - 1) / perRow;

        Vector3[] mins = new Vector3[count];
        Vector3[] maxs = new Vector3[count];
        float[] columnWidths = new float[perRow];
        float[] rowHeights = new float[rowCount];

        for (int i = 0; i < count; i++)
        {
            GetBounds(children[i], out mins[i], out maxs[i]);
            columnWidths[i % perRow] = Mathf.Max(columnWidths[i % perRow], maxs[i].x - mins[i].x);
            rowHeights[i / perRow] = Mathf.Max(rowHeights[i / perRow], maxs[i].y - mins[i].y);
        }

        for (int i = 0; i < count; i++)
        {
            int column = i % perRow;
            int row = i / perRow;

            float left = padding.x;
            for (int c = 0; c < column; c++)
            {
                left += columnWidths[c] + padding.x * 2f;
            }
            float top = padding.y;
            for (int r = 0; r < row; r++)
            {
                top += rowHeights[r] + padding.y * 2f;
            }

            // The child's box goes with its top-left corner on the cell's.
            Transform child = children[i];
            child.localPosition = new Vector3(left - mins[i].x, -top - maxs[i].y, child.localPosition.z);
        }
    }

    /// <summary>
    /// The box around the enabled widgets under a_child, in a_child's space scaled into this
    /// table's. Without widgets it is empty at the child's origin.
    /// </summary>
    private void GetBounds(Transform a_child, out Vector3 a_min, out Vector3 a_max)
    {
        bool any = false;
        a_min = Vector3.zero;
        a_max = Vector3.zero;

        UIWidget[] widgets = a_child.GetComponentsInChildren<UIWidget>(!hideInactive);
        for (int i = 0; i < widgets.Length; i++)
        {
            UIWidget widget = widgets[i];
            if (!widget.enabled)
            {
                continue;
            }

            Vector3[] corners = widget.localCorners;
            for (int j = 0; j < corners.Length; j++)
            {
                Vector3 corner = a_child.InverseTransformPoint(widget.transform.TransformPoint(corners[j]));
                corner = Vector3.Scale(corner, a_child.localScale);
                if (!any)
                {
                    a_min = corner;
                    a_max = corner;
                    any = true;
                    continue;
                }
                a_min = new Vector3(Mathf.Min(a_min.x, corner.x), Mathf.Min(a_min.y, corner.y), Mathf.Min(a_min.z, corner.z));
                a_max = new Vector3(Mathf.Max(a_max.x, corner.x), Mathf.Max(a_max.y, corner.y), Mathf.Max(a_max.z, corner.z));
            }
        }
    }
}
