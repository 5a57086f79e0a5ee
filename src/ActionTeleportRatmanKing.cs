using UnityEngine;

/// <summary>
/// The Ratman King vanishes and reappears at one of his teleport points, other than the one he is
/// nearest to. His allies are told with a StimulusRatmanKingReaction so they can react to the
/// move.
/// </summary>
public class ActionTeleportRatmanKing : Fentera.Action
{
	[SerializeField] private Transform[] m_destinations = new Transform[0];
	[SerializeField] private string m_disappearEffect = "disappear";
	[SerializeField] private string m_reappearEffect = "reappear";

	private AIController m_controller;

	protected override void Start()
	{
		base.Start();

		m_controller = Actor.GetComponent<AIController>();
	}

	public override bool Begin()
	{
		if (!base.Begin())
		{
			return false;
		}

		Transform destination = PickDestination();
		if (destination != null)
		{
			Trigger(m_disappearEffect);
			m_controller.Teleport(null, destination.position, destination.rotation);
			Trigger(m_reappearEffect);

			Targetable self = ActorTargetable;
			foreach (Targetable targetable in CombatManager.Instance.Targets)
			{
				if (targetable != self && self.IsAlly(targetable))
				{
					Actor ally = targetable.GetComponent<Actor>();
					if (ally != null)
					{
						ally.PostStimulus(new StimulusRatmanKingReaction(this));
					}
				}
			}
		}

		Complete();
		return true;
	}

	private Transform PickDestination()
	{
		if (m_destinations.Length == 0)
		{
			return null;
		}

		// The point he stands nearest to is left out, so he always moves.
		Vector3 position = ActorTransform.position;
		int nearest = 0;
		for (int i = 1; i < m_destinations.Length; i++)
		{
			if (Vector3.Distance(m_destinations[i].position, position) < Vector3.Distance(m_destinations[nearest].position, position))
			{
				nearest = i;
			}
		}

		if (m_destinations.Length == 1)
		{
			return m_destinations[0];
		}

		int pick = Random.Range(0, m_destinations.Length - 1);
		if (pick >= nearest)
		{
			pick++;
		}
		return m_destinations[pick];
	}

	private void Trigger(string a_effect)
	{
		if (!string.IsNullOrEmpty(a_effect) && m_controller.EffectSet != null)
		{
			m_controller.EffectSet.Trigger(a_effect, m_controller.Model);
		}
	}
}
