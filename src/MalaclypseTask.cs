/*
 * Shows the agent's Card zoomed at the wheel position and lets the player either continue or
 * redraw. Once the zoom arrives, OnZoomArrived puts a redraw button in the nav bar's F3 slot.
 * Continuing resets the display and finishes. Redrawing confirms the zoom, resets the display,
 * adds m_amount respins to the wheel, registers the agent as a replay tracker and turns off replay
 * prompts, then optionally runs m_confirmTask. Both paths end in OnComplete, which reads
 * m_cardAgent, so OnExecute must run first.
 */
using System.Collections;
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Name("Malaclypse Task")]
[Category("Wheel")]
public class MalaclypseTask : ActionTask, ITaskHolder
{
    /// <summary>
    /// Optional follow-up run after a redraw; when null the action completes straight away.
    /// </summary>
    [BlackboardOnly]
    public ActionTask m_confirmTask;

    /// <summary>
    /// Set in OnExecute; OnComplete sends this card back, not the card passed to it.
    /// </summary>
    private Card m_cardAgent;
    [BlackboardOnly]
    public BBParameter<int> m_amount = 1;


    protected override void OnExecute()
    {
        // Cancel path: no respins are added and m_confirmTask is skipped.
        System.Action<Card> cancelAction = (Card c) =>
        {
            ResetCardDisplay(c);
            OnComplete(c);
        };

        m_cardAgent = agent.GetComponent<Card>();

        CardZoom.ZoomData zoomData = new CardZoom.ZoomData()
        {
            Card = m_cardAgent,
            CancelAction = cancelAction,
            CancelText = UIStrings.Instance.Continue,
            TitleText = UIStrings.Instance.PromptRedraw,
            Position = CardZoom.PositionType.Wheel,
            OnZoomArrived = OnZoomArrived
        };

        UI3D.Instance.CardZoom.Zoom(zoomData);
    }

    /// <summary>
    /// Called by CardZoom once the card has arrived, so the redraw button is only offered from then
    /// on.
    /// </summary>
    private void OnZoomArrived(CardZoom.ZoomData a_zoomData)
    {
        System.Action<CardZoom.ZoomData> redrawAction = (z) =>
        {
            UI3D.Instance.CardZoom.SendConfirm(z);
            ResetCardDisplay(z.Card);
            OnRedraw(z.Card);
        };

        NavBarButton.Data info = new NavBarButton.Data()
        {
            Action = (s) => redrawAction(a_zoomData),
            Text = UIStrings.Instance.Redraw
        };

        UI2D.Instance.PrimaryNavBar.SetF3Button(info);
    }

    /// <summary>
    /// Shared by both paths: unflips the card, restores the prompt title and removes the F3 button
    /// so redraw cannot fire again.
    /// </summary>
    private void ResetCardDisplay(Card a_card)
    {
        a_card.Flipped = false;

        UI3D.Instance.CardZoom.Container.SelectableGroup.TitleContextText = UIStrings.Instance.PromptRedraw;
        UI2D.Instance.PrimaryNavBar.ClearF3Button();
    }

    private void OnRedraw(Card a_card)
    {
        CardContainer container = DeckManager.Instance.WheelSpinContainer;

        WheelOfFortune wheel = container.GetComponent<WheelOfFortune>();

        // Adds to any respins already left, e.g. 1 left with m_amount 2 gives 3.
        wheel.RespinsLeft += m_amount.value;

        wheel.ReplayTrackers.Add(agent);

        wheel.CanPromptReplay = false;

        if (this.m_confirmTask == null)
        {
            this.OnComplete(a_card);
            return;
        }

        // The result flag is ignored; completion happens whatever the confirm task reports.
        this.m_confirmTask.ExecuteAction(agent, (bool s) =>
        {
            this.OnComplete(a_card);
        });
    }

    private void OnComplete(Card a_card)
    {
        m_cardAgent.Back();

        EndAction();
    }

    protected override string info
    {
        get
        {
            return "Malaclypse Task\n(while wheel is running)";
        }
    }

    /// <summary>
    /// Yields zero or one task, depending on whether m_confirmTask is set.
    /// </summary>
    public IEnumerable<Task> Tasks { get { if (m_confirmTask != null) { yield return m_confirmTask; } } }
}
