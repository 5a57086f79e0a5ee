/*
 * Picks combat targets by scanning enemy-team candidates and keeping the one with the lowest
 * score. The score grows with the angle off the aim direction and with distance. FindTarget and
 * FindProneTarget tell downed targets from standing ones through IsTargetProne. FindTargetToFace
 * takes the nearest attackable target in line of sight, and GetClosestAliveTarget searches the
 * combat manager's list by team mask. All distances are measured on the horizontal plane by
 * DistanceSq.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TargetUtils
{
	public delegate bool CheckTargetDelegate(Targetable a_target);

	/// <summary>
	/// Candidates arrive already limited to a_range and line of sight. a_prone chooses between
	/// targets that are down and those that are not. A target whose controller has no Prone can
	/// only match a non-prone search.
	/// </summary>
	public static Targetable FindTarget(Targetable a_targetable, Vector3 a_direction, float a_range, float a_angle, bool a_prone, CheckTargetDelegate a_checkTarget = null, ActionMelee.Mode a_attackMode = ActionMelee.Mode.Attack)
	{
		Targetable closestTarget = null;
		float bestScore = Mathf.Infinity;

		bool stunMode = a_attackMode == ActionMelee.Mode.Stun;
		bool attackMode = a_attackMode == ActionMelee.Mode.Attack;

		Vector3 targetPosition = a_targetable.AimTransform.position;
		BetterList<Targetable> targets = a_targetable.EnumerateWithinRadiusLOS(a_range, a_targetable.GetEnemyTeams());

		for (int index = 0, size = targets.size; index < size; ++index)
		{
			Targetable target = targets[index];

			// facing
			if (a_targetable.CanAttack(target) == false)
				continue;

			if (target.IgnoreTargeting)
				continue;

			if (a_checkTarget != null && a_checkTarget(target) == false)
				continue;

			float targetTypeScore = 0f;
			bool stunned = false;
			bool proneChecked = false;
			Controller controller = target.Controller;
			if (!ReferenceEquals(controller, null))
			{
				if (controller.Prone != null)
				{
					bool targetProne = false;

					Actor targetActor = target.GetComponent<Actor>();
					if (!ReferenceEquals(targetActor, null))
					{
						targetProne = IsTargetProne(targetActor);

						// A running IActionTargetScore action shifts this target's score, so a
						// lower offset makes it more likely to be chosen.
						var targetableAction = targetActor.GetRunningAction<IActionTargetScore>();
						if (!ReferenceEquals(targetableAction, null))
							targetTypeScore += targetableAction.GetTargetScoreOffset(a_attackMode);
					}

					if (a_prone != targetProne)
						continue;

					if (a_prone)
					{
						// A locked prone target is skipped unless a Kallas fight is active and
						// this controller has a Kallas component.
						if (controller.Prone.Value.Locked && !(CombatEffectKallasFight.KallasFight != 0 &&
							controller.GetComponent<Kallas>() != null))
							continue;
					}
					proneChecked = true;
				}
			}

			// Stun state is only read here, for targets that have no controller or whose
			// controller has no Prone.
			if (!proneChecked)
			{
				if (a_prone)
					continue;

				if (!ReferenceEquals(controller, null))
				{
					if (controller.IsStunned())
						stunned = true;
				}
			}

			float angle = Targetable.Angle(target, targetPosition, a_direction);
			if (angle > a_angle)
				continue;

			float distance = Targetable.DistanceSq(target, targetPosition);

			// Angle is weighted 1.5 and distance 1, after each is normalised to its limit. A
			// target 15 degrees into a 30 degree cone, 2 units away in a 4 unit range, scores 0.75
			// + 0.25 = 1.0. Lower scores win.
			float score = ((angle / a_angle) * 1.5f) + ((distance / (a_range * a_range)) * 1f) + targetTypeScore;
			bool blockingOrArmored = !ReferenceEquals(controller, null) && (controller.Armor.Count > 0 || controller.Blocking);
			// StunnedTargetScore is negative, so stun attacks favour blocking or armoured targets
			// and normal attacks favour stunned ones.
			if (blockingOrArmored && stunMode)
				score += StunnedTargetScore;
			else if (stunned && attackMode)
				score += StunnedTargetScore;

			if (a_prone)
			{
				// controller cannot be null here, because a prone search only gets past the Prone
				// check with a controller.
				score += controller.ProneTargetScoreOffset;
			}

			if (ReferenceEquals(closestTarget, null) || score < bestScore)
			{
				closestTarget = target;
				bestScore = score;
			}
		}

		return closestTarget;
	}

	/// <summary>
	/// Scans every enemy rather than a list limited by range, so distance and angle are filtered
	/// here. Only targets that read as prone are counted.
	/// </summary>
	public static Targetable FindProneTarget(Targetable a_targetable, Vector3 a_direction, float a_meleeRange, float a_meleeAngle, CheckTargetDelegate a_checkTarget = null)
	{
		Targetable closestTarget = null;
		float bestScore = Mathf.Infinity;

		float meleeRangeSq = a_meleeRange * a_meleeRange;
		Vector3 targetPosition = a_targetable.AimTransform.position;
		BetterList<Targetable> targets = a_targetable.EnumerateAll(a_targetable.GetEnemyTeams());

		for (int index = 0, size = targets.size; index < size; ++index)
		{
			Targetable target = targets[index];

			float distanceSq = Targetable.DistanceSq(target, targetPosition);
			if (distanceSq > meleeRangeSq)
				continue;

			float angle = Targetable.Angle(target, targetPosition, a_direction);
			if (angle > a_meleeAngle)
				continue;

			float score = ((angle / a_meleeAngle) * 1.5f) + ((distanceSq / meleeRangeSq) * 1f);

			bool validProne = false;
			Controller controller = target.Controller;
			if (!ReferenceEquals(controller, null))
			{
				if (controller.Prone != null)
				{
					// && binds tighter than ||, so the target is valid when its Prone is unlocked,
					// or when a Kallas fight is active and the target has Kallas.
					if (!controller.Prone.Value.Locked || CombatEffectKallasFight.KallasFight > 0 &&
						controller.GetComponent<Kallas>() != null)
						validProne = IsTargetProne(target);
				}
			}

			if (!validProne)
				continue;

			score += controller.ProneTargetScoreOffset;

			if (ReferenceEquals(closestTarget, null) || score < bestScore)
			{
				// The costlier checks, line of sight among them, only run for a target that would
				// beat the current best. A rejected target leaves the best unchanged.
				if (a_targetable.CanAttack(target) == false)
					continue;

				if (target.IgnoreTargeting)
					continue;

				if (!a_targetable.LOS(target))
					continue;

				if (a_checkTarget != null && a_checkTarget(target) == false)
					continue;

				closestTarget = target;
				bestScore = score;
			}
		}

		return closestTarget;
	}

	/// <summary>
	/// Returns the nearest enemy that is attackable, not ignoring targeting and in line of sight,
	/// with no range or angle limit. a_distanceSq is only written when a target is found; otherwise
	/// it keeps the caller's value.
	/// </summary>
	public static Targetable FindTargetToFace(Targetable a_targetable, ref float a_distanceSq)
	{
		Targetable closestTarget = null;
		float bestScore = Mathf.Infinity;

		Vector3 targetPosition = a_targetable.AimTransform.position;
		BetterList<Targetable> targets = a_targetable.EnumerateAll(a_targetable.GetEnemyTeams());

		for (int index = 0, size = targets.size; index < size; ++index)
		{
			Targetable target = targets[index];

			float distanceSq = Targetable.DistanceSq(target, targetPosition);
			float score = distanceSq;
			if ((ReferenceEquals(closestTarget, null) || score < bestScore))
			{
				if (a_targetable.CanAttack(target) == false)
					continue;

				if (target.IgnoreTargeting)
					continue;

				if (!a_targetable.LOS(target))
					continue;

				closestTarget = target;
				bestScore = score;
				a_distanceSq = distanceSq;
			}
		}

		return closestTarget;
	}

	/// <summary>
	/// Looks for a Targetable on the collider itself, then on a TargetableShape there. Returns null
	/// if neither yields one.
	/// </summary>
	public static Targetable GetTargetable(Collider a_collider)
	{
		Targetable targetable = null;

		targetable = a_collider.GetComponent<Targetable>();
		if (targetable != null)
		{
			return targetable;
		}
		
		TargetableShape testShape = a_collider.GetComponent<TargetableShape>();
		if (testShape != null)
		{
			targetable = testShape.targetable;
			if (targetable != null)
			{
				return targetable;
			}
		}

		return null;
	}

	public static Targetable GetClosestAliveTarget(Vector3 a_position, float a_radius, TeamType a_teamMask, bool a_ignoreProne)
	{
		Targetable target = null;
		float radiusSq = a_radius * a_radius;

		List<Targetable> targetables = CombatManager.Instance.Targets;
		for (int index = 0, size = targetables.Count; index < size; ++index)
		{
			Targetable targetable = targetables[index];
			if ((targetable.Team & a_teamMask) != 0 && !targetable.Destroyable.IsDead)
			{
				float distance = DistanceSq(targetable, a_position);
				if (distance <= radiusSq)
				{
					if (a_ignoreProne == true)
					{
						var controllerObj = targetable.Controller;
						if (!ReferenceEquals(controllerObj, null))
						{
							if (controllerObj.Prone != null && IsTargetProne(targetable))
								continue;
						}
					}

					// The search radius shrinks to each accepted distance, so later entries must
					// be at least as close. On a tie the later entry wins.
					radiusSq = distance;
					target = targetable;
				}
			}
		}

		return target;
	}

	public static bool IsTargetProne(Targetable a_target)
	{
		Actor targetActor = a_target.GetComponent<Actor>();
		return (!ReferenceEquals(targetActor, null) && IsTargetProne(targetActor));
	}

	public static bool IsTargetProne(Actor a_targetActor)
	{
		ActionHit hitAction = a_targetActor.GetRunningAction<ActionHit>();
		IActionProne proneAction = a_targetActor.GetRunningAction<IActionProne>();
		// Returns true when a running hit action is a knockdown, or when a running IActionProne
		// exists and its IsProne is false.
		return ((!ReferenceEquals(hitAction, null) && hitAction.IsKnockdown) ||
			(!ReferenceEquals(proneAction, null) && !proneAction.IsProne));
	}

	/// <summary>
	/// Returns the squared distance on the XZ plane only, minus the squared radius when the target
	/// uses its radius in combat. Offsets of 3 and 4 with radius 1 give 25 - 1 = 24. The result
	/// goes negative inside the radius.
	/// </summary>
	public static float DistanceSq(Targetable a_other, Vector3 a_position)
	{
		Vector3 position = a_position;
		Vector3 otherPosition = a_other.AimTransform.position;
		float offsetX = (position.x - otherPosition.x);
		float offsetZ = (position.z - otherPosition.z);

		float targetRadius = a_other.UseRadiusInCombat ? a_other.Radius : 0f;

		return ((offsetX * offsetX) + (offsetZ * offsetZ) - (targetRadius * targetRadius));
	}

	const float StunnedTargetScore = -2f;
}
