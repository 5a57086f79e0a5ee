/*
 * Ties a pair of up and down buttons to one carousel at a time. Attach anchors the buttons to the
 * carousel's sub attach points, nests this selectable group in the carousel's group, and
 * subscribes to its sub-card display event. Detatch undoes those steps. The buttons show only
 * while sub cards are displayed, and they step the carousel's sub cards.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UISelectableGroup))]
public class CarouselSubMenuControls2D : MonoBehaviour
{
    [SerializeField]
    private UISelectable m_upButton = null;

    [SerializeField]
    private UISelectable m_downButton = null;


    private CarouselBrowser m_carouselBrowser = null;
    private UISelectableGroup m_selectableGroup = null;

    public UISelectableGroup SelectableGroup { get { if (m_selectableGroup == null) { m_selectableGroup = GetComponent<UISelectableGroup>(); } return m_selectableGroup; } }

    private void Awake()
    {
        // The buttons start hidden; only the carousel's sub-card event shows them.
        Show(false);
        m_upButton.SelectAction = OnUpPressed;
        m_downButton.SelectAction = OnDownPressed;
    }

    public void Attach(CarouselBrowser a_carousel, Camera a_camera)
    {
        // Attaching the same carousel again does nothing, so the group and the handler are never
        // added twice.
        if (m_carouselBrowser == a_carousel)
        {
            return;
        }

        // A previous carousel is detached first, so only one carousel ever holds this group and
        // handler.
        if (m_carouselBrowser != null)
        {
            Detatch();
        }

        m_carouselBrowser = a_carousel;
        AttachButton(m_upButton, a_camera, m_carouselBrowser.SubUpAttachPoint);
        AttachButton(m_downButton, a_camera, m_carouselBrowser.SubDownAttachPoint);

        m_carouselBrowser.SelectableGroup.Groups.Add(SelectableGroup);
        m_carouselBrowser.OnSubCardsDisplayed += HandleOnSubCardsDisplayed;
    }

    public void Detatch()
    {
        if (m_carouselBrowser != null)
        {
            m_carouselBrowser.OnSubCardsDisplayed -= HandleOnSubCardsDisplayed;
            m_carouselBrowser.SelectableGroup.Groups.Remove(SelectableGroup);
            Show(false);
            m_carouselBrowser = null;
        }
    }

    private void AttachButton(UISelectable a_selectable, Camera a_camera, GameObject a_attachPoint)
    {
        // Each button must carry a WorldToScreenAnchor, which is aimed at the attach point through
        // the given camera.
        var worldToScreen = a_selectable.GetComponent<WorldToScreenAnchor>();
        worldToScreen.Set(a_camera, a_attachPoint.gameObject);
    }

    private void Show(bool a_show)
    {
        m_upButton.gameObject.SetActive(a_show);
        m_downButton.gameObject.SetActive(a_show);
    }

    private void HandleOnSubCardsDisplayed(bool a_visible)
    {
        Show(a_visible);
    }

    private void OnUpPressed(UISelectable a_selectable)
    {
        // Presses after Detatch are ignored, because the carousel reference is cleared there.
        if (m_carouselBrowser != null)
        {
            m_carouselBrowser.SubUp();
        }
    }

    private void OnDownPressed(UISelectable a_selectable)
    {
        if (m_carouselBrowser != null)
        {
            m_carouselBrowser.SubDown();
        }
    }
}
