// Stand-in for UIWidget (NGUI): a rectangle of UI with a colour, size, pivot (a serialized
// setting), depth and material. It keeps what is set on it; its alpha is the colour's alpha. The
// UIPanel above it hands it a draw call once it has something to draw.
using UnityEngine;

public class UIWidget : UIRect
{
    /// <summary>
    /// The point of the rectangle that sits on the transform's position.
    /// </summary>
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    [SerializeField] private Color m_color = Color.white;
    [SerializeField] private Pivot m_pivot = Pivot.Center;
    [SerializeField] private int m_width = 100;
    [SerializeField] private int m_height = 100;
    [SerializeField] private int m_depth = 0;
    [SerializeField] private Material m_material;

    public Color color
    {
        get { return m_color; }
        set { m_color = value; }
    }

    public override float alpha
    {
        get { return m_color.a; }
        set { m_color.a = value; }
    }

    public int width
    {
        get { return m_width; }
        set { m_width = value; }
    }

    public int height
    {
        get { return m_height; }
        set { m_height = value; }
    }

    public int depth
    {
        get { return m_depth; }
        set { m_depth = value; }
    }

    public Material material
    {
        get { return m_material; }
        set { m_material = value; }
    }

    /// <summary>
    /// The draw call that the widget's panel batched it into, or null while it is not drawn.
    /// </summary>
    public UIDrawCall drawCall { get; internal set; }

    /// <summary>
    /// The four corners in the widget's own space: bottom-left, top-left, top-right, bottom-right.
    /// </summary>
    internal Vector3[] localCorners
    {
        get
        {
            float px = (m_pivot == Pivot.TopLeft || m_pivot == Pivot.Left || m_pivot == Pivot.BottomLeft) ? 0f
                : (m_pivot == Pivot.TopRight || m_pivot == Pivot.Right || m_pivot == Pivot.BottomRight) ? 1f : 0.5f;
            float py = (m_pivot == Pivot.BottomLeft || m_pivot == Pivot.Bottom || m_pivot == Pivot.BottomRight) ? 0f
                : (m_pivot == Pivot.TopLeft || m_pivot == Pivot.Top || m_pivot == Pivot.TopRight) ? 1f : 0.5f;
            float x0 = -px * m_width;
            float y0 = -py * m_height;
            float x1 = x0 + m_width;
            float y1 = y0 + m_height;
            return new[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
        }
    }

    protected virtual void OnDisable()
    {
        // A widget that is not drawn has no draw call.
        drawCall = null;
    }
}
