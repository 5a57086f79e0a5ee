/*
 * Keeps a de-duplicated, Unity-serializable list of asset links, grouped by their exact runtime
 * type. Links are added one by one and read back per type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class SerializationContext
{
	/// <summary>
	/// Stores the type through SerializableSystemType because Unity cannot serialize System.Type
	/// directly.
	/// </summary>
	[Serializable]
	private class AssetReferenceSet
	{
		[SerializeField]
		private SerializableSystemType m_type;

		[SerializeField]
		private List<SerializableAssetLink> m_assets = new List<SerializableAssetLink>();

		public AssetReferenceSet(Type a_type)
		{
			m_type = new SerializableSystemType(a_type);
		}
		
		public Type Type
		{
			get { return m_type.SystemType; }
		}
		
		public IEnumerable<AssetLink> Assets
		{
			get
			{
				for (int i = 0; i < m_assets.Count; ++i)
				{
					// Each stored link is rebuilt through Get using the set's type.
					yield return m_assets[i].Get(Type);
				}
			}
		}
		
		public void Add(AssetLink a_asset)
		{
			m_assets.Add(new SerializableAssetLink(a_asset));
		}

		public bool Contains(AssetLink a_asset)
		{
			// Duplicates are detected by AssetGuid alone.
			return m_assets.Any(a => 
				a.AssetGuid == a_asset.AssetGuid
			);
		}
	}
	
	[SerializeField]
	private List<AssetReferenceSet> m_assetReferences = new List<AssetReferenceSet>();
	
	/// <summary>
	/// Only links whose runtime type is exactly T are returned; subclass links sit in their own
	/// sets.
	/// </summary>
	public IEnumerable<T> GetReferences<T>() where T : AssetLink, new()
	{
		var refSet = GetReferenceSet(typeof(T));
		if (refSet == null)
			yield break;
		
		foreach (var asset in refSet.Assets)
		{
			yield return (T)asset;
		}
	}
	
	public void AddReference(AssetLink a_asset)
	{
		// Null links are skipped, so they never create an empty set.
		if (a_asset.IsNull)
			return;
		
		var assetType = a_asset.GetType();
		var refSet = GetReferenceSet(assetType);
		if (refSet == null)
		{
			refSet = new AssetReferenceSet(assetType);
			m_assetReferences.Add(refSet);
		}
		if (!refSet.Contains(a_asset))
			refSet.Add(a_asset);
	}
	
	public void Clear()
	{
		m_assetReferences.Clear();
	}

	private AssetReferenceSet GetReferenceSet(Type a_type)
	{
		for (int i = 0; i < m_assetReferences.Count; ++i)
		{
			var refSet = m_assetReferences[i];
			// Exact type equality with a linear search, so base and derived types never share a
			// set.
			if (refSet.Type == a_type)
				return refSet;
		}
		
		return null;
	}
}
