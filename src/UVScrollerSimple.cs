/*
 * Scrolls only the main texture offset, using level-relative time.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class UVScrollerSimple : MonoBehaviour {

    [SerializeField]
    Vector2 speed = Vector2.zero;

    [SerializeField]
    private Material material;
    private Material m_materialInstance;

    private float m_lastUpdateTime;

    void Awake() {
        if (material == null) {
            material = this.GetComponent<Renderer>().material;
        }
        // Seeding this in Awake keeps the first callback from jumping by all the time since the
        // level loaded.
        m_lastUpdateTime = Time.timeSinceLevelLoad;
    }

    void OnWillRenderObject() {
        float deltaSeconds = Time.timeSinceLevelLoad - m_lastUpdateTime;
        m_lastUpdateTime = Time.timeSinceLevelLoad;

        Vector2 textureOffset = material.mainTextureOffset;
        Vector2 newOffset = textureOffset + speed * deltaSeconds; // as if it actually took the time to scroll the speed
        // Wrapping with % keeps each component within (-1, 1) and preserves its sign.
        material.mainTextureOffset = new Vector2(newOffset.x % 1f, newOffset.y % 1f);
    }

}
