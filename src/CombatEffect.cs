using UnityEngine;

/// <summary>
/// One effect of a combat effect container (an attack, an attribute set, a modifier, a trap),
/// placed as a child of the container's effects transform. An effect changes the stat it names on
/// the target: Health through the target's Destroyable (negative amounts damage, positive ones
/// heal), MaxHealth through its Destroyable's maximum, WraithDrain on its Controller, and
/// PoisonStacks on the player (counted in CombatStats, they carry over after the fight). MaxHealth
/// and WraithDrain changes are taken back when the effect is reverted; the others stay.
/// </summary>
public class CombatEffect : MonoBehaviour
{
	public enum StatType
	{
		Health,
		MaxHealth,
		WraithDrain,
		PoisonStacks,
	}

	[SerializeField] private StatType m_stat = StatType.Health;
	[SerializeField] private float m_amount;
	[SerializeField] private Destroyable.DamageType m_damageType = Destroyable.DamageType.Default;
	[SerializeField] private string m_effect;

	private static bool s_canProcess = true;

	/// <summary>
	/// While false no effect is applied; the level states turn it on as a fight loads and off once
	/// it is over.
	/// </summary>
	public static bool CanProcess
	{
		get { return s_canProcess; }
		set { s_canProcess = value; }
	}

	/// <summary>
	/// Applies every effect of the container to the target. Returns a mask with bit i set for each
	/// effect i that took hold; Revert takes that mask back.
	/// </summary>
	public static int Apply(ICombatEffectContainer a_container, CombatTarget a_target, Transform a_origin)
	{
		if (!s_canProcess || a_target == null || a_target.Targetable == null)
		{
			return 0;
		}

		int mask = 0;
		CombatEffect[] effects = a_container.CombatEffects;
		for (int i = 0; i < effects.Length && i < 32; i++)
		{
			if (effects[i] != null && effects[i].OnApply(a_container, a_target.Targetable, a_origin))
			{
				mask |= 1 << i;
			}
		}
		return mask;
	}

	/// <summary>
	/// Takes back, on the target, the effects of the container whose bits are set in the mask.
	/// </summary>
	public static void Revert(ICombatEffectContainer a_container, CombatTarget a_target, int a_mask)
	{
		if (a_target == null || a_target.Targetable == null)
		{
			return;
		}

		CombatEffect[] effects = a_container.CombatEffects;
		for (int i = 0; i < effects.Length && i < 32; i++)
		{
			if ((a_mask & (1 << i)) != 0 && effects[i] != null)
			{
				effects[i].OnRevert(a_container, a_target.Targetable);
			}
		}
	}

	/// <summary>
	/// True when the effect took hold on the target.
	/// </summary>
	protected virtual bool OnApply(ICombatEffectContainer a_container, Targetable a_target, Transform a_origin)
	{
		if (!ChangeStat(a_container, a_target, m_amount))
		{
			return false;
		}

		if (!string.IsNullOrEmpty(m_effect) && a_container.EffectSet != null)
		{
			a_container.EffectSet.Trigger(m_effect, ModelUtils.GetModel(a_target));
		}
		return true;
	}

	protected virtual void OnRevert(ICombatEffectContainer a_container, Targetable a_target)
	{
		if (m_stat == StatType.MaxHealth || m_stat == StatType.WraithDrain)
		{
			ChangeStat(a_container, a_target, -m_amount);
		}
	}

	protected bool ChangeStat(ICombatEffectContainer a_container, Targetable a_target, float a_amount)
	{
		switch (m_stat)
		{
			case StatType.Health:
			{
				Destroyable destroyable = a_target.Destroyable;
				if (destroyable == null || destroyable.IsDead)
				{
					return false;
				}

				if (a_amount < 0.0f)
				{
					destroyable.ApplyDamage(new Destroyable.Damage { Container = a_container, DamageType = m_damageType, Amount = -a_amount });
				}
				else if (a_amount > 0.0f)
				{
					destroyable.ApplyHeal(new Destroyable.Heal { Container = a_container, Amount = a_amount });
				}
				return true;
			}

			case StatType.MaxHealth:
			{
				Destroyable destroyable = a_target.Destroyable;
				if (destroyable == null || destroyable.IsDead)
				{
					return false;
				}

				if (destroyable.CurrentMaxHealth <= 0.0f)
				{
					// Not started yet: only the maximum changes, and the Destroyable starts at full
					// health of it.
					destroyable.MaxHealth = destroyable.MaxHealth + a_amount;
				}
				else
				{
					destroyable.ApplyMaxHealthChange(new Destroyable.Heal { Container = a_container, Amount = a_amount });
				}
				return true;
			}

			case StatType.WraithDrain:
			{
				Controller controller = a_target.Controller;
				if (controller == null)
				{
					return false;
				}

				controller.WraithDrain += Mathf.RoundToInt(a_amount);
				return true;
			}

			case StatType.PoisonStacks:
			{
				if (a_target.GetComponent<PlayerController>() == null)
				{
					return false;
				}

				CombatStats.Instance.AddPoisonStacks(Mathf.RoundToInt(a_amount));
				return true;
			}

			default:
				throw new System.NotSupportedException();
		}
	}
}
