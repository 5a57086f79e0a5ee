/*
 * Button that flips the global UIManager.ShowSubs setting and shows the matching on or off string
 * in its label. Selecting it or navigating left or right both toggle, and Start shows the setting
 * already in effect.
 */
using UnityEngine;

[RequireComponent(typeof(UISelectable))]
public class SubtitleToggle : MonoBehaviour
{
    [SerializeField] private UILabel m_label = null;
    [SerializeField] private StringLink m_onString = null;
    [SerializeField] private StringLink m_offString = null;

    private void Awake()
    {
        UISelectable btn = GetComponent<UISelectable>();
        btn.OnNavigateEvent += Navigate;
        // Assigning replaces any select action already set on the selectable rather than adding to
        // it.
        btn.SelectAction = (UISelectable s) => OnClickAction();
    }

    private void Start()
    {
        SetLabel(UIManager.Instance.ShowSubs);
    }

    private void OnClickAction()
    {
        UIManager uiManager = UIManager.Instance;
        uiManager.ShowSubs = !uiManager.ShowSubs;
        SetLabel(uiManager.ShowSubs);
    }

    private void SetLabel(bool a_showSubs)
    {
        StringLink text = a_showSubs ? m_onString : m_offString;
        UIUtils.SetLabelText(m_label, text, UIManager.StringLibrary);
    }

    private void Navigate(InputButton a_inputButton)
    {
        // Other directions are ignored, so up and down still move focus away.
        switch (a_inputButton)
        {
            case InputButton.Left:
            case InputButton.Right:
                OnClickAction();
                break;
        }
    }
}
