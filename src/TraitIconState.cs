/*
 * Wraps one overlay of a trait icon: Show and Hide toggle its root object and Highlight toggles an
 * optional highlight object. Hide turns the highlight off as well, so the overlay starts
 * unhighlighted when shown again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TraitIconState : MonoBehaviour
{
    [SerializeField] private GameObject m_gameObject = null;
    [SerializeField] private GameObject m_highlight = null;
    [SerializeField] private UIButtonColor[] m_spriteColours = null;

    public IEnumerable<UIButtonColor> SpriteColours
    {
        get
        {
            for (int i = 0; i < m_spriteColours.Length; i++)
            {
                yield return m_spriteColours[i];
            }
        }
    }

    public void Show()
    {
        m_gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.Highlight(false);
        m_gameObject.SetActive(false);
    }

    public void Highlight(bool a_on)
    {
        // Overlays without a highlight object ignore highlight calls.
        if (m_highlight != null)
        {
            m_highlight.SetActive(a_on);
        }
    }
}
