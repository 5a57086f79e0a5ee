/*
 * Walks a tree of voice groups. A group that is active in the hierarchy, and whose condition
 * passes or has none, evaluates its clip and then each child group, which repeats these checks.
 * Awake caches the clip and the child groups. LoadFromProfile skips the groups while that array is
 * null.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// A voice group
/// </summary>
public class VoiceGroup : MonoBehaviour, IConditionOwner {

    [SerializeField]
    [HideInInspector]
    ConditionAND m_condition;

    [SerializeField]
    int m_precedence;

    VoiceGroup[] m_groups;
    IVoiceClip m_clip;

    #region IConditionOwner implementation

    /// <summary>
    /// Gets the condition parent derivative.
    /// </summary>
    public ConditionAND Condition { get { return m_condition; } set { m_condition = value; } }
    #endregion

    public int Precedence { get { return m_precedence; } }

    void Awake()
    {
        // Sorted by descending precedence, and ties keep their original order: child precedences
        // 1, 5, 3 are evaluated as 5, 3, 1.
        m_groups = ObjectUtils.GetChildren<VoiceGroup>(transform).OrderByDescending(vg => vg.Precedence).ToArray();

        foreach (Transform t in transform)
        {
            // Only the first direct child carrying an IVoiceClip is kept.
            m_clip = t.GetComponent<IVoiceClip>();
            if (m_clip != null) break;
        }

        if (m_groups.Length == 0 && m_clip == null)
            Debug.LogWarning("Voice group " + name + " - no group/s or clip provided", this);
    }

    /// <summary>
    /// Evaluate this instance.
    /// </summary>
    public void Evaluate()
    {
        if (!gameObject || !gameObject.activeInHierarchy) return;
        if (m_condition != null && !m_condition.Check()) return;

        if (m_clip != null) m_clip.Evaluate();

        for (int i = 0; i < m_groups.Length; i++)
        {
            VoiceGroup group = m_groups[i];
            group.Evaluate();
        }
    }

    public void LoadFromProfile()
    {
        if (m_clip != null) m_clip.LoadFromProfile();

        if (m_groups != null)
        {
            for (int i = 0; i < m_groups.Length; i++)
            {
                VoiceGroup group = m_groups[i];
                group.LoadFromProfile();
            }
        }
    }
}
