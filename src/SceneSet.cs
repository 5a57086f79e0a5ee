using System;
using Fentera.EnvironmentalStates;
using UnityEngine;

/// <summary>
/// A set of combat scenes to pick from, each with the environment type it is shown in.
/// </summary>
public class SceneSet : MonoBehaviour, IAsset
{
	[Serializable]
	public class Entry
	{
		public SceneLink Scene = new SceneLink();
		public EnvironmentStateType Type;
	}

	[SerializeField] private string m_id;
	[SerializeField, HideInInspector] private string m_assetGuid;
	[SerializeField] private Entry[] m_scenes = new Entry[0];

	public string AssetId
	{
		get { return m_id; }
	}

	public string AssetGuid
	{
		get { return m_assetGuid; }
	}

	/// <summary>
	/// One of the set's scenes at random, or null when none of them resolves.
	/// </summary>
	public SceneResult GetRandomScene()
	{
		if (m_scenes.Length == 0)
		{
			return null;
		}

		int start = UnityEngine.Random.Range(0, m_scenes.Length);
		for (int i = 0; i < m_scenes.Length; i++)
		{
			Entry entry = m_scenes[(start + i) % m_scenes.Length];
			Scene scene = entry.Scene.Resolve();
			if (scene != null)
			{
				SceneResult result = new SceneResult();
				result.Scene = scene;
				result.Type = entry.Type;
				return result;
			}
		}
		return null;
	}
}
