/*
 * Plays a sprite-sheet flipbook on the renderer. Awake builds one property block per grid cell,
 * each setting _MainTex_ST to that cell's scale and offset, and shows the current frame. A
 * coroutine started in OnEnable then steps through the cells at m_framesPerSecond and wraps back
 * to the first. OnDisable stops the coroutine, but m_frame is kept, so re-enabling resumes from
 * the same cell.
 */
using System.Collections;
using UnityEngine;
[RequireComponent(typeof(Renderer))]
public class UVFrameCycle : MonoBehaviour {

    [SerializeField]
    private int m_framesW = 1;
    [SerializeField]
    private int m_framesH = 1;
    [SerializeField]
    private float m_framesPerSecond;

    private int m_frame = 0;
    private int m_totalFrames;

    private Renderer m_renderer;
    MaterialPropertyBlock[] m_propertyBlock;

    private Coroutine m_updateFrame;

    private void Awake() {
        m_totalFrames = m_framesH * m_framesW;
        m_propertyBlock = new MaterialPropertyBlock[m_totalFrames];
        float wScale = 1f / m_framesW;
        float hScale = 1f / m_framesH;
        int index = 0;

        for (int h = 0; h < m_framesH; h++) {
            for (int w = 0; w < m_framesW; w++) {
                m_propertyBlock[index] = new MaterialPropertyBlock();
                // Cells fill row by row from h = 0. For a 4x2 grid, index 5 is w = 1, h = 1, which
                // gives scale (0.25, 0.5) and offset (0.25, 0.5).
                m_propertyBlock[index].SetVector("_MainTex_ST", new Vector4(wScale, hScale, wScale * w, hScale * h));
                index++;
            }
        }

        m_renderer = this.GetComponent<Renderer>();
        m_renderer.SetPropertyBlock(m_propertyBlock[m_frame]);
    }

    private void OnEnable() {
        m_updateFrame = StartCoroutine(UpdateFrame());
    }

    private void OnDisable() {
        StopCoroutine(m_updateFrame);
        m_updateFrame = null;
    }

    private IEnumerator UpdateFrame() {
        // The interval is computed once per coroutine start, so changing m_framesPerSecond takes
        // effect only after the component is re-enabled.
        WaitForSeconds wait = new WaitForSeconds(1f / m_framesPerSecond);
        while (true) {
            yield return wait;
            m_frame++;
            if (m_frame == m_totalFrames) {
                m_frame = 0;
            }
            m_renderer.SetPropertyBlock(m_propertyBlock[m_frame]);
        }
    }
}
