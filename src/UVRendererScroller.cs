/*
 * Scrolls texture offsets on this renderer's own material instance. Each render callback adds
 * speed times the time since the previous callback. The result is wrapped and written to every
 * listed property, or to the main texture when no names are given.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class UVRendererScroller : MonoBehaviour {
    [SerializeField]
    Vector2 speed = Vector2.zero;
    public Vector2 Speed {
        get {
            return speed;
        }
        set {
            speed = value;
        }
    }

    [SerializeField]
    private string[] m_propertyNames;

    private Renderer m_renderer;
    void Awake()
    {
        if(m_renderer == null) {
            m_renderer = this.GetComponent<Renderer>();
        }
    }

    /// <summary>
    /// This starts at 0, so the first callback scrolls by the whole of Time.time. A second camera
    /// rendering in the same frame gets a delta of 0.
    /// </summary>
    float lastUpdateTime;
    void OnWillRenderObject()
    {
        float deltaSeconds = Time.time - lastUpdateTime;
        lastUpdateTime = Time.time;

        Vector2 textureOffset;
        if (m_propertyNames != null && m_propertyNames.Length > 0) {
            // Only the first name is read. Every other listed property is overwritten to match it.
            textureOffset = m_renderer.material.GetTextureOffset(m_propertyNames[0]);
        } else {
            textureOffset = m_renderer.material.mainTextureOffset;
        }
        Vector2 newOffset = textureOffset + speed * deltaSeconds; // as if it actually took the time to scroll the speed
        // C# % keeps the sign, so 1.3 becomes 0.3 and -1.3 becomes -0.3, which keeps the offset
        // within (-1, 1).
        Vector2 newUVOffset = new Vector2(newOffset.x % 1f, newOffset.y % 1f);
        if (m_propertyNames != null && m_propertyNames.Length > 0) {
            for (int i = 0; i < m_propertyNames.Length; i++) {
                m_renderer.material.SetTextureOffset(m_propertyNames[i], newUVOffset);
            }
        } else {
            m_renderer.material.mainTextureOffset = newUVOffset;
        }
    }
}
