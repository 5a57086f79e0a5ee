/*
 * Gives graph actions the companion card their agent link resolves to, or null when there is no
 * agent or the card is of another type.
 */
using NodeCanvas.Framework;

public abstract class ActionTaskCompanionCard : ActionTask<CardLink>
{
	public CompanionCard Card
	{
		get
		{
			CardLink cardLink = base.agentObject;
			if (cardLink != null)
			{
				return cardLink.Resolve() as CompanionCard;
			}
			return null;
		}
	}
}
