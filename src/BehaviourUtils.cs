using UnityEngine;

/// <summary>
/// Finds, for a behaviour placed under an actor, the action and actor it belongs to, and the
/// components of itself or of its target.
/// </summary>
public class BehaviourUtils
{
	/// <summary>
	/// Whose component is wanted: the behaviour's own actor, or the target of that actor.
	/// </summary>
	public enum Context
	{
		Self,
		Target,
	}

	public static Fentera.Action GetAction(Component a_component)
	{
		return a_component.GetComponentInParent<Fentera.Action>();
	}

	public static Actor GetActor(Component a_component)
	{
		return a_component.GetComponentInParent<Actor>();
	}

	/// <summary>
	/// Self: the T among a_gameObject and its parents. Target: the T on the target of the
	/// targetable among a_gameObject and its parents; null when it has no AI target.
	/// </summary>
	public static T GetContext<T>(GameObject a_gameObject, Context a_context) where T : Component
	{
		switch (a_context)
		{
			case Context.Self:
				return a_gameObject.transform.GetComponentInParent<T>();

			case Context.Target:
				Targetable targetable = a_gameObject.transform.GetComponentInParent<Targetable>();
				if (targetable == null || targetable.AIController == null)
				{
					return null;
				}

				Targetable target = targetable.AIController.Target;
				return target != null ? target.GetComponent<T>() : null;

			default:
				throw new System.NotSupportedException();
		}
	}

	public static Targetable GetContextTargetable(Component a_component, Context a_context)
	{
		return GetContext<Targetable>(a_component.gameObject, a_context);
	}

	public static Controller GetContextController(Component a_component, Context a_context)
	{
		return GetContext<Controller>(a_component.gameObject, a_context);
	}
}
