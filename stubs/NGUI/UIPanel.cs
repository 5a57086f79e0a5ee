// Stand-in for UIPanel (NGUI): the owner of the widgets below it. It keeps its alpha, depth and
// clip region, and each frame (LateUpdate) batches its visible widgets into draw calls, one per
// material and texture, handing each widget its draw call. Nothing is rendered.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
    [SerializeField] private float m_alpha = 1f;
    [SerializeField] private int m_depth = 0;
    [SerializeField] private Vector4 m_clipRange;

    private readonly List<UIDrawCall> m_drawCalls = new List<UIDrawCall>();

    public override float alpha
    {
        get { return m_alpha; }
        set { m_alpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return m_depth; }
        set { m_depth = value; }
    }

    /// <summary>
    /// The clipping rectangle: x and y its centre, z and w its width and height.
    /// </summary>
    public Vector4 baseClipRegion
    {
        get { return m_clipRange; }
        set { m_clipRange = value; }
    }

    protected virtual void LateUpdate()
    {
        List<UIDrawCall> used = new List<UIDrawCall>();
        UIWidget[] widgets = GetComponentsInChildren<UIWidget>();

        for (int i = 0; i < widgets.Length; i++)
        {
            UIWidget widget = widgets[i];
            // A widget belongs to the nearest panel above it.
            if (widget.GetComponentInParent<UIPanel>() != this)
            {
                continue;
            }

            Material material = widget.material;
            if (!widget.enabled || material == null)
            {
                widget.drawCall = null;
                continue;
            }

            UITexture texture = widget as UITexture;
            UIDrawCall drawCall = FindDrawCall(material, texture != null ? texture.mainTexture : null);
            widget.drawCall = drawCall;
            if (!used.Contains(drawCall))
            {
                used.Add(drawCall);
            }
        }

        for (int i = m_drawCalls.Count - 1; i >= 0; i--)
        {
            if (!used.Contains(m_drawCalls[i]))
            {
                DestroyDrawCall(m_drawCalls[i]);
                m_drawCalls.RemoveAt(i);
            }
        }
    }

    protected virtual void OnDisable()
    {
        for (int i = 0; i < m_drawCalls.Count; i++)
        {
            DestroyDrawCall(m_drawCalls[i]);
        }
        m_drawCalls.Clear();

        UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
        for (int i = 0; i < widgets.Length; i++)
        {
            if (widgets[i].GetComponentInParent<UIPanel>() == this)
            {
                widgets[i].drawCall = null;
            }
        }
    }

    private UIDrawCall FindDrawCall(Material a_material, Texture a_texture)
    {
        for (int i = m_drawCalls.Count - 1; i >= 0; i--)
        {
            UIDrawCall drawCall = m_drawCalls[i];
            // A draw call destroyed from outside (a scene change) is replaced.
            if (drawCall == null)
            {
                m_drawCalls.RemoveAt(i);
                continue;
            }
            if (drawCall.baseMaterial == a_material && drawCall.baseTexture == a_texture)
            {
                return drawCall;
            }
        }

        UIDrawCall created = UIDrawCall.Create(a_material, a_texture);
        m_drawCalls.Add(created);
        return created;
    }

    private static void DestroyDrawCall(UIDrawCall a_drawCall)
    {
        if (a_drawCall != null)
        {
            Destroy(a_drawCall.gameObject);
        }
    }
}
