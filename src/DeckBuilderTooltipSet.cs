/*
 * Manages four tooltips for the add and remove card browsers. A hover event selects one tooltip,
 * shows it, hides the others and slides the whole set sideways to sit under the hovered card. When
 * adding a card fails, a tick effect plays and the tweens of the relevant visible tooltip are
 * replayed. Start subscribes to the browser events and hides every tooltip.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeckBuilderTooltipSet : MonoBehaviour
{
    [SerializeField] private CardBrowser m_addBrowser;
    [SerializeField] private CardBrowser m_removeBrowser;
    [SerializeField] private DeckBuilderTooltip m_addTooltip;
    [SerializeField] private DeckBuilderTooltip m_removeTooltip;
    [SerializeField] private DeckBuilderTooltip m_fullTooltip;
    [SerializeField] private DeckBuilderTooltip m_failedRequirementTooltip;

    /// <summary>
    /// SetTooltip shows or hides only the tooltips listed here. A tooltip field that is not listed
    /// is never hidden when another one is shown.
    /// </summary>
    private IEnumerable<DeckBuilderTooltip> Tooltips
    {
        get
        {
          yield return m_addTooltip;
          yield return m_removeTooltip;
          yield return m_fullTooltip;
          yield return m_failedRequirementTooltip;
        }
    }

    private void Start()
    {
        m_addBrowser.OnPageCardHovered += OnAddCardHovered;
        m_addBrowser.OnAddToDeckFailed += OnAddToDeckFailed;
        m_removeBrowser.OnPageCardHovered += OnRemoveCardHovered;

        // Clearing at start hides all four tooltips until the first hover.
        ClearTooltip();
    }

    private void SetTooltip(DeckBuilderTooltip a_tooltip, Card a_card, CardContainer a_container, IStringLibraryReader a_reader, params object[] a_params)
    {
        // At most one tooltip is shown. Passing null hides them all, which is how ClearTooltip
        // works.
        foreach (DeckBuilderTooltip tooltip in Tooltips) 
        {
            if (tooltip == a_tooltip) 
            {
                tooltip.Show(a_reader, a_params);
            }
            else 
            {
                tooltip.Hide();
            }
        }

        // The set only moves when both a card and a container are given. Clearing leaves it where
        // it was.
        if (a_card != null && a_container != null) 
        {
            MoveTo(a_card, a_container);
        }
    }

    private void ClearTooltip()
    {
        SetTooltip(null, null, null, null);
    }

    private void OnAddCardHovered(CardContainer a_container, Card a_card, bool a_hover)
    {
        if (a_hover == true) 
        {
            // The tooltip is chosen in this order: a failed requirement first, then the add
            // tooltip if the deck still needs cards, otherwise the full tooltip. If there is no
            // active mode or the hover ends, everything is cleared.
            DeckBuilderMode mode = DeckBuilder.Instance.ActiveMode;

            if (mode != null) 
            {
                // A non-null result is the requirement that rejects the card. Its failure text and
                // parameters fill the tooltip.
                IDeckRequirement requirements = PlayerDeckUtils.CheckRequirements(a_card, mode.PlayerDeckDataOwner, mode.Source, mode.RarityRules);

                if (requirements != null)
                {
                    SetTooltip(m_failedRequirementTooltip, a_card, a_container, requirements.FailureText, requirements.FailureTextParams);
                }
                else if (mode.IsInsufficient) 
                {
                    SetTooltip(m_addTooltip, a_card, a_container, null);
                }
                else 
                {
                    SetTooltip(m_fullTooltip, a_card, a_container, null);
                }

                return;
            }
        }

        ClearTooltip();
    }

    private void OnAddToDeckFailed()
    {
        // The tick effect plays on every failed add, whichever tooltip is shown.
        UIManager.Instance.TriggerEffect("timer_tick");

        // If the failed-requirement tooltip is active in the hierarchy, its tweens are replayed.
        // Otherwise the failure is shown on the full tooltip.
        if (m_failedRequirementTooltip.gameObject.activeInHierarchy)
        {
            UITweener[] failedrequirementTweens = m_failedRequirementTooltip.GetComponents<UITweener>();
            PlayTweens(failedrequirementTweens);
        }
        else 
        {
            UITweener[] fullTweens = m_fullTooltip.GetComponents<UITweener>();
            PlayTweens(fullTweens);
        }
    }

    private void PlayTweens(UITweener[] a_tweens)
    {
        for (int i = 0; i < a_tweens.Length; i++)
        {
            UITweener tween = a_tweens[i];
            // Each tween is reset before it plays, so repeated failures replay it from the start.
            tween.ResetToBeginning();
            tween.PlayForward();
        }
    }

    private void OnRemoveCardHovered(CardContainer a_container, Card a_card, bool a_hover)
    {
        if (a_hover == true) 
        {
            SetTooltip(m_removeTooltip, a_card, a_container, null);
        }
        else 
        {
            ClearTooltip();
        }
    }

    private void MoveTo(Card a_card, CardContainer a_container)
    {
        // The card's layout position is converted to world space through the layout transform,
        // then to screen space with the 3D UI camera, then back to world space with the 2D UI
        // camera. Only x is copied, so the set follows the card sideways and keeps its own y and
        // z.
        Vector3 localScreenPos = a_container.GetCardPosition(a_card, a_container.Cards, a_container.Cards.IndexOfRef(a_card));
        Vector3 worldScreenPos = UI3D.Instance.UICamera.cachedCamera.WorldToScreenPoint(a_container.Layout.transform.TransformPoint(localScreenPos));

        Vector3 pos = transform.position;
        pos.x = UI2D.Instance.UICamera.cachedCamera.ScreenToWorldPoint(worldScreenPos).x;
        transform.position = pos;
    }
}
