using UnityEngine;

/// <summary>
/// A short text (a stat change) that rises and fades over its lifetime, then removes itself. The
/// category picks its look (the manager's prefab for it).
/// </summary>
public class FloatingText : MonoBehaviour
{
    public enum Category
    {
        HealthStat,
        FoodStat,
        GoldStat,
        FameStat,
    }

    [SerializeField] private UILabel m_label;
    [SerializeField] private float m_lifetime = 1.5f;
    [SerializeField] private Vector3 m_rise = new Vector3(0f, 0.2f, 0f);

    private float m_age;
    private Vector3 m_startPosition;

    public string Text
    {
        get { return m_label.text; }
        set { m_label.text = value; }
    }

    private void Start()
    {
        m_startPosition = transform.localPosition;
    }

    private void Update()
    {
        m_age += Time.deltaTime;
        float t = m_lifetime > 0f ? Mathf.Clamp01(m_age / m_lifetime) : 1f;
        transform.localPosition = m_startPosition + m_rise * t;
        m_label.alpha = 1f - t;

        if (t >= 1f)
            Destroy(gameObject);
    }
}
