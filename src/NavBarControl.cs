using UnityEngine;

/// <summary>
/// One element of a NavBar: a labelled prompt that shows itself while it is needed. An element
/// tag names it for the highlight effect, whose state the profile keeps under the tag's name.
/// </summary>
public class NavBarControl : MonoBehaviour
{
    public enum NavElementTag
    {
        none,
        navbar_campfire,
        navbar_dbstart,
        navbar_inventory,
    }

    #region Variables

    [SerializeField] private UILabel m_label;
    [SerializeField] private GameObject m_highlightEffect;

    protected NavElementTag m_elementTag = NavElementTag.none;

    private IStringLibraryReader m_text;
    private StringLibrary m_stringLibrary;

    #endregion

    /// <summary>
    /// The bar the control is on.
    /// </summary>
    public NavBar Parent { get; set; }

    /// <summary>
    /// A control is wanted while it is enabled.
    /// </summary>
    protected virtual bool IsNeeded
    {
        get { return enabled; }
    }

    protected virtual void Awake()
    {
        if (m_label == null)
            m_label = GetComponentInChildren<UILabel>(true);
    }

    protected virtual void Start()
    {
        Refresh();
    }

    /// <summary>
    /// Shows the control if it is needed, with its text and highlight.
    /// </summary>
    public void Refresh()
    {
        gameObject.SetActive(IsNeeded);

        if (m_label != null)
            UIUtils.SetLabelText(m_label, m_text, m_stringLibrary);

        ToggleEffect(m_elementTag, m_elementTag != NavElementTag.none && IsNavButtonHighlighted(m_elementTag));
    }

    protected void SetText(IStringLibraryReader a_text, StringLibrary a_stringLibrary, NavElementTag a_elementTag)
    {
        m_text = a_text;
        m_stringLibrary = a_stringLibrary;
        m_elementTag = a_elementTag;
    }

    /// <summary>
    /// Whether the profile asks for the element to be highlighted.
    /// </summary>
    protected bool IsNavButtonHighlighted(NavElementTag a_elementTag)
    {
        return ProfileManager.Instance.Profile.KeyData.GetInt(a_elementTag.ToString()) == 1;
    }

    /// <summary>
    /// Shows or hides the highlight effect if this control carries the tag.
    /// </summary>
    public void ToggleEffect(NavElementTag a_elementTag, bool a_show)
    {
        if (m_elementTag == a_elementTag && m_highlightEffect != null)
            m_highlightEffect.SetActive(a_show);
    }
}
