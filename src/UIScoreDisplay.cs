using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The end-of-run scoreboard: the run's score and the best one, counted up when animated, and the
/// companion to restart with, which the companion button steps through the companions of the
/// player's deck. Closing it (restart or continue) raises OnCloseEvent with the choice.
/// </summary>
public class UIScoreDisplay : MonoBehaviour
{
    public enum CloseAction
    {
        Continue,
        Restart,
    }

    [SerializeField] private GameObject m_background;
    [SerializeField] private UILabel m_scoreLabel;
    [SerializeField] private UILabel m_bestScoreLabel;
    [SerializeField] private GameObject m_bestScoreContainer;
    [SerializeField] private UISelectableGroup m_selectableGroup;
    [SerializeField] private UISelectable m_continueButton;
    [SerializeField] private UISelectable m_restartButton;
    [SerializeField] private UISelectable m_companionButton;
    [SerializeField] private UILabel m_companionLabel;
    [SerializeField] private float m_countDuration = 1.5f;

    public Action<CloseAction, UIScoreDisplay> OnCloseEvent;

    private int m_score;
    private int m_bestScore;

    /// <summary>
    /// The companion picked for a restart: the run's until the companion button picks another.
    /// </summary>
    public CompanionCard CurrentCompanion { get; private set; }

    private void Awake()
    {
        m_continueButton.SelectAction = s => Close(CloseAction.Continue);
        m_restartButton.SelectAction = s => Close(CloseAction.Restart);
        m_companionButton.SelectAction = s => PickNextCompanion();
    }

    public void SetBackground(bool a_show)
    {
        m_background.SetActive(a_show);
    }

    /// <summary>
    /// Fills the board with the run's score and, with a_showBest, the best one; a_allowRestart
    /// offers the restart button.
    /// </summary>
    public void DisplayScores(ScoreData a_score, ScoreData a_bestScore, bool a_showBest, bool a_allowRestart)
    {
        m_score = ScoreUtils.CalculateTotal(a_score);
        m_bestScore = a_bestScore != null ? ScoreUtils.CalculateTotal(a_bestScore) : m_score;
        SetCompanion(Player.Instance.CompanionCard);

        m_scoreLabel.text = m_score.ToString();
        m_bestScoreLabel.text = m_bestScore.ToString();
        m_bestScoreContainer.SetActive(a_showBest);
        m_restartButton.gameObject.SetActive(a_allowRestart);
    }

    /// <summary>
    /// Counts the scores up from zero, then gives the board the selection.
    /// </summary>
    public void AnimateScoreboard()
    {
        StartCoroutine(CountUp());
    }

    private IEnumerator CountUp()
    {
        float elapsed = 0f;
        while (elapsed < m_countDuration)
        {
            float t = elapsed / m_countDuration;
            m_scoreLabel.text = Mathf.RoundToInt(m_score * t).ToString();
            m_bestScoreLabel.text = Mathf.RoundToInt(m_bestScore * t).ToString();
            yield return null;
            elapsed += RealTime.deltaTime;
        }

        m_scoreLabel.text = m_score.ToString();
        m_bestScoreLabel.text = m_bestScore.ToString();

        UISelection.UnlockGroup(m_selectableGroup);
        if (UISelection.TrySetGroup(m_selectableGroup))
            UISelection.LockGroup(m_selectableGroup);
    }

    /// <summary>
    /// Picks the companion after the current one (by kind) among those of the player's deck.
    /// </summary>
    private void PickNextCompanion()
    {
        List<Card> companions = Player.Instance.DeckCardSet.Cards.FindAll(c => c is CompanionCard);
        if (companions.Count > 0)
        {
            int current = companions.FindIndex(c => CurrentCompanion != null && ((CompanionCard)c).CompanionTypeMask == CurrentCompanion.CompanionTypeMask);
            SetCompanion((CompanionCard)companions[(current + 1) % companions.Count]);
        }
    }

    private void SetCompanion(CompanionCard a_companion)
    {
        CurrentCompanion = a_companion;
        if (a_companion != null)
        {
            UIUtils.SetLabelText(m_companionLabel, a_companion.Title, a_companion.StringLibrary);
        }
    }

    private void Close(CloseAction a_action)
    {
        UISelection.UnlockGroup(m_selectableGroup);
        UISelection.BlockSelection(m_selectableGroup);

        if (OnCloseEvent != null)
            OnCloseEvent(a_action, this);
    }
}
