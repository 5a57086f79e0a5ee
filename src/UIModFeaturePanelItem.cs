using UnityEngine;

/// <summary>
/// One mod shown on the mods feature panel: loading, shown with its details, or hidden.
/// </summary>
public class UIModFeaturePanelItem : MonoBehaviour
{
    public enum State
    {
        Loading,
        Loaded,
        Hidden,
    }

    /// <summary>
    /// What the workshop tells about a mod.
    /// </summary>
    public class FeatureItemData
    {
        public ulong Id;
        public string Title;
        public string URL;
    }

    [SerializeField] private UISelectable m_selectable;
    [SerializeField] private UILabel m_titleLabel;
    [SerializeField] private GameObject m_loadingIndicator;
    [SerializeField] private GameObject m_content;

    private FeatureItemData m_data;

    public FeatureItemData Data
    {
        get { return m_data; }
    }

    public UISelectable Selectable
    {
        get { return m_selectable; }
    }

    public void Load(FeatureItemData a_data)
    {
        m_data = a_data;
        m_titleLabel.text = a_data.Title;
        SetState(State.Loaded);
    }

    public void SetState(State a_state)
    {
        gameObject.SetActive(a_state != State.Hidden);
        m_loadingIndicator.SetActive(a_state == State.Loading);
        m_content.SetActive(a_state == State.Loaded);
        m_selectable.IsSelectable = a_state == State.Loaded;
    }
}
