using System.Collections.Generic;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// Puts the global blackboards of the asset manager (challenge, encounter and other ones) into
/// the game, each under its asset's name so it is found by name, and gives the challenge ones
/// fresh values for each new challenge.
/// </summary>
public class GlobalBlackboardManager : MonoBehaviour
{
	private static GlobalBlackboardManager m_instance;
	public static GlobalBlackboardManager Instance { get { return m_instance; } }

	private List<GlobalBlackboard> m_challengeBlackboards = new List<GlobalBlackboard>();
	private List<GlobalBlackboard> m_otherBlackboards = new List<GlobalBlackboard>();

	/// <summary>
	/// Makes the manager on first use, then (again) makes every global blackboard from the
	/// asset manager's libraries.
	/// </summary>
	public static void Init()
	{
		if (m_instance == null)
		{
			GameObject gameObject = new GameObject("GlobalBlackboardManager");
			DontDestroyOnLoad(gameObject);
			m_instance = gameObject.AddComponent<GlobalBlackboardManager>();
		}

		AssetManager assetManager = AssetManager.Instance;
		m_instance.Rebuild(m_instance.m_challengeBlackboards, assetManager.ChallengeBlackboards.Assets);

		List<GlobalBlackboard> others = new List<GlobalBlackboard>(assetManager.EncounterBlackboards.Assets);
		others.AddRange(assetManager.OtherGlobalBlackboards.Assets);
		m_instance.Rebuild(m_instance.m_otherBlackboards, others);
	}

	void OnDestroy()
	{
		if (m_instance == this)
		{
			m_instance = null;
		}
	}

	/// <summary>
	/// The challenge blackboards start over from their assets.
	/// </summary>
	public void ResetChallenges()
	{
		Rebuild(m_challengeBlackboards, AssetManager.Instance.ChallengeBlackboards.Assets);
	}

	void Rebuild(List<GlobalBlackboard> a_instances, IEnumerable<GlobalBlackboard> a_assets)
	{
		for (int i = 0; i < a_instances.Count; i++)
		{
			if (a_instances[i] != null)
			{
				DestroyImmediate(a_instances[i].gameObject);
			}
		}
		a_instances.Clear();

		foreach (GlobalBlackboard asset in a_assets)
		{
			GlobalBlackboard instance = Instantiate(asset, transform);
			instance.gameObject.name = asset.name;
			a_instances.Add(instance);
		}
	}
}
