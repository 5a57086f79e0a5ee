using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the boss battle brings with it: the equipment the player fights it with, its music, and
/// the combat encounter it runs. It also keeps which endings the player has reached.
/// </summary>
public class BossBattleHelper : MonoBehaviour
{
	private const string k_goodEndingKey = "BossBattleGoodEndings";
	private const string k_badEndingKey = "BossBattleBadEndings";

	private static BossBattleHelper m_instance;
	public static BossBattleHelper Instance { get { return m_instance; } }

	[SerializeField] private EquipmentCard m_weapon1H;
	[SerializeField] private EquipmentCard m_weapon2H;
	[SerializeField] private EquipmentCard m_weaponDW;
	[SerializeField] private EquipmentCard m_shield;
	[SerializeField] private EquipmentCard m_armour;
	[SerializeField] private EquipmentCard m_helm;
	[SerializeField] private EquipmentCard m_artifact;

	[SerializeField] private string m_musicConfig;

	[SerializeField] private CombatEncounter.Data m_combatData = new CombatEncounter.Data();

	public EquipmentCard Weapon1H { get { return m_weapon1H; } }
	public EquipmentCard Weapon2H { get { return m_weapon2H; } }
	public EquipmentCard WeaponDW { get { return m_weaponDW; } }
	public EquipmentCard Shield { get { return m_shield; } }
	public EquipmentCard Armour { get { return m_armour; } }
	public EquipmentCard Helm { get { return m_helm; } }
	public EquipmentCard Artifact { get { return m_artifact; } }

	/// <summary>
	/// Every equipment card of the battle.
	/// </summary>
	public List<EquipmentCard> Cards
	{
		get { return new List<EquipmentCard> { m_weapon1H, m_weapon2H, m_weaponDW, m_shield, m_armour, m_helm, m_artifact }; }
	}

	/// <summary>
	/// The music configuration the encounter music loads for the battle.
	/// </summary>
	public string MusicConfig { get { return m_musicConfig; } }

	void Awake()
	{
		m_instance = this;
	}

	void OnDestroy()
	{
		if (m_instance == this)
		{
			m_instance = null;
		}
	}

	/// <summary>
	/// Makes the battle's combat encounter, whose end leads to GameState_BossBattle_Out, then calls
	/// a_callback. The level pool is built by BossBattleManager.Init.
	/// </summary>
	public void InitLevel(Action a_callback)
	{
		CombatEncounterDescriptor.Create();
		CombatEncounterDescriptor.Instance.CombatEncounterData = m_combatData;
		CombatEncounter.OnComplete += OnCombatEnded;
		CombatEncounter.OnFailed += OnCombatEnded;
		GameState_BossBattle_Out.OnComplete += OnBattleOut;
		CombatEncounterDescriptor.Instance.InstantiateCombatEncounter(a_callback);
	}

	/// <summary>
	/// Starts the fight, with the combat and equipment stats counting, in level play.
	/// </summary>
	public void EnterCombat()
	{
		CombatStats.Instance.Init();
		CombatStats.Instance.Attach();
		EquipmentStats.Instance.Attach();
		CombatEncounter.Instance.Begin();
		Game.Instance.SetActiveGameState<GameState_Level_Play>();
	}

	private void OnCombatEnded(CombatEncounter a_encounter)
	{
		CombatEncounter.OnComplete -= OnCombatEnded;
		CombatEncounter.OnFailed -= OnCombatEnded;
		EquipmentStats.Instance.Detatch();
		CombatStats.Instance.Detatch();
		Game.Instance.SetActiveGameState<GameState_BossBattle_Out>();
	}

	/// <summary>
	/// A won battle ends the game with its credits; otherwise the player is back on the challenge
	/// map.
	/// </summary>
	private void OnBattleOut(PlayerDeathType a_deathType)
	{
		GameState_BossBattle_Out.OnComplete -= OnBattleOut;
		if (a_deathType == PlayerDeathType.None)
		{
			Game.Instance.SetActiveGameState<GameState_EndCredits>();
		}
		else
		{
			Game.Instance.SetActiveGameState<GameState_ChallengeMap>();
		}
	}

	/// <summary>
	/// Counts the ending reached in the profile.
	/// </summary>
	public void SaveEnding(bool a_goodEnding)
	{
		KeyData keyData = ProfileManager.Instance.Profile.KeyData;
		string key = a_goodEnding ? k_goodEndingKey : k_badEndingKey;
		keyData.SetInt(key, keyData.GetInt(key) + 1);
	}
}
