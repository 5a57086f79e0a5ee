/*
 * Moves a card into a dedicated zoom container at one of six preset poses, then waits for the
 * player or a timer to confirm or cancel it. Zoom deals the card into the container, or skips the
 * deal if it is already there, and may trigger an event before OnZoomArrived runs. OnZoomArrived
 * either runs a confirm, cancel or arrival callback at once when the card is not in the container,
 * or fills the info panel and then wires selection and context text or starts the confirm timer.
 * Confirm and Cancel share the m_processingInput guard and both end in ExecuteAction, which
 * restores the selection state SelectCard saved and clears the timer.
 */
using System;
using UnityEngine;

using Fentera;
using NodeCanvas.Framework;

public class CardZoom : MonoBehaviour
{
    [SerializeField]
    private CardContainer m_container;
        
    [SerializeField]
    private Transform m_centrePos;

    [SerializeField]
    private Transform m_leftPos;

    [SerializeField]
    private Transform m_rightPos;

    [SerializeField]
    private Transform m_wheelPos;

    [SerializeField]
    private Transform m_pendulumPos;

    [SerializeField]
    private Transform m_farLeftPos;

    /// <summary>
    /// Whether the group's selection was blocked before SelectCard unlocked it; ExecuteAction
    /// blocks it again if so and unlocks it otherwise.
    /// </summary>
    private bool m_reblockSelection;

    /// <summary>
    /// Set by Confirm or Cancel and reset at the end of ExecuteAction, so a confirm or cancel
    /// raised while another's action is still running is ignored.
    /// </summary>
    private bool m_processingInput = false;

    /// <summary>
    /// Seconds left before m_timedData confirms itself; it only counts down while m_timedData is
    /// set.
    /// </summary>
    private float m_confirmTimer;
    private ZoomData m_timedData;

    public static readonly float DefaultConfirmTime = 1.0f;

    /// <summary>
    /// The container's own layout, captured in Awake and used when a request gives no LayoutPrefab.
    /// </summary>
    private CardContainerLayout m_defaultLayoutPrefab = null;

    public enum PositionType
    {
        Centre,
        Left,
        Right,
        Wheel,
        Pendulum,
        FarLeft
    }

    /// <summary>
    /// One zoom request, carried through every step and callback for its card.
    /// </summary>
    public class ZoomData
    {
        public Card Card;

        /// <summary>
        /// When set, an event of this type is triggered for the card and arrival handling waits for
        /// its callback; null handles arrival directly.
        /// </summary>
        public Type EventType;

        public Action<Card> ConfirmAction;
        public IStringLibraryReader ConfirmText;

        public Action<Card> CancelAction;
        public IStringLibraryReader CancelText;

        public IStringLibraryReader TitleText;
        public object[] TitleArgs;

        public PositionType Position;

        public CardInfoPanel InfoPanel;

        /// <summary>
        /// Negative (the default) waits for player input; zero or more confirms automatically after
        /// that many seconds, without wiring selection or actions.
        /// </summary>
        public float ConfirmTime = -1.0f;
        public float DealDuration = 0.5f;

        /// <summary>
        /// Called with this data once the card is zoomed, or with null when the card is not in the
        /// container and no confirm or cancel action was given.
        /// </summary>
        public Action<ZoomData> OnZoomArrived;

        public CardContainerLayout LayoutPrefab;

        /// <summary>
        /// Passed to Card.TriggerSting on arrival; null or empty triggers nothing.
        /// </summary>
        public string Sting;

        public StringLibrary contextStringLibrary;
    }


    public CardContainer Container
    {
        get { return m_container; }
    }

    private void Awake()
    {
        // Captured before any Zoom calls SetLayout, so it keeps the container's starting layout.
        m_defaultLayoutPrefab = Container.LayoutPrefab;
        Container.TransitionCardInEvent += OnTransitionCardIn;
        Container.CardRemovedEvent += OnCardRemoved;
    }

    private void OnDestroy()
    {
        Container.TransitionCardInEvent -= OnTransitionCardIn;
        Container.CardRemovedEvent -= OnCardRemoved;
    }

