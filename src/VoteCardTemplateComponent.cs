/*
 * Shows a card's share of a chance vote as a whole percentage on a label. SetCard subscribes to
 * vote start and stop on TwitchManager and joins a vote that is already running. OnVoteStarted
 * keeps the vote only if it has an option for this card, and OnVotesChanged rewrites the label on
 * each count change. Stopping the vote or freeing the card unsubscribes and hides the label.
 */
using UnityEngine;

public class VoteCardTemplateComponent : CardTemplateComponent
{
	[SerializeField] private UILabel m_label;
	
	private Card m_card;
	private TwitchManager.Vote m_vote;
	private TwitchManager.VoteOption m_voteOption;

	public override void SetCard(Card a_card)
	{
		m_card = a_card;

		TwitchManager twitchManager = TwitchManager.Instance;
		if (twitchManager)
		{
			twitchManager.OnChanceVoteStarted += OnVoteStarted;
			twitchManager.OnChanceVoteStopped += OnVoteStopped;

			if (twitchManager.ChanceVote != null)
			{
				OnVoteStarted(twitchManager.ChanceVote);
			}
		}

		SetState(m_vote != null && m_voteOption != null);
	}

	protected override void OnFree(Card a_card)
	{
		TwitchManager twitchManager = TwitchManager.Instance;
		if (twitchManager)
		{
			twitchManager.OnChanceVoteStarted -= OnVoteStarted;
			twitchManager.OnChanceVoteStopped -= OnVoteStopped;
		}

		if (m_vote != null)
		{
			m_vote.OnVotesChanged -= OnVotesChanged;

			m_vote = null;
			m_voteOption = null;
		}
		m_card = null;

		SetState(false);
	}

	private void OnVoteStarted(TwitchManager.Vote a_vote)
	{
		m_voteOption = a_vote.Get(m_card);
		if (m_voteOption != null)
		{
			m_vote = a_vote;
			m_vote.OnVotesChanged += OnVotesChanged;
			OnVotesChanged(m_vote);
		}
	}

	private void OnVoteStopped(TwitchManager.Vote a_vote)
	{
		if (a_vote != m_vote)
		{
			return;
		}

		m_vote.OnVotesChanged -= OnVotesChanged;
		m_vote = null;
		m_voteOption = null;

		SetState(false);
	}

	private void OnVotesChanged(TwitchManager.Vote a_vote)
	{
		if (a_vote != m_vote)
		{
			return;
		}

		string labelText = null;
		int totalCount = a_vote.TotalCount;
		// With no votes the text stays null and the label is hidden, which also avoids dividing by
		// zero; 3 of 8 votes gives 37.5, which is floored to 37%.
		if (totalCount > 0)
		{
			int optionCount = m_voteOption.Count;
			labelText = Mathf.FloorToInt((float)optionCount / totalCount * 100).ToString() + "%";
		}

		m_label.text = labelText;
		SetState(!string.IsNullOrEmpty(labelText));
	}

	private void SetState(bool a_show)
	{
		m_label.enabled = a_show;
	}
}
