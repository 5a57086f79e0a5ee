using System;
using UnityEngine;

/// <summary>
/// The armour the player wears, made from the prefab that its ArmourRef names. Its model differs by
/// gender and is loaded on demand.
/// </summary>
public class Armour : Equipment
{
	/// <summary>
	/// The worn armour in the player's inventory: the ref of its prefab and the card it came
	/// from. Field names are the save format.
	/// </summary>
	[Serializable]
	public class Data
	{
		public ArmourRef Prefab;
		public EquipmentCard Card;
	}

	[SerializeField]
	[AssetBundleLink(typeof(Model))]
	private string m_maleModel;

	[SerializeField]
	[AssetBundleLink(typeof(Model))]
	private string m_femaleModel;

	/// <summary>
	/// A comma-separated list of the attach nodes of the player's model that each get an instance
	/// of the armour model.
	/// </summary>
	[SerializeField]
	private string m_modelAttach;

	public string ModelAttach
	{
		get { return m_modelAttach; }
	}

	/// <summary>
	/// Loads the model prefab (a GameObject holding a Model) for the given gender.
	/// </summary>
	public AssetBundleLoadAssetOperation LoadModelPrefabAsync(PlayerGender a_gender)
	{
		switch (a_gender)
		{
			case PlayerGender.Male:
				return AssetBundleManager.Instance.LoadAssetAsync<GameObject>(m_maleModel);
			case PlayerGender.Female:
				return AssetBundleManager.Instance.LoadAssetAsync<GameObject>(m_femaleModel);
			default:
				throw new ArgumentOutOfRangeException("a_gender", a_gender, null);
		}
	}
}
