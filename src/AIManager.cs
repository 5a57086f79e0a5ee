/*
 * Coordinates enemy combat AI around each target and team through one scene-wide instance that
 * Awake registers. It supplies radius settings, timing values and per-faction beat multipliers,
 * and it keeps a running AI power total and a combatant list for each team. AddCombatant and
 * RemoveCombatant register an AI on the target's AITarget and update those tallies;
 * GetAITimerValue reads the power total back. Attack permission lives in two slots on AITarget,
 * MeleeAttacker and RangedAttacker: the attack callbacks free a slot and record its last holder,
 * and CanCombatantAttack checks the slots, exclusivity and allied projectiles still in flight.
 * GetIdealBanditMode counts the AIs in each ring to choose melee or ranged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AIManager : MonoBehaviour
{
	/// <summary>
	/// Pairs a faction with its own radius set. GetFactionAIData matches by bitwise AND, so an
	/// entry whose faction combines several flags serves each of them.
	/// </summary>
	[Serializable]
	public class FactionRadius
	{
		public CreatureType faction;

		public AIManagerData data;
	}

	/// <summary>
	/// Min and Max both start at 1. Awake creates one instance for each named CreatureType value,
	/// and GetFactionBeatMultiplier hands it out.
	/// </summary>
	public class BeatMultiplier
	{
		public ModifiableFloat Min = new ModifiableFloat(1f);

		public ModifiableFloat Max = new ModifiableFloat(1f);
	}

	/// <summary>
	/// Five distance radii that are read-only at runtime. The defaults rise as 2, 4, 10, 15, 25,
	/// but nothing here enforces that order.
	/// </summary>
	[Serializable]
	public class AIManagerData
	{
		[SerializeField]
		private float m_targetRadius = 2f;

		[SerializeField]
		private float m_innerRadius = 4f;

		[SerializeField]
		private float m_outerRadius = 10f;

		[SerializeField]
		private float m_rangedRadius = 15f;

		[SerializeField]
		private float m_relaxRadius = 25f;

		public float TargetRadius
		{
			get
			{
				return this.m_targetRadius;
			}
		}

		public float InnerRadius
		{
			get
			{
				return this.m_innerRadius;
			}
		}

		public float OuterRadius
		{
			get
			{
				return this.m_outerRadius;
			}
		}

		public float RangedRadius
		{
			get
			{
				return this.m_rangedRadius;
			}
		}

		public float RelaxRadius
		{
			get
			{
				return this.m_relaxRadius;
			}
		}
	}

	[SerializeField]
	private AIManager.AIManagerData m_normalAIData;

	[SerializeField]
	private AIManager.FactionRadius[] m_factionAIData;

	[SerializeField]
	private AIBeatData m_beatData;

	[SerializeField]
	private AIAttackTiming m_attackTimingRanged;

	[SerializeField]
	private AITimer[] m_timers;

	[SerializeField]
	private ModifiableFloat m_timeAfterSnareUntilNormalAttacks = 1f;

	[SerializeField]
	private ModifiableFloat m_timeAfterKnockdownUntilNormalAttacks = 1f;

	[SerializeField]
	private ModifiableFloat m_timeAfterStunUntilNormalAttacks = 5f;

	[SerializeField]
	private ModifiableFloat m_timeStunBonusWindowCooldown = 8f;

	[SerializeField]
	private ModifiableFloat m_timeComboCounterAIDelay = 1.5f;

	public bool LogPlayerAITarget;

	public bool DrawGizmosNormal = true;

	/// <summary>
	/// Built from m_timers in Awake with Dictionary.Add, so two timers with the same id throw
	/// there.
	/// </summary>
	private Dictionary<string, AITimer> m_timersById = new Dictionary<string, AITimer>();

	/// <summary>
	/// Keyed by TeamType cast to int, and filled with the attacking AI's team, not the target's. It
	/// is a running sum of AIPower: two AIs with power 1.5 and 2 give 3.5, and removing the first
	/// leaves 2.
	/// </summary>
	private Dictionary<int, float> m_powerByTeamType = new Dictionary<int, float>();

	/// <summary>
	/// Keyed by the AI's team and holds the target of each registration. The same target appears
	/// once per AddCombatant call, so GetNumCombatants counts registrations rather than distinct
	/// targets.
	/// </summary>
	private Dictionary<int, List<Targetable>> m_targetablesByTeamType = new Dictionary<int, List<Targetable>>();

	private Dictionary<CreatureType, BeatMultiplier> m_beatMultipliersByFaction = new Dictionary<CreatureType, BeatMultiplier>();

	/// <summary>
	/// The AIManager that ran Awake last. OnDestroy clears it only while it still points at the
	/// dying instance, so a newer instance is never nulled.
	/// </summary>
	private static AIManager m_instance;

	private bool m_rapidAttacks = true;

	public static AIManager Instance
	{
		get
		{
			return AIManager.m_instance;
		}
	}

	public ModifiableFloat TimeAfterSnareUntilNormalAttacks
	{
		get
		{
			return this.m_timeAfterSnareUntilNormalAttacks;
		}
	}

	public ModifiableFloat TimeAfterKnockdownUntilNormalAttacks
	{
		get
		{
			return this.m_timeAfterKnockdownUntilNormalAttacks;
		}
	}

	public ModifiableFloat TimeAfterStunUntilNormalAttacks
	{
		get
		{
			return this.m_timeAfterStunUntilNormalAttacks;
		}
	}

	/// <summary>
	/// Backed by m_timeStunBonusWindowCooldown, which defaults to 8.
	/// </summary>
	public ModifiableFloat TimeFlurryBonusWindowCooldown
	{
		get
		{
			return this.m_timeStunBonusWindowCooldown;
		}
	}

	public ModifiableFloat TimeComboCounterAIDelay
	{
		get
		{
			return this.m_timeComboCounterAIDelay;
		}
	}

	/// <summary>
	/// Scans the entries in array order and returns the first whose faction shares any bit with
	/// a_faction. With entries [A, A|B], asking for B returns the second entry and asking for A
	/// returns the first. A zero a_faction, or no match, falls back to m_normalAIData.
	/// </summary>
	public AIManagerData GetFactionAIData(CreatureType a_faction)
	{
		for (int i = 0; i < this.m_factionAIData.Length; i++)
		{
			if ((this.m_factionAIData[i].faction & a_faction) != 0)
			{
				return this.m_factionAIData[i].data;
			}
		}
		return this.m_normalAIData;
	}

	public AIManagerData NormalAIData
	{
		get
		{
			return this.m_normalAIData;
		}
	}

	public AIBeatData BeatData
	{
		get
		{
			return this.m_beatData;
		}
	}

	public AIAttackTiming AttackTimingRanged
	{
		get
		{
			return this.m_attackTimingRanged;
		}
	}

	public bool RapidAttacks
	{
		get
		{
			return this.m_rapidAttacks;
		}
		set
		{
			this.m_rapidAttacks = value;
		}
	}

	/// <summary>
	/// The singleton is set before the lookups are built. Each value returned by Enum.GetValues
	/// gets a fresh BeatMultiplier, so lookups for named CreatureType values always find one.
	/// </summary>
	private void Awake()
	{
		AIManager.m_instance = this;
		for (int i = 0; i < this.m_timers.Length; i++)
		{
			this.m_timersById.Add(this.m_timers[i].id, this.m_timers[i]);
		}
		Array creatureTypes = Enum.GetValues(typeof(CreatureType));
		for (int j = 0; j < creatureTypes.Length; j++)
		{
			CreatureType creatureType = (CreatureType)creatureTypes.GetValue(j);
			this.m_beatMultipliersByFaction.Add(creatureType, new BeatMultiplier());
		}
	}

	private void OnDestroy()
	{
		if (AIManager.m_instance == this)
		{
			AIManager.m_instance = null;
		}
	}

	/// <summary>
	/// A null target is ignored entirely. The AI is added to the target's AI list and OnAIAdded
	/// runs before the team tallies change. The team comes from the AI's own Targetable component,
	/// so the AI's GameObject needs one.
	/// </summary>
	public void AddCombatant(Targetable a_target, AIController a_ai)
	{
		if (a_target != null)
		{
			AITarget aiTarget = a_target.AITarget;
			aiTarget.AI.Add(a_ai);
			aiTarget.OnAIAdded(a_ai);
			int team = (int)a_ai.GetComponent<Targetable>().Team;
			if (!this.m_powerByTeamType.ContainsKey(team))
			{
				this.m_powerByTeamType.Add(team, 0f);
			}
			this.m_powerByTeamType[team] += a_ai.AIPower;
			if (!this.m_targetablesByTeamType.ContainsKey(team))
			{
				this.m_targetablesByTeamType.Add(team, new List<Targetable>());
			}
			this.m_targetablesByTeamType[team].Add(a_target);
		}
	}

	/// <summary>
	/// Undoes AddCombatant. If this AI still holds either attack slot, the slot moves to its
	/// Last... field before OnAIRemoved runs, so the notification already sees the slot free. The
	/// power subtracted is the AI's current AIPower, so the team total returns to its old value
	/// only if AIPower is unchanged since registration. List.Remove drops one occurrence of the
	/// target.
	/// </summary>
	public void RemoveCombatant(Targetable a_target, AIController a_ai)
	{
		if (a_target != null)
		{
			AITarget aiTarget = a_target.AITarget;
			aiTarget.AI.Remove(a_ai);
			if (aiTarget.MeleeAttacker == a_ai)
			{
				aiTarget.LastMeleeAttacker = aiTarget.MeleeAttacker;
				aiTarget.MeleeAttacker = null;
			}
			if (aiTarget.RangedAttacker == a_ai)
			{
				aiTarget.LastRangedAttacker = aiTarget.RangedAttacker;
				aiTarget.RangedAttacker = null;
			}
			aiTarget.OnAIRemoved(a_ai);
			int team = (int)a_ai.GetComponent<Targetable>().Team;
			if (this.m_powerByTeamType.ContainsKey(team))
			{
				this.m_powerByTeamType[team] -= a_ai.AIPower;
			}
			if (this.m_targetablesByTeamType.ContainsKey(team))
			{
				this.m_targetablesByTeamType[team].Remove(a_target);
			}
		}
	}

	/// <summary>
	/// Returns 0 for a team that has never registered anything.
	/// </summary>
	public int GetNumCombatants(TeamType a_team)
	{
		List<Targetable> targetables;
		if (this.m_targetablesByTeamType.TryGetValue((int)a_team, out targetables))
		{
			return targetables.Count;
		}
		return 0;
	}

	/// <summary>
	/// Returns 0 for an unknown id. Otherwise the timer is evaluated at the team's summed power,
	/// which is 0 for a team that has none registered.
	/// </summary>
	public float GetAITimerValue(TeamType a_team, string a_id)
	{
		AITimer timer;
		if (this.m_timersById.TryGetValue(a_id, out timer))
		{
			float power = this.GetAIPower(a_team);
			return timer.GetTime(power);
		}
		return 0f;
	}

	private float GetAIPower(TeamType a_team)
	{
		float power;
		if (this.m_powerByTeamType.TryGetValue((int)a_team, out power))
		{
			return power;
		}
		return 0f;
	}

	/// <summary>
	/// Does nothing when a_ignoreAttackTiming is set or the target is null. Otherwise the target's
	/// AITarget starts its next attack time with a_addedTime.
	/// </summary>
	public void OnTargetableCounter(Targetable a_target, float a_addedTime, bool a_ignoreAttackTiming)
	{
		if (a_target != null)
		{
			AITarget aiTarget = a_target.AITarget;
			if (!a_ignoreAttackTiming)
			{
				aiTarget.TriggerNextAttackTime(a_addedTime, false);
			}
		}
	}

	public void DelayNextAttack(Targetable a_target, float a_addedTime = 0f)
	{
		if (a_target != null)
		{
			AITarget aiTarget = a_target.AITarget;
			aiTarget.DelayNextAttackTime(a_addedTime);
		}
	}

	/// <summary>
	/// Acts only when a_ai currently holds the melee slot. It records that AI's CreatureType as
	/// LastBeatFaction, moves it to LastMeleeAttacker and frees the slot for the next attacker.
	/// </summary>
	public void OnCombatantMeleeAttack(Targetable a_target, AIController a_ai, bool a_completed)
	{
		if (a_target != null)
		{
			AITarget aiTarget = a_target.AITarget;
			if (aiTarget.MeleeAttacker == a_ai)
			{
				aiTarget.LastBeatFaction = aiTarget.MeleeAttacker.CreatureType;
				aiTarget.LastMeleeAttacker = aiTarget.MeleeAttacker;
				aiTarget.MeleeAttacker = null;
			}
		}
	}

	/// <summary>
	/// Only PoliteCombat AIs that hold the melee slot forward the evade. a_ai is dereferenced
	/// before the target check, so it must not be null.
	/// </summary>
	public void TargetEvaded(Targetable a_target, AIController a_ai)
	{
		if (a_ai.PoliteCombat && a_target != null)
		{
			AITarget aiTarget = a_target.AITarget;
			if (aiTarget.MeleeAttacker == a_ai)
			{
				aiTarget.TargetEvaded();
			}
		}
	}

	/// <summary>
	/// Returns early on a_ignoreTrigger, a null AI or a non-polite AI. Otherwise it triggers the
	/// target's next attack time with no added time.
	/// </summary>
	public void TriggerNextAttackTime(Targetable a_target, AIController a_ai, bool a_ignoreTrigger)
	{
		if (a_ignoreTrigger || a_ai == null || !a_ai.PoliteCombat)
		{
			return;
		}
		if (a_target != null)
		{
			AITarget aiTarget = a_target.AITarget;
			aiTarget.TriggerNextAttackTime(0f, false);
		}
	}

	/// <summary>
	/// Ranged counterpart of OnCombatantMeleeAttack, acting on the ranged slot and
	/// LastRangedAttacker.
	/// </summary>
	public void OnCombatantRangedAttack(Targetable a_target, AIController a_ai, bool a_resetTime)
	{
		if (a_target != null)
		{
			AITarget aiTarget = a_target.AITarget;
			if (aiTarget.RangedAttacker == a_ai)
			{
				aiTarget.LastBeatFaction = aiTarget.RangedAttacker.CreatureType;
				aiTarget.LastRangedAttacker = aiTarget.RangedAttacker;
				aiTarget.RangedAttacker = null;
			}
		}
	}

	/// <summary>
	/// ReferenceEquals bypasses any overloaded == on Targetable, so only a true null reference
	/// returns false. The AITarget overloads below do no null check at all.
	/// </summary>
	public bool IsCombatantInMeleeInner(Targetable a_target, AIController a_ai)
	{
		if (!object.ReferenceEquals(a_target, null))
		{
			AITarget aiTarget = a_target.AITarget;
			return aiTarget.MeleeInner.Contains(a_ai);
		}
		return false;
	}

	public bool IsCombatantInMeleeInner(AITarget a_target, AIController a_ai)
	{
		return a_target.MeleeInner.Contains(a_ai);
	}

	public bool IsCombatantInMeleeOuter(Targetable a_target, AIController a_ai)
	{
		if (!object.ReferenceEquals(a_target, null))
		{
			AITarget aiTarget = a_target.AITarget;
			return aiTarget.MeleeOuter.Contains(a_ai);
		}
		return false;
	}

	public bool IsCombatantInMeleeOuter(AITarget a_target, AIController a_ai)
	{
		return a_target.MeleeOuter.Contains(a_ai);
	}

	public bool IsCombatantInRanged(Targetable a_target, AIController a_ai)
	{
		if (!object.ReferenceEquals(a_target, null))
		{
			AITarget aiTarget = a_target.AITarget;
			return aiTarget.Ranged.Contains(a_ai);
		}
		return false;
	}

	public bool IsCombatantInRanged(AITarget a_target, AIController a_ai)
	{
		return a_target.Ranged.Contains(a_ai);
	}

	public bool IsCombatantLookingToAttack(Targetable a_target, AIController a_ai)
	{
		if (!object.ReferenceEquals(a_target, null))
		{
			AITarget aiTarget = a_target.AITarget;
			return this.IsCombatantLookingToAttack(aiTarget, a_ai);
		}
		return false;
	}

	/// <summary>
	/// True only when the AI holds the slot that matches its current Mode. Any Mode other than
	/// Melee or Ranged throws NotSupportedException.
	/// </summary>
	public bool IsCombatantLookingToAttack(AITarget a_target, AIController a_ai)
	{
		switch (a_ai.Mode)
		{
		case AIMode.Melee:
			return object.ReferenceEquals(a_target.MeleeAttacker, a_ai);
		case AIMode.Ranged:
			return object.ReferenceEquals(a_target.RangedAttacker, a_ai);
		default:
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Unlike the query methods above, a null target yields true here, so nothing blocks the
	/// attack.
	/// </summary>
	public bool CanCombatantAttack(Targetable a_target, AIController a_ai, bool a_ignoreActiveProjectiles = false)
	{
		if (!object.ReferenceEquals(a_target, null))
		{
			AITarget aiTarget = a_target.AITarget;
			return this.CanCombatantAttack(aiTarget, a_ai, a_ignoreActiveProjectiles);
		}
		return true;
	}

	/// <summary>
	/// Checks run in order. A target that repels combatants returns false. A non-empty
	/// ExclusiveAiAttackers list without this AI returns false. Otherwise CanAttack gets the slot
	/// for the AI's own mode as the attacker and the opposite slot as the other attacker.
	/// </summary>
	public bool CanCombatantAttack(AITarget a_target, AIController a_ai, bool a_ignoreActiveProjectiles = false)
	{
		if (a_target.IsTargetRepellent(TargetableType.Combatant))
		{
			return false;
		}
		if (a_target.Targetable.ExclusiveAiAttackers.size > 0 && !a_target.Targetable.ExclusiveAiAttackers.Contains(a_ai))
		{
			return false;
		}
		switch (a_ai.Mode)
		{
		case AIMode.Melee:
			return this.CanAttack(a_ai, a_target.MeleeAttacker, a_target.RangedAttacker, false, a_ignoreActiveProjectiles);
		case AIMode.Ranged:
			return this.CanAttack(a_ai, a_target.RangedAttacker, a_target.MeleeAttacker, true, a_ignoreActiveProjectiles);
		default:
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Wounded means HealthRatio below 0.5; an AI without a Destroyable counts as unwounded and, in
	/// the outer and ranged rings, as healthy. Inner and ranged counts include only Empire AIs,
	/// while every non-Empire AI in the outer ring counts as healthy. The AI itself is counted too
	/// if it sits in a ring. A null target keeps the AI's current Mode.
	/// </summary>
	public AIMode GetIdealBanditMode(Targetable a_target, AIController a_ai)
	{
		if (a_target != null)
		{
			AITarget aiTarget = a_target.AITarget;
			Destroyable destroyable = a_ai.GetComponent<Destroyable>();
			bool isWounded = destroyable != null && destroyable.HealthRatio < 0.5f;
			int woundedInnerCount = 0;
			int healthyOuterCount = 0;
			int healthyRangedCount = 0;
			int rangedOutOfModeCount = 0;
			int innerOutOfModeCount = 0;
			int innerSize = aiTarget.MeleeInner.size;
			for (int i = 0; i < innerSize; i++)
			{
				AIController innerAI = aiTarget.MeleeInner[i];
				if (innerAI.CreatureType == CreatureType.Empire)
				{
					Destroyable innerDestroyable = innerAI.GetComponent<Destroyable>();
					if (innerDestroyable != null && innerDestroyable.HealthRatio < 0.5f)
					{
						woundedInnerCount++;
					}
					if (innerAI.Mode != AIMode.Melee)
					{
						innerOutOfModeCount++;
					}
				}
			}
			int outerSize = aiTarget.MeleeOuter.size;
			for (int j = 0; j < outerSize; j++)
			{
				AIController outerAI = aiTarget.MeleeOuter[j];
				if (outerAI.CreatureType == CreatureType.Empire)
				{
					Destroyable outerDestroyable = outerAI.GetComponent<Destroyable>();
					if (outerDestroyable == null || outerDestroyable.HealthRatio >= 0.5f)
					{
						healthyOuterCount++;
					}
				}
				else
				{
					healthyOuterCount++;
				}
			}
			int rangedSize = aiTarget.Ranged.size;
			for (int k = 0; k < rangedSize; k++)
			{
				AIController rangedAI = aiTarget.Ranged[k];
				if (rangedAI.CreatureType == CreatureType.Empire)
				{
					Destroyable rangedDestroyable = rangedAI.GetComponent<Destroyable>();
					if (rangedDestroyable == null || rangedDestroyable.HealthRatio >= 0.5f)
					{
						healthyRangedCount++;
					}
					if (rangedAI.Mode != AIMode.Ranged)
					{
						rangedOutOfModeCount++;
					}
				}
			}
			if (aiTarget.MeleeInner.Contains(a_ai))
			{
				// An inner AI leaves melee only when wounded and the healthy outer plus ranged
				// count, minus inner AIs not in Melee mode, stays positive. For example, one
				// healthy outer AI and one inner Empire AI in Ranged mode give 1 + 0 - 1 = 0, so
				// the AI stays Melee.
				if (isWounded && healthyOuterCount + healthyRangedCount - innerOutOfModeCount > 0)
				{
					return AIMode.Ranged;
				}
				return AIMode.Melee;
			}
			else
			{
				if (aiTarget.MeleeOuter.Contains(a_ai))
				{
					if (woundedInnerCount != 0)
					{
						return AIMode.Melee;
					}
					return AIMode.Ranged;
				}
				else
				{
					// A wounded AI outside both melee rings with no healthy outer or ranged AIs
					// falls through to the capacity check below instead of returning.
					if (isWounded)
					{
						if (healthyOuterCount != 0 || healthyRangedCount != 0)
						{
							return AIMode.Ranged;
						}
					}
					else if (healthyOuterCount == 0 && woundedInnerCount - rangedOutOfModeCount > 0)
					{
						return AIMode.Melee;
					}
					AITarget targetAITarget = aiTarget.Targetable.GetComponent<AITarget>();
					// Capacity check. If AIAllowedInInnerCircle is 3, the inner ring holds 1 and 1
					// ranged Empire AI is out of mode, then 3 - 1 = 2 > 1 gives Melee. A target
					// without an AITarget component gives Ranged.
					if (targetAITarget != null && targetAITarget.AIAllowedInInnerCircle - aiTarget.MeleeInner.size > rangedOutOfModeCount)
					{
						return AIMode.Melee;
					}
					return AIMode.Ranged;
				}
			}
		}
		else
		{
			return a_ai.Mode;
		}
	}

	/// <summary>
	/// a_ai must hold the slot passed as a_attacker. If the opposite slot holds an AI that has an
	/// Actor, a ranged caller is always refused, and a melee caller is refused only while that
	/// actor runs a polite IActionAICombat. Finally, unless projectiles are ignored, any projectile
	/// that is not expiring, not reflected, blocks AI and comes from an ally of this AI refuses the
	/// attack.
	/// </summary>
	private bool CanAttack(AIController a_ai, AIController a_attacker, AIController a_otherAttacker, bool a_isRanged, bool a_ignoreActiveProjectiles)
	{
		if (!object.ReferenceEquals(a_attacker, a_ai))
		{
			return false;
		}
		if (!object.ReferenceEquals(a_otherAttacker, null))
		{
			Actor actor = a_otherAttacker.GetComponent<Actor>();
			if (!object.ReferenceEquals(actor, null))
			{
				if (a_isRanged)
				{
					return false;
				}
				IActionAICombat runningAction = actor.GetRunningAction<IActionAICombat>();
				if (runningAction != null && runningAction.IsPolite)
				{
					return false;
				}
			}
		}
		if (a_ignoreActiveProjectiles)
		{
			return true;
		}
		Targetable targetable = a_ai.GetComponent<Targetable>();
		List<CombatProxyProjectile> projectiles = CombatManager.Instance.Projectiles;
		for (int i = 0; i < projectiles.Count; i++)
		{
			CombatProxyProjectile combatProxyProjectile = projectiles[i];
			if (!combatProxyProjectile.IsExpiring && !combatProxyProjectile.IsReflected && combatProxyProjectile.BlocksAI && targetable.IsAlly(combatProxyProjectile.Effect.Source))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// TryGetValue leaves the result null when the key is absent, which can happen only for
	/// CreatureType values that are not named constants, such as combined flags.
	/// </summary>
	public BeatMultiplier GetFactionBeatMultiplier(CreatureType a_creatureType)
	{
		BeatMultiplier multiplier;
		this.m_beatMultipliersByFaction.TryGetValue(a_creatureType, out multiplier);
		return multiplier;
	}
}
