using System;

/// <summary>
/// A reward token that brings a curse card, named by CardId.
/// </summary>
[Serializable]
public class CurseToken : FortuneToken
{
	public string CardId;
}
