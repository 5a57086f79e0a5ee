using UnityEngine;

/// <summary>
/// The menu shown when a run ends, titled for how it ended. Without a context it keeps the texts it
/// was made with.
/// </summary>
[RequireComponent(typeof(Menu))]
public class EndRunMenu : MonoBehaviour
{
    /// <summary>
    /// The title and subtitle to show, each with the library it reads from.
    /// </summary>
    public class Context
    {
        public IStringLibraryReader TitleText;
        public StringLibrary TitleStringLib;
        public IStringLibraryReader SubtitleText;
        public StringLibrary SubtitleStringLib;
    }

    [SerializeField] private UILabel m_titleLabel;
    [SerializeField] private UILabel m_subtitleLabel;

    public Menu Menu
    {
        get { return GetComponent<Menu>(); }
    }

    public void Set(Context a_context)
    {
        if (a_context == null)
            return;

        UIUtils.SetLabelText(m_titleLabel, a_context.TitleText, a_context.TitleStringLib);
        UIUtils.SetLabelText(m_subtitleLabel, a_context.SubtitleText, a_context.SubtitleStringLib);
    }
}
