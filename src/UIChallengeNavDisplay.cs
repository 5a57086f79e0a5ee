using UnityEngine;

/// <summary>
/// The panel of the challenge map's navigation that describes the hovered tab.
/// </summary>
public class UIChallengeNavDisplay : MonoBehaviour
{
    /// <summary>
    /// A text and the library it reads from.
    /// </summary>
    public class TextData
    {
        public IStringLibraryReader Reader;
        public StringLibrary StringLib;
    }

    /// <summary>
    /// What the panel shows: a title and an icon.
    /// </summary>
    public class Data
    {
        public TextData TitleData;
        public string SpriteName;
    }

    [SerializeField] private UILabel m_titleLabel;
    [SerializeField] private UISprite m_icon;

    public void Show(Data a_data)
    {
        gameObject.SetActive(true);
        UIUtils.SetLabelText(m_titleLabel, a_data.TitleData.Reader, a_data.TitleData.StringLib);
        m_icon.spriteName = a_data.SpriteName;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
