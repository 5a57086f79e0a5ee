using System;

/// <summary>
/// A reward token of a card set: Id names the reward.
/// </summary>
[Serializable]
public class FortuneToken
{
	public string Id;
}
