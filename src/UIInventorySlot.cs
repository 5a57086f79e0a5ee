/*
 * Drives one equipment slot: a card container that tweens back and forward and can expand into a
 * paged browser layout. While expanded, summary objects are kept for exactly the cards on the
 * visible page and are rebuilt incrementally on each page change; retracting destroys them and
 * restores the container's normal layout. The five slot events let other components such as the
 * slot icon follow these transitions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIInventorySlot : MonoBehaviour
{
    #region Inspector Interface

    [SerializeField]
    private CardContainer m_container;
    [SerializeField]
    private AltCardBrowser m_browser;
    [SerializeField]
    private AltCardBrowserLayout m_expandedLayoutPrefab;

    [SerializeField]
    private TweenPosition m_positionTween;
    [SerializeField]
    private Transition m_transition;

    [SerializeField]
    private bool m_disableCategoryInspect;

    #endregion

    #region Delegates

    public delegate void SlotDelegate(UIInventorySlot a_slot);


    #endregion

    #region Members

    /// <summary>
    /// The summaries line up with the card indices from m_StartIndex to m_EndIndex. A value of -1
    /// for both means no summaries exist.
    /// </summary>
    private List<InventoryCardSummary> m_cardSummaries = new List<InventoryCardSummary>();
    int m_StartIndex = -1;
    int m_EndIndex = -1;

    /// <summary>
    /// A one-shot callback: set by BringForward, fired when the position tween finishes, then
    /// cleared.
    /// </summary>
    private Action<UIInventorySlot> m_tweenCallback;

    public SlotDelegate OnInit;
    public SlotDelegate OnPushBack;
    public SlotDelegate OnBringForward;
    public SlotDelegate OnExpand;
    public SlotDelegate OnRetract;

    #endregion

    #region Public Properties

    public CardContainer Container
    {
        get
        {
            return m_container;
        }
    }

    public AltCardBrowser Browser
    {
        get
        {
            return m_browser;
        }
    }

    public bool DisableCategoryInspect
    {
        get { return m_disableCategoryInspect; }
    }

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        m_positionTween.onFinished.Add(new EventDelegate(OnTweenFinish));
    }

    private void Start()
    {
        // The browser's events are detached from the start and stay detached except while the slot
        // is expanded.
        m_browser.DetachEvents();
    }

    #endregion

    #region Public Methods

    public void Init()
    {
        if(OnInit != null)
        {
            OnInit (this);
        }
    }

    /// <summary>
    /// Clamps the page range into valid card indices and compares it with the range that already
    /// has summaries. When the end has moved left, summaries are trimmed from the tail; when the
    /// start has moved right, they are trimmed from the head. The remaining summaries are then
    /// updated, and new ones are added at the head or tail. For example, going from cards 0–4 to
    /// 5–9 with 12 cards gives both differences as 5: the first five summaries are removed from the
    /// head, then cards 5–9 are appended.
    /// </summary>
    private void RefreshLabels()
    {
        int startIndex = Mathf.Clamp(m_browser.Layout.PageStartIndex, 0, Container.Cards.Count - 1);
        int endIndex = Mathf.Clamp(m_browser.Layout.PageStartIndex + m_browser.Layout.PageSize - 1, 0, Container.Cards.Count - 1);

        int rightSummaryOverflow = endIndex - m_EndIndex;
        int leftSummaryOverflow = startIndex - m_StartIndex;

        // The -1 checks skip trimming on the first refresh. In that case both differences equal
        // the new index plus one, so only the append branch runs and adds every card from index 0
        // to the end index.
        if (m_EndIndex > -1 && rightSummaryOverflow < 0) {

            int targetIndex = m_cardSummaries.Count - 1;
            // Removes the last -rightSummaryOverflow entries, walking backwards so that RemoveAt
            // does not shift entries still to be removed.
            for (int i = targetIndex; i > targetIndex + rightSummaryOverflow; i--) {
                ObjectUtils.Destroy(m_cardSummaries[i]);
                m_cardSummaries.RemoveAt(i);
            }

        }
        else if (m_StartIndex > -1 && leftSummaryOverflow > 0) {

            for (int i = leftSummaryOverflow-1; i >= 0; i--) {
                ObjectUtils.Destroy(m_cardSummaries[i]);
                m_cardSummaries.RemoveAt(i);
            }

        }

        for (int i = 0; i < m_cardSummaries.Count; i++) {
            InventoryCardSummary summary = m_cardSummaries[i];
            if (summary != null) {
                summary.UpdateSummary();
            }
        }

        if (leftSummaryOverflow < 0) {

            for (int i = 0; i < Mathf.Abs(leftSummaryOverflow); i++) {
                InventoryCardSummary summary = AddSummary(startIndex + i);
                m_cardSummaries.Insert(i, summary);
            }
        }
        else if (rightSummaryOverflow > 0) {

            // This is the first card after the previous end index. Summaries are added from here
            // up to and including the new end index.
            int insertPoint = Mathf.Clamp(endIndex - rightSummaryOverflow + 1, 0, Container.Cards.Count - 1);

            for (int i = insertPoint; i <= endIndex; i++) {
                InventoryCardSummary summary = AddSummary(i);
                m_cardSummaries.Add(summary);
            }
        }

        m_StartIndex = startIndex;
        m_EndIndex = endIndex;
    }

    private InventoryCardSummary AddSummary(int a_cardIndex) {

        Card card = Container.Cards[a_cardIndex];
        // Summaries are taken from the pool keyed by the summary prefab and placed under the
        // shared summary container owned by UIInventory.
        InventoryCardSummary summary = PoolManager.Instance[UIInventory.Instance.InventoryCardSummary].Get(UIInventory.Instance.InventoryCardContainer) as InventoryCardSummary;
        summary.Set(card);

        return summary;
    }

    public void PushBack()
    {
        // The collider is disabled so the pushed-back slot cannot be hit. No callback is stored
        // for this tween.
        Container.GetComponent<Collider>().enabled = false;

        m_positionTween.PlayForward();

        if(OnPushBack != null)
        {
            OnPushBack(this);
        }
    }

    public void BringForward(Action<UIInventorySlot> a_callback)
    {
        Container.GetComponent<Collider>().enabled = true;

        // A second call before the tween finishes replaces the earlier callback, so the earlier
        // callback never fires.
        m_tweenCallback = a_callback;
        m_positionTween.PlayReverse();

        if(OnBringForward != null)
        {
            OnBringForward(this);
        }
    }

    private void OnTweenFinish()
    {
        if(m_tweenCallback != null)
        {
            m_tweenCallback(this);
            m_tweenCallback = null;
        }
    }

    public void Expand()
    {
        // The browser layout is built only once. Calling Expand again while already expanded just
        // refreshes the summaries.
        if(!(Container.Layout is AltCardBrowserLayout))
        {
            Container.GetComponent<Collider>().enabled = false;
            m_transition.SetAutoHide(false);

            AltCardBrowserLayout layout = Container.SetLayout(m_expandedLayoutPrefab) as AltCardBrowserLayout;
            // The layout is given the card count before the cards are repositioned, and it calls
            // OnPageChange whenever the page changes.
            layout.CardCount = Container.Cards.Count;
            layout.OnPageChange += new AltCardBrowserLayout.PageChangeDelegate(OnPageChange);
            
            Vector3 offset;
            Vector3 lp = transform.localPosition;
            // The slot's local X position is negated, while Y and Z are kept as they are.
            offset = new Vector3(-lp.x, transform.localPosition.y, transform.localPosition.z);
            layout.RootPosOffset = offset;

            Container.RepositionCards();

            m_browser.AttachEvents();

            if(OnExpand != null)
            {
                OnExpand(this);
            }
        }

        RefreshLabels();
    }

    /// <summary>
    /// Retract always restores the collider, the transition and the normal layout. It destroys
    /// every summary and resets both indices to -1, so the next Expand rebuilds the summaries from
    /// scratch.
    /// </summary>
    public void Retract()
    {
        Container.GetComponent<Collider>().enabled = true;
        m_transition.SetAutoShow(0f, false);

        AltCardBrowserLayout cardLayout = Container.Layout as AltCardBrowserLayout;
        if(cardLayout != null)
        {
            // Removing a newly created delegate works because delegate equality compares the
            // target and the method.
            cardLayout.OnPageChange -= new AltCardBrowserLayout.PageChangeDelegate(OnPageChange);
        }

        m_browser.DetachEvents();

        Container.SetLayout(Container.LayoutPrefab);
        Container.RepositionCards(0.2f, 0.2f);

        foreach (InventoryCardSummary summary in m_cardSummaries) {
            ObjectUtils.Destroy(summary);
        }
        m_cardSummaries.Clear();
        m_StartIndex = -1;
        m_EndIndex = -1;
        if(OnRetract != null)
        {
            OnRetract(this);
        }
    }

    private void OnPageChange()
    {
        RefreshLabels();
    }

    public void RefreshCardTemplates()
    {
        for(int cardIndex = 0; cardIndex < Container.Cards.Count; cardIndex++)
        {
            Card card = Container.Cards[cardIndex];
            // Only cards that have a template get their darkening updated.
            if(card.CardTemplate != null)
            {
                Container.UpdateCardDarken(card);
            }
        }
    }

    #endregion
}
