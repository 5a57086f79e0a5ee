using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A level scene in an asset bundle, with the spawn sets its level offers. The spawn sets used least
/// are picked first, so a scene played again is met with another spawn set.
/// </summary>
public class Scene : MonoBehaviour, IAsset
{
	[SerializeField] private string m_id;
	[SerializeField, HideInInspector] private string m_assetGuid;
	[SerializeField] private ContentReference m_sceneReference = new ContentReference();

	private Dictionary<int, int> m_spawnSetUses = new Dictionary<int, int>();

	public string AssetId
	{
		get { return m_id; }
	}

	public string AssetGuid
	{
		get { return m_assetGuid; }
	}

	public ContentReference SceneReference
	{
		get { return m_sceneReference; }
	}

	/// <summary>
	/// The scene's name in the engine: its asset's file name without the extension.
	/// </summary>
	public string SceneName
	{
		get { return Path.GetFileNameWithoutExtension(AssetBundleManager.RefToAsset(m_sceneReference)); }
	}

	/// <summary>
	/// One of the level's a_count spawn sets, at random among those used least so far.
	/// </summary>
	public int GetRandomSpawnSet(int a_count)
	{
		List<int> leastUsed = new List<int>();
		int fewestUses = int.MaxValue;
		for (int i = 0; i < a_count; i++)
		{
			int uses;
			m_spawnSetUses.TryGetValue(i, out uses);
			if (uses < fewestUses)
			{
				fewestUses = uses;
				leastUsed.Clear();
			}
			if (uses == fewestUses)
			{
				leastUsed.Add(i);
			}
		}
		return leastUsed.Count > 0 ? leastUsed[Random.Range(0, leastUsed.Count)] : 0;
	}

	public void Use(int a_spawnSet)
	{
		int uses;
		m_spawnSetUses.TryGetValue(a_spawnSet, out uses);
		m_spawnSetUses[a_spawnSet] = uses + 1;
	}
}