    private void Update()
    {
        if (m_timedData != null)
        {
            m_confirmTimer -= Time.deltaTime;
            // Example: with ConfirmTime 1.0 the data confirms about one second after arrival;
            // ExecuteAction clears m_timedData, which stops the countdown.
            if (m_confirmTimer <= 0.0f)
            {
                Confirm(m_timedData);
            }
        }
    }

    public void Zoom(ZoomData a_data)
    {
        // The container is only moved and re-laid out when the card comes from elsewhere; a card
        // already here goes straight to arrival.
        if (a_data.Card.Container != Container)
        {
            // GetPosition throws NotSupportedException for a value outside the enum.
            Transform pos = GetPosition(a_data.Position);
            Container.transform.localPosition = pos.localPosition;
            Container.transform.localRotation = pos.localRotation;
            Container.transform.localScale = pos.localScale;

            CardContainerLayout layout = a_data.LayoutPrefab;
            if (layout == null)
            {
                layout = m_defaultLayoutPrefab;
            }
            Container.SetLayout(layout);

            Card.Deal(new Card.DealData()
            {
                Card = a_data.Card,
                ToContainer = Container,
                Duration = a_data.DealDuration,
                Callback = (c, cc) =>
                {
                    TriggerEvent(a_data, OnZoomArrived);
                },
                ContainerArriveEffect = string.Empty,
                ContainerLeaveEffect = string.Empty
            });
        }
        else
        {
            TriggerEvent(a_data, OnZoomArrived);
        }        
    }

    private void TriggerEvent(ZoomData a_data, Action<ZoomData> a_callback)
    {
        if (a_data.EventType != null)
        {
            // The arrival callback is handed to EventManager.Trigger as its completion callback
            // instead of running here.
            EventManager.Trigger(a_data.EventType, Agent.Make(a_data.Card), a => a_callback(a_data));
        }
        else
        {
            a_callback(a_data);
        }
    }

    private void SelectCard(Card a_card)
    {
        UISelectableGroup group = Container.SelectableGroup;

        group.DefaultSelectable = a_card.Selectable;

        // The block state is saved before unlocking so ExecuteAction can restore it.
        m_reblockSelection = group.Selection.IsBlocked;
        UISelection.UnlockHoveredObject(group);
        UISelection.UnlockGroup(group);

        UISelection.TryClearGroup(group);
        UISelection.TryClearHover(group);

        // The group and hover are only locked onto the card when it could be set as the group's
        // selection.
        if (UISelection.TrySetGroup(group, a_card.Selectable))
        {
            UISelection.LockGroup(group, null);
            UISelection.LockHoveredObject(group);
        }
    }

    private void OnZoomArrived(ZoomData a_data)
    {
        if (!string.IsNullOrEmpty(a_data.Sting))
        {
            a_data.Card.TriggerSting(a_data.Sting);
        }

        // The card is not in the container: the first of ConfirmAction, CancelAction or
        // OnZoomArrived that is set runs with null, and no panel, timer or selection is set up.
        if (a_data.Card.Container != Container)
        {
            UISelectableGroup group = Container.SelectableGroup;
            UISelection.UnlockGroup(group);
            UISelection.UnlockHoveredObject(group);

            if (a_data.ConfirmAction != null)
            {
                a_data.ConfirmAction(null);
            }
            else if (a_data.CancelAction != null)
            {
                a_data.CancelAction(null);
            }
            else if (a_data.OnZoomArrived != null)
            {
                a_data.OnZoomArrived(null);
            }
        }
        else
        {
            if (a_data.InfoPanel != null)
            {
                a_data.InfoPanel.Set(a_data.Card, 0.0f);
            }

            if (a_data.OnZoomArrived != null)
            {
                a_data.OnZoomArrived(a_data);
            }

            // A negative ConfirmTime hands control to the player; otherwise the timer runs and no
            // actions are bound to the card.
            if (a_data.ConfirmTime < 0.0f)
            {
                SelectCard(a_data.Card);
                SetActions(a_data);
            }
            else
            {
                m_confirmTimer = a_data.ConfirmTime;
                m_timedData = a_data;
            }
        }
    }

