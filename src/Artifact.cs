using System;

/// <summary>
/// The artifact the player wears, made from the prefab that its ArtifactRef names.
/// </summary>
public class Artifact : Equipment
{
	/// <summary>
	/// The worn artifact in the player's inventory: the ref of its prefab and the card it came
	/// from. Field names are the save format.
	/// </summary>
	[Serializable]
	public class Data
	{
		public ArtifactRef Prefab;
		public EquipmentCard Card;
	}
}
