/*
 * A button view that exposes its title label, description label, icon sprite and a UISelectable
 * that is looked up once. SetText localises each label from a string key, or blanks the label when
 * its key is null or empty. Each label keeps its own VariableString, which is reused from one call
 * to the next.
 */
using UnityEngine;

[RequireComponent(typeof(UISelectable))]
public class SpriteLabelButton : MonoBehaviour
{
    #region fields
    [SerializeField]
    private UILabel m_titleLabel;

    [SerializeField]
    private UILabel m_descriptionLabel;

    [SerializeField]
    private UISprite m_iconSprite;

    private UISelectable m_selectable;

    private VariableString m_titleVariable;
    private VariableString m_descriptionVariable;
    #endregion

    #region properties
    public UILabel TitleLabel
    {
        get { return m_titleLabel; }
    }

    public UILabel DescriptionLabel
    {
        get { return m_descriptionLabel; }
    }

    public UISprite IconSprite
    {
        get { return m_iconSprite; }
    }

    public UISelectable Selectable
    {
        get
        {
            // Looked up on first access and cached after that.
            if (m_selectable == null)
            {
                m_selectable = GetComponent<UISelectable>();
            }
            return m_selectable;
        }
    }
    #endregion

    #region methods
    public void SetText(string a_titleKey, string a_descriptionKey)
    {
        if (!string.IsNullOrEmpty(a_titleKey))
        {
            // If the label has no UILocalize, LocaliseFromKey returns early and the label keeps
            // its old text.
            LocaliseFromKey(TitleLabel.GetComponent<UILocalize>(), a_titleKey, ref m_titleVariable);
        }
        else
        {
            TitleLabel.text = string.Empty;
        }

        if (!string.IsNullOrEmpty(a_descriptionKey))
        {
            LocaliseFromKey(DescriptionLabel.GetComponent<UILocalize>(), a_descriptionKey, ref m_descriptionVariable);
        }
        else
        {
            DescriptionLabel.text = string.Empty;
        }
    }

    protected void LocaliseFromKey(UILocalize a_localizeComponent, string a_key, ref VariableString a_variableString)
    {
        if (a_localizeComponent == null)
        {
            return;
        }
        
        // Passed by ref, so a VariableString created here is written back into the caller's field
        // and reused on later calls.
        if (a_variableString == null)
        {
            a_variableString = new VariableString();
        }

        // The key is resolved against the shared string library before the localise component
        // receives it.
        a_variableString.SetKey(a_key, UIStrings.Instance.StringLibrary);

        a_localizeComponent.Set(a_variableString, UIStrings.Instance.StringLibrary);
    }
    #endregion
}
