/*
 * Zooms the agent's card with a retry prompt and, once the zoom arrives, binds the F3 button to a
 * retry. Continue resets the display and finishes. Retry confirms the zoom and resets the display.
 * It then arms a pendulum replay with the blackboard offsets, registers the agent as a replay
 * tracker and stops further replay prompts. An optional confirm task can run before finishing.
 * Every path ends by sending the card back, and the action ends in that callback.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Pendulum Replay")]
[Category("Pendulum")]
public class PendulumReplayTask : ActionTask, ITaskHolder
{
    [SerializeField]
    [HideInInspector]
    public ActionTask m_confirmTask;

    private Card m_cardAgent = null;

    [SerializeField]
    [HideInInspector]
    public BBParameter<int> m_difficultyOffset = 0;

    [SerializeField]
    [HideInInspector]
    public BBParameter<float> m_timeOffset = 0.0f;

    protected override void OnExecute()
    {
        System.Action<Card> cancelAction = (c) =>
            {
                ResetCardDisplay(c);
                OnComplete(c);
            };

        // Cached so OnComplete can send the same card back.
        m_cardAgent = agent.GetComponent<Card>();
        CardZoom.ZoomData zoomData = new CardZoom.ZoomData
        {
            Card = m_cardAgent,
            CancelAction = cancelAction,
            CancelText = UIStrings.Instance.Continue,
            TitleText = UIStrings.Instance.PendulumRetryPrompt,
            Position = CardZoom.PositionType.Pendulum,
            OnZoomArrived = OnZoomArrived
        };
        UI3D.Instance.CardZoom.Zoom(zoomData);
    }

    private void OnZoomArrived(CardZoom.ZoomData a_zoomData)
    {
        // Captures the zoom data so the F3 handler confirms the zoom that just arrived.
        System.Action<CardZoom.ZoomData> redrawAction = (z) =>
            {
                UI3D.Instance.CardZoom.SendConfirm(z);
                ResetCardDisplay(z.Card);
                OnRedraw(z.Card);
            };

        NavBarButton.Data f3Data = new NavBarButton.Data
        {
            Action = (s) => redrawAction(a_zoomData),
            Text = UIStrings.Instance.Retry
        };
        UI2D.Instance.PrimaryNavBar.SetF3Button(f3Data);
    }

    private void ResetCardDisplay(Card a_card)
    {
        a_card.Flipped = false;
        UI3D.Instance.CardZoom.Container.SelectableGroup.TitleContextText = UIStrings.Instance.PendulumRetryPrompt;
        // Clearing F3 keeps a retry from firing after either choice was made.
        UI2D.Instance.PrimaryNavBar.ClearF3Button();
    }

    private void OnRedraw(Card a_card)
    {
        Pendulum pendulum = CardTable.Instance.Pendulum;
        pendulum.Replay = new PendulumReplay
        {
            DifficultyOffset = m_difficultyOffset.value,
            TimeOffset = m_timeOffset.value
        };

        pendulum.ReplayTrackers.Add(agent);
        // Prevents the pendulum from offering another replay.
        pendulum.CanPromptReplay = false;

        if (m_confirmTask != null)
        {
            // Completion waits for the confirm task's callback, whatever status it reports.
            m_confirmTask.ExecuteAction(agent, (s) => OnComplete(a_card));
        }
        else
        {
            OnComplete(a_card);
        }
    }

    private void OnComplete(Card a_card)
    {
        // Uses the cached agent card rather than the parameter.
        m_cardAgent.Back(OnCardBack);
    }

    private void OnCardBack(Card a_card, CardContainer a_container)
    {
        EndAction();
    }

    protected override string info
    {
        get { return "Activate Pendulum Replay"; }
    }

    /// <summary>
    /// Exposes the nested confirm task to whatever walks task holders.
    /// </summary>
    public IEnumerable<Task> Tasks
    {
        get
        {
            if (m_confirmTask != null)
            {
                yield return m_confirmTask;
            }
        }
    }
}
