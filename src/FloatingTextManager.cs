using System;
using UnityEngine;

/// <summary>
/// Makes floating texts from the prefab of their category, under this object.
/// </summary>
public class FloatingTextManager : MonoBehaviour
{
    /// <summary>
    /// The prefab used for one category.
    /// </summary>
    [Serializable]
    public class CategoryPrefab
    {
        public FloatingText.Category Category;
        public FloatingText Prefab;
    }

    [SerializeField] private CategoryPrefab[] m_prefabs = new CategoryPrefab[0];

    private static FloatingTextManager m_instance;

    public static FloatingTextManager Instance
    {
        get { return m_instance; }
    }

    private void Awake()
    {
        m_instance = this;
    }

    private void OnDestroy()
    {
        if (m_instance == this)
            m_instance = null;
    }

    /// <summary>
    /// A text of the category at a world position, or at a position local to the manager when
    /// a_local is set. Null when the category has no prefab.
    /// </summary>
    public FloatingText Create(FloatingText.Category a_category, Vector3 a_position, bool a_local)
    {
        foreach (CategoryPrefab entry in m_prefabs)
        {
            if (entry.Category != a_category || entry.Prefab == null)
                continue;

            FloatingText text = Instantiate(entry.Prefab, transform);
            if (a_local)
                text.transform.localPosition = a_position;
            else
                text.transform.position = a_position;
            return text;
        }
        return null;
    }
}