    private void SetActions(ZoomData a_data)
    {
        UISelectableGroup group = Container.SelectableGroup;
        group.ContextStringLibrary = a_data.contextStringLibrary;
        // Selecting the card only confirms when a ConfirmAction exists, and cancelling only works
        // when a CancelAction exists; otherwise the card's action is null.
        a_data.Card.Selectable.SelectAction = a_data.ConfirmAction != null ? s => Confirm(a_data) : (Action<UISelectable>)null;
        Container.SelectableGroup.SelectContextText = a_data.ConfirmText;
        a_data.Card.Selectable.CancelAction = a_data.CancelAction != null ? s => Cancel(a_data) : (Action<UISelectable>)null;
        Container.SelectableGroup.CancelContextText = a_data.CancelText;
        Container.SelectableGroup.TitleContextText = a_data.TitleText;
        Container.SelectableGroup.TitleContextParams = a_data.TitleArgs;

        // Refreshed so the nav bar shows the new context texts.
        UI2D.Instance.PrimaryNavBar.Refresh();
    }

    /// <summary>
    /// Entry points for other code; they pass through the same m_processingInput guard as player
    /// input.
    /// </summary>
    public void SendCancel(ZoomData a_data)
    {
        Cancel(a_data);
    }

    public void SendConfirm(ZoomData a_data)
    {
        Confirm(a_data);
    }

    private void Confirm(ZoomData a_data)
    {
        if (!m_processingInput)
        {
            m_processingInput = true;

            // The zoom title is cleared before the action runs so the nav bar stops showing it.
            Container.SelectableGroup.TitleContextText = null;
            Container.SelectableGroup.TitleContextParams = null;
            UI2D.Instance.PrimaryNavBar.Refresh();

            UIManager.Instance.TriggerEffect("zoom_confirm");
            if (a_data.InfoPanel != null)
            {
                a_data.InfoPanel.Set(null, 0.0f);
            }
            // The action receives the container's TopCard rather than a_data.Card.
            ExecuteAction(a_data.ConfirmAction);
        }
    }

    private void Cancel(ZoomData a_data)
    {
        if (!m_processingInput)
        {
            m_processingInput = true;

            Container.SelectableGroup.TitleContextText = null;
            Container.SelectableGroup.TitleContextParams = null;
            UI2D.Instance.PrimaryNavBar.Refresh();

            UIManager.Instance.TriggerEffect("zoom_cancel");
            if (a_data.InfoPanel != null)
            {
                a_data.InfoPanel.Set(null, 0.0f);
            }
            ExecuteAction(a_data.CancelAction);
        }
    }

    private void ExecuteAction(Action<Card> a_action)
    {
        UISelectableGroup group = Container.SelectableGroup;
        // A timed zoom never runs SelectCard, so m_reblockSelection then keeps the value from the
        // last zoom that did.
        if (m_reblockSelection)
        {
            UISelection.BlockSelection(group);
        }
        else
        {
            UISelection.UnlockGroup(group);
        }

        if (a_action != null)
        {
            a_action(Container.TopCard);
        }

        // Clearing m_timedData stops Update's countdown; m_processingInput is reset last so later
        // confirm or cancel calls are accepted again.
        m_timedData = null;
        m_processingInput = false;
    }

    private void OnTransitionCardIn(Card a_card)
    {
        // Darkens only when Cards is empty as the event fires.
        if (Container.Cards.Count == 0)
        {
            UI3D.Instance.Darken(true);
        }

        TriggerVoice(a_card);
    }

    private void OnCardRemoved(Card a_card)
    {
        if (Container.Cards.Count == 0)
        {
            UI3D.Instance.Darken(false);
        }
    }

    private Transform GetPosition(PositionType a_pos)
    {
        switch (a_pos)
        {
            case PositionType.Centre:
                return m_centrePos;
            case PositionType.Left:
                return m_leftPos;
            case PositionType.Right:
                return m_rightPos;
            case PositionType.Wheel:
                return m_wheelPos;
            case PositionType.Pendulum:
                return m_pendulumPos;
            case PositionType.FarLeft:
                return m_farLeftPos;
        }

        throw new NotSupportedException();
    }

    private void TriggerVoice(Card a_card)
    {
        // The view-card voice is skipped only for encounter cards while an Encounter instance
        // exists.
        if(!(a_card is EncounterCard && Encounter.Instance != null))
        {
            Voice.Instance.PostTrigger(Voice.Trigger.ViewCard);
        }
    }
}
