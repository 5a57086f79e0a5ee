using UnityEngine;

/// <summary>
/// A keyboard and mouse diagram's picture of one button: the icon and key label of what the
/// button is bound to now.
/// </summary>
public class InputControlsButton : MonoBehaviour
{
    [SerializeField]
    private InputButton m_button = InputButton.Count;

    [SerializeField]
    private UISprite m_sprite;

    [SerializeField]
    private UILabel m_label;

    public InputButton Button
    {
        get { return m_button; }
    }

    /// <summary>
    /// Shows the button's current binding; a button bound to nothing shows nothing.
    /// </summary>
    public void UpdateDisplay()
    {
        UIInputBinding.BindingData binding = UIManager.Instance.GetKMBinding(m_button);
        m_sprite.spriteName = binding != null ? binding.SpriteName : string.Empty;
        m_label.text = binding != null ? binding.Text : string.Empty;
    }
}
