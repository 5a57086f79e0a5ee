using UnityEngine;

/// <summary>
/// Typing into a label: printable keys add their character and backspace takes the last one off,
/// up to a length limit.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class LabelInput : MonoBehaviour
{
    [SerializeField] private int m_maxLength = 32;

    public void ProcessEvent(UnityEngine.Event a_event)
    {
        UILabel label = GetComponent<UILabel>();
        string text = label.text ?? string.Empty;
        KeyCode key = a_event.keyCode;

        if (key == KeyCode.Backspace)
        {
            if (text.Length > 0)
                label.text = text.Substring(0, text.Length - 1);
        }
        else if ((int)key >= (int)KeyCode.Space && (int)key < (int)KeyCode.Delete && text.Length < m_maxLength)
        {
            // These key codes are the characters' own codes.
            label.text = text + (char)key;
        }
    }
}
