using System;
using UnityEngine;

/// <summary>
/// The panels that explain a kind of encounter; at most one shows at a time.
/// </summary>
public class EncounterDetailUI : MonoBehaviour
{
    /// <summary>
    /// The kinds of encounter detail, as the encounter graphs name them.
    /// </summary>
    public enum EncounterDetailType
    {
    }

    /// <summary>
    /// The panel for one kind.
    /// </summary>
    [Serializable]
    public class Detail
    {
        public EncounterDetailType Type;
        public Transition Transition;
    }

    [SerializeField] private Detail[] m_details = new Detail[0];

    private static EncounterDetailUI m_instance;

    public static EncounterDetailUI Instance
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

    public void Show(EncounterDetailType a_type)
    {
        foreach (Detail detail in m_details)
        {
            if (detail.Type == a_type)
                detail.Transition.SetAutoShow();
            else
                detail.Transition.SetAutoHide(false);
        }
    }

    public void Hide()
    {
        foreach (Detail detail in m_details)
            detail.Transition.SetAutoHide(false);
    }
}
