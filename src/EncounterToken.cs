using System;

/// <summary>
/// A reward token that brings an encounter card, named by CardId.
/// </summary>
[Serializable]
public class EncounterToken : FortuneToken
{
	public string CardId;
}
