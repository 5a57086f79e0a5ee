using System;
using UnityEngine;

/// <summary>
/// A tab of a navigation bar: a selectable with a title and an icon that reports its hover and
/// selection as the tab's own.
/// </summary>
public class UINavTab : MonoBehaviour
{
    [SerializeField] private UISelectable m_selectable;
    [SerializeField] private UISprite m_icon;
    [SerializeField] private UILabel m_titleLabel;
    [SerializeField] private StringLink m_title;

    public Action<UINavTab> OnSelectEvent;
    public Action<UINavTab, bool> OnHoverEvent;

    public UISelectable Selectable
    {
        get { return m_selectable; }
    }

    public UISprite Icon
    {
        get { return m_icon; }
    }

    public IStringLibraryReader Title
    {
        get { return m_title; }
    }

    protected virtual void Awake()
    {
        m_selectable.SelectAction = s =>
        {
            if (OnSelectEvent != null)
                OnSelectEvent(this);
        };
        m_selectable.OnHoverEvent += (s, hovered) =>
        {
            if (OnHoverEvent != null)
                OnHoverEvent(this, hovered);
        };
    }

    protected void SetTitle(IStringLibraryReader a_title, StringLibrary a_stringLibrary)
    {
        UIUtils.SetLabelText(m_titleLabel, a_title, a_stringLibrary);
    }
}
