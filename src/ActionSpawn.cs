using UnityEngine;

/// <summary>
/// The player's spawn into a level, started by a StimulusSpawn. The player comes in wearing and
/// using what it has: its equipment, blessings, curses, rule changes and utilities are made as
/// the spawn begins (a level run on its own makes them in GameState_Level_In). The player waits in
/// the spawn pose until the level-in state calls SpawnAll; an equipment showcase first sets which
/// piece is shown appearing (SetSpawnAnims). The action ends when the spawn state exits.
/// </summary>
public class ActionSpawn : Fentera.Action
{
	public const string SPAWN_ARMOR = "SpawnArmor";
	public const string SPAWN_HELM = "SpawnHelm";
	public const string SPAWN_SHIELD = "SpawnShield";
	public const string SPAWN_WEAPON = "SpawnWeapon";

	[SerializeField] private string m_animation = "Spawn";
	[SerializeField] private string m_spawnAllTrigger = "SpawnAll";
	[SerializeField] private string m_spawnState = "SpawnAll";

	private Controller m_controller;

	protected override void Start()
	{
		base.Start();

		m_controller = Actor.GetComponent<Controller>();
	}

	public override bool Begin()
	{
		if (!base.Begin())
		{
			return false;
		}

		PlayerController player = m_controller as PlayerController;
		if (player != null)
		{
			player.Inventory.CreateArmour();
			player.Inventory.CreateHelm();
			player.Inventory.CreateShield();
			player.Inventory.CreateWeapon();
			player.Inventory.CreateNonVisibleEquipment();
			player.Modifiers.CreateBlessings();
			player.Modifiers.CreateCurses();
			player.RuleChanges.CreateRuleChanges();
			player.Utilities.CreateUtilityModifiers();
		}

		StimulusSpawn spawn = Stimulus as StimulusSpawn;
		if (spawn != null && spawn.Destination != null)
		{
			ActorTransform.SetPositionAndRotation(spawn.Destination.position, spawn.Destination.rotation);
		}

		AnimatorProxy animator = m_controller.Animator;
		if (animator != null)
		{
			animator.Trigger(m_animation);
			animator.SetStateExitedDelegate(m_spawnState, OnAnimationExit);
		}

		return true;
	}

	/// <summary>
	/// Plays the appearance of the showcased equipment piece chosen by the level-in state, if any.
	/// </summary>
	public void SetSpawnAnims()
	{
		GameState_Level_In levelIn = Game.Instance.ActiveGameState as GameState_Level_In;
		AnimatorProxy animator = m_controller.Animator;
		if (levelIn != null && animator != null && !string.IsNullOrEmpty(levelIn.PlayerShowCaseAnim))
		{
			animator.Trigger(levelIn.PlayerShowCaseAnim);
		}
	}

	/// <summary>
	/// Lets the player and all its equipment appear. Without an animator the spawn is over at once.
	/// </summary>
	public void SpawnAll()
	{
		AnimatorProxy animator = m_controller.Animator;
		if (animator != null)
		{
			animator.Trigger(m_spawnAllTrigger);
		}
		else
		{
			Complete();
		}
	}

	public override void Complete()
	{
		AnimatorProxy animator = m_controller != null ? m_controller.Animator : null;
		if (animator != null)
		{
			animator.SetStateExitedDelegate(m_spawnState, null);
			animator.ResetTrigger(m_animation);
			animator.ResetTrigger(m_spawnAllTrigger);
		}

		base.Complete();
	}

	private void OnAnimationExit(AnimatorStateInfo? a_stateInfo)
	{
		Complete();
	}
}
