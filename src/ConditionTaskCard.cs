using NodeCanvas.Framework;

/// <summary>
/// Base of the conditions checked on a card: the agent is a card link, and Card is the card it
/// resolves to.
/// </summary>
public abstract class ConditionTaskCard : ConditionTask<CardLink>
{
	public Card Card
	{
		get
		{
			CardLink cardLink = base.agentObject;
			if (cardLink != null)
			{
				return cardLink.Resolve();
			}
			return null;
		}
	}
}
