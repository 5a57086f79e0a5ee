/*
 * Scrolls texture offsets the same way as UVRendererScroller. The difference is that it targets a
 * serialized material when one is assigned. Otherwise it uses this renderer's instance from
 * Renderer.material.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class UVScroller : MonoBehaviour {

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
    private Material material;
    [SerializeField]
    private string[] m_propertyNames;

	void Awake () {
        // An assigned material is edited directly, not copied. Every renderer that shares that
        // material scrolls with it.
        if(material == null) {
            material = this.GetComponent<Renderer>().material;
        }
	}

    /// <summary>
    /// The first callback scrolls by the whole of Time.time, because this starts at 0. Additional
    /// cameras in the same frame see a delta of 0.
    /// </summary>
    float lastUpdateTime;
	void OnWillRenderObject () {
        float deltaSeconds = Time.time - lastUpdateTime;
        lastUpdateTime = Time.time;

        Vector2 textureOffset;
        if (m_propertyNames != null && m_propertyNames.Length > 0) {
            textureOffset = material.GetTextureOffset(m_propertyNames[0]);
        } else {
            textureOffset = material.mainTextureOffset;
        }
        Vector2 newOffset = textureOffset + speed * deltaSeconds; // as if it actually took the time to scroll the speed
        // Wrapping with % keeps each component within (-1, 1). For example, 2.25 becomes 0.25.
        Vector2 newUVOffset = new Vector2(newOffset.x % 1f, newOffset.y % 1f);
        if (m_propertyNames != null && m_propertyNames.Length > 0) {
            for(int i = 0; i < m_propertyNames.Length; i++) {
                material.SetTextureOffset(m_propertyNames[i], newUVOffset);
            }
        } else {
            material.mainTextureOffset = newUVOffset;
        } 
    }

}
