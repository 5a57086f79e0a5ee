/*
 * Shows one page material on a book renderer. The page index is static, so every enabled book
 * shows the same page. The first update picks a random page. NextPage advances the shared index
 * and refreshes all enabled books through a static event, wrapping to the first page after the
 * last.
 */
using UnityEngine;

public class SnekBookController : MonoBehaviour {
    [SerializeField]
    private Material[] m_pageMaterials = default;

    [SerializeField]
    private MeshRenderer m_meshRenderer = default;

    static private int m_materialIndex = -1;
    static private System.Action UpdateBookRequired;


    static public void NextPage() {
        // While no page has been picked, the index stays -1, so the next UpdateBook still chooses
        // at random.
        if (m_materialIndex != -1) {
            m_materialIndex++;
        }
        if( UpdateBookRequired != null ) {
            UpdateBookRequired();
        }
    }

    void OnEnable() {
        UpdateBookRequired += UpdateBook;
        UpdateBook();
    }

    void OnDisable() {
        UpdateBookRequired -= UpdateBook;
    }

    [ContextMenu("NextPage")]
	void TestPage() {
        NextPage();
    }

	void UpdateBook() {
        if (m_materialIndex == -1) {
            m_materialIndex = Random.Range(0, m_pageMaterials.Length);
        }
        if (m_materialIndex > m_pageMaterials.Length - 1) {
            m_materialIndex = 0;
        }
        m_meshRenderer.material = m_pageMaterials[m_materialIndex];
    }
}
