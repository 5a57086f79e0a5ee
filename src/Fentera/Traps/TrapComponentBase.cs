/*
 * Base class for the parts a Trap drives. In Awake, each part registers itself with the Trap found
 * on its own object or on a parent, and every virtual hook does nothing by default.
 */
using UnityEngine;

namespace Fentera.Traps
{
	public abstract class TrapComponentBase : MonoBehaviour
	{
		protected virtual void Awake()
		{
			Trap trap = gameObject.GetComponent<Trap>() ?? ObjectUtils.GetParent<Trap>(transform);
			if (trap != null)
			{
				trap.Components.Add(this);
				return;
			}
			
			Debug.LogWarning("Failed to register trap component with trap. Trap not found");
		}

		public virtual void OnTrigger()
		{
		}

		public virtual void OnDisable()
		{
		}

		public virtual void OnCycleComplete()
		{
		}

		public virtual void OnUpdate(float a_alpha)
		{
		}
	}
}
