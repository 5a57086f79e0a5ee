using System.Collections.Generic;
using Fentera.Data;

/// <summary>
/// Totals scores and keeps a profile's score history and high scores, per challenge card,
/// companion card and companion type.
/// </summary>
public static class ScoreUtils
{
	public static int CalculateTotal(ScoreData a_score)
	{
		int total = 0;
		for (int i = 0; i < a_score.Entries.Count; i++)
		{
			total += a_score.Entries[i].Value;
		}
		return total;
	}

	/// <summary>
	/// The high score of the challenge, companion and companion type of a_score, or null when
	/// there is none yet.
	/// </summary>
	public static ScoreData GetHighScore(ProfileData a_profile, ScoreData a_score)
	{
		return Find(a_profile.HighScores, a_score.ChallengeCard, a_score.Companion, a_score.CompanionType);
	}

	/// <summary>
	/// The most recent scored run with that challenge, companion and companion type, or null.
	/// </summary>
	public static ScoreData GetLastScore(ProfileData a_profile, string a_challengeCard, string a_companion, int a_companionType)
	{
		List<ScoreData> history = a_profile.ScoreHistory;
		for (int i = history.Count - 1; i >= 0; i--)
		{
			if (Matches(history[i], a_challengeCard, a_companion, a_companionType))
			{
				return history[i];
			}
		}
		return null;
	}

	/// <summary>
	/// How many scored runs there were with that challenge, companion and companion type.
	/// </summary>
	public static int GetHistory(ProfileData a_profile, string a_challengeCard, string a_companion, int a_companionType)
	{
		int count = 0;
		List<ScoreData> history = a_profile.ScoreHistory;
		for (int i = 0; i < history.Count; i++)
		{
			if (Matches(history[i], a_challengeCard, a_companion, a_companionType))
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Adds a copy of a_score to the profile's history.
	/// </summary>
	public static void SaveRun(ProfileData a_profile, ScoreData a_score)
	{
		a_profile.ScoreHistory.Add(new ScoreData(a_score));
	}

	/// <summary>
	/// Keeps a copy of a_score as the high score when there is none for its challenge, companion
	/// and companion type, or when it totals more than the one kept.
	/// </summary>
	public static void TrySetHighScore(ProfileData a_profile, ScoreData a_score)
	{
		ScoreData highScore = GetHighScore(a_profile, a_score);
		if (highScore == null)
		{
			a_profile.HighScores.Add(new ScoreData(a_score));
		}
		else if (CalculateTotal(a_score) > CalculateTotal(highScore))
		{
			a_profile.HighScores[a_profile.HighScores.IndexOf(highScore)] = new ScoreData(a_score);
		}
	}

	/// <summary>
	/// The best total on the current challenge whatever the companion: the best of a_score and the
	/// challenge's high scores.
	/// </summary>
	public static int CalculateBestCompanionFreeScore(ProfileData a_profile, int a_score)
	{
		string challengeCard = Challenge.Instance.Card.CardData.Id;
		int best = a_score;
		for (int i = 0; i < a_profile.HighScores.Count; i++)
		{
			ScoreData highScore = a_profile.HighScores[i];
			if (highScore.ChallengeCard == challengeCard)
			{
				int total = CalculateTotal(highScore);
				if (total > best)
				{
					best = total;
				}
			}
		}
		return best;
	}

	static ScoreData Find(List<ScoreData> a_scores, string a_challengeCard, string a_companion, int a_companionType)
	{
		for (int i = 0; i < a_scores.Count; i++)
		{
			if (Matches(a_scores[i], a_challengeCard, a_companion, a_companionType))
			{
				return a_scores[i];
			}
		}
		return null;
	}

	static bool Matches(ScoreData a_score, string a_challengeCard, string a_companion, int a_companionType)
	{
		return a_score.ChallengeCard == a_challengeCard && a_score.Companion == a_companion && a_score.CompanionType == a_companionType;
	}
}
