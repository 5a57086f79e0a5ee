/*
 * Base for tasks that store something derived from the activation owner of the card running this
 * task; subclasses decide what. m_target becomes null when there is no owning card or no
 * activation owner.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

public abstract class GetCardActivationOwnerTask<T> : ActionTask where T : class
{
	[SerializeField]
	[HideInInspector]
	public BBParameter<T> m_target = new BBParameter<T>();

	protected override string info => $"{base.info} and store in {m_target}";

	protected override void OnExecute()
	{
		T val = null;
		Card ownerCard = CardProcessor.GetOwnerCard(ownerSystem);
		if (ownerCard != null)
		{
			ICardProcessorOwner actionOwner = ownerCard.ActivationOwner;
			if (actionOwner != null)
			{
				val = GetCardActivationOwner(actionOwner);
			}
		}
		m_target.value = val;
		EndAction();
	}

	/// <summary>
	/// Only called with a non-null owner.
	/// </summary>
	protected abstract T GetCardActivationOwner(ICardProcessorOwner a_cardProcessorOwner);
}
