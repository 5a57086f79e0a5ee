using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The root of a level scene: where the player starts, the spawn points of each spawn set, the
/// intro camera of a trap level, the default player camera, and the level's settings. It tells
/// the level manager it has loaded as it wakes.
/// </summary>
[RequireComponent(typeof(LevelSettings))]
public class Level : MonoBehaviour
{
	/// <summary>
	/// One arrangement of the level's spawn points; a level load picks one of its sets.
	/// </summary>
	[Serializable]
	public class SpawnSetData
	{
		public Transform[] PlayerSpawners = new Transform[0];
		public Transform[] EnemySpawners = new Transform[0];
	}

	private static Level s_instance;

	[SerializeField] private Transform m_playerSpawn;
	[SerializeField] private SpawnSetData[] m_spawnSets = new SpawnSetData[0];
	[SerializeField] private bool m_isTrapLevel;
	[SerializeField] private AnimatedCamera m_introCamera;
	[SerializeField] private CameraDefinition m_defaultCameraPrefab;

	private int m_spawnSet;

	public static Level Instance
	{
		get { return s_instance; }
	}

	public Transform PlayerSpawn
	{
		get { return m_playerSpawn; }
	}

	public bool IsTrapLevel
	{
		get { return m_isTrapLevel; }
	}

	public AnimatedCamera IntroCamera
	{
		get { return m_introCamera; }
	}

	public CameraDefinition DefaultCameraPrefab
	{
		get { return m_defaultCameraPrefab; }
	}

	public LevelSettings LevelSettings
	{
		get { return GetComponent<LevelSettings>(); }
	}

	public int SpawnSetCount
	{
		get { return m_spawnSets.Length; }
	}

	/// <summary>
	/// The spawn set in use, wrapped into those there are.
	/// </summary>
	public int SpawnSet
	{
		get { return m_spawnSet; }
		set { m_spawnSet = m_spawnSets.Length > 0 ? ((value % m_spawnSets.Length) + m_spawnSets.Length) % m_spawnSets.Length : 0; }
	}

	private void Awake()
	{
		s_instance = this;
		if (LevelManager.Instance != null)
		{
			LevelManager.Instance.OnLevelLoaded(this);
		}
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	/// <summary>
	/// The team's spawn point of that index in the spawn set in use, wrapping round the points
	/// there are; the player spawn when the set has none for the team.
	/// </summary>
	public Transform GetSpawner(TeamType a_team, int a_index)
	{
		if (m_spawnSets.Length == 0)
		{
			return m_playerSpawn;
		}

		SpawnSetData spawnSet = m_spawnSets[m_spawnSet];
		Transform[] spawners = a_team == TeamType.Enemy ? spawnSet.EnemySpawners : spawnSet.PlayerSpawners;
		if (spawners.Length == 0)
		{
			return m_playerSpawn;
		}
		return spawners[Mathf.Abs(a_index) % spawners.Length];
	}

	/// <summary>
	/// Every point the level is known to be walkable at: the player spawn and all spawn points.
	/// </summary>
	public List<Vector3> GetAllNavPoints()
	{
		List<Vector3> points = new List<Vector3>();
		if (m_playerSpawn != null)
		{
			points.Add(m_playerSpawn.position);
		}

		foreach (SpawnSetData spawnSet in m_spawnSets)
		{
			foreach (Transform spawner in spawnSet.PlayerSpawners)
			{
				points.Add(spawner.position);
			}
			foreach (Transform spawner in spawnSet.EnemySpawners)
			{
				points.Add(spawner.position);
			}
		}
		return points;
	}

	/// <summary>
	/// Places an encounter's prop in the level, in the pose it was authored with relative to the
	/// level.
	/// </summary>
	public LevelProp InstantiateEncounterObject(LevelProp a_prop)
	{
		return Instantiate(a_prop, transform, false);
	}
}
