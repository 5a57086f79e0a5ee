/*
 * Picks a game-state test by m_state; an unknown value throws NotSupportedException.
 */
using UnityEngine;

//================================================================================

public class ConditionVoiceIdle : Condition
{
	public enum State
	{
		Attract,
		ChallengeMap,
		DeckBuilder,
		Play,
	}
	
	[SerializeField]
	private State m_state = State.Attract;
	
	public override bool Check()
	{
		switch (m_state)
		{
		case State.Attract:
			return CheckAttract();
		case State.ChallengeMap:
			return CheckChallengeMap();
		case State.DeckBuilder:
			return CheckDeckBuilder();
		case State.Play:
			return CheckPlay();
		default:
			throw new System.NotSupportedException();
		}
	}

	private bool CheckAttract()
	{
		return Game.Instance.ActiveGameState is GameState_Attract;
	}

	/// <summary>
	/// ChallengeMap and DeckBuilder split the same GameState_ChallengeMap state by whether the deck
	/// builder is active, so at most one of them passes at a time.
	/// </summary>
	private bool CheckChallengeMap()
	{
		return (Game.Instance.ActiveGameState is GameState_ChallengeMap) && !CheckDeckBuilder();
	}

	private bool CheckDeckBuilder()
	{
		return (Game.Instance.ActiveGameState is GameState_ChallengeMap) && DeckBuilder.Instance.IsActive;
	}

	private bool CheckPlay()
	{
		// Play matches the GameState_Map state.
		return Game.Instance.ActiveGameState is GameState_Map;
	}
}
