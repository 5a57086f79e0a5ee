/*
 * Exposes a card browser panel's left and right selectables. Set turns off auto-hide on the
 * panel's transition.
 */
using UnityEngine;

public class UIAltCardBrowser : MonoBehaviour
{
    [SerializeField] Transition m_transition;
    [SerializeField] UISelectable m_left;
    [SerializeField] UISelectable m_right;

    public UISelectable Left { get { return m_left; } }
    public UISelectable Right { get { return m_right; } }

    public void Set(AltCardBrowser a_browser)
    {
        m_transition.SetAutoHide(false);
    }
}
