using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

/// <summary>
/// Encounter that initiates a nested encounter behaviour from a prefab
/// </summary>
[Name("Nested Encounter")]
[Icon("BT")]
public class NestedEncounterNode : EncounterNode
{
	/// <summary>
	/// The prefab encounter behaviour to use when initializing the branch
	/// </summary>
	[SerializeField]
	[HideInInspector]
	[AssetBundleLink(typeof(Encounter), "encounters", true)]
	public AssetBundleLinkContainer m_encounterPrefab = new AssetBundleLinkContainer();

	private Encounter m_loadedEncounterPrefab;

	/// <summary>
	/// Returns true if the encounter graph should be instantiated when
	/// the graph runs through the node (lazy load), false to instatiate
	/// when the node is created/loaded
	/// </summary>
	public override bool LazyInstantiate
	{
		get
		{
			// Not lazy, so the instance persists across visits and OnExit does not destroy it.
			return false;
		}
	}

	public override Encounter EncounterPrefab
	{
		get
		{
			// Cached once resolved. A null result is resolved again on every access.
			if (m_loadedEncounterPrefab == null)
			{
				m_loadedEncounterPrefab = m_encounterPrefab.Resolve<Encounter>();
			}
			return m_loadedEncounterPrefab;
		}
	}

	public override string DebugValidate(GraphOwner a_encounterPrefab)
	{
		string problemStr = base.DebugValidate(a_encounterPrefab);

		var encPrefab = EncounterPrefab;
		if (encPrefab == null)
		{
			// Reading EncounterPrefab here also triggers resolution of the link.
			problemStr += " " + this.ToString() + " ID: " + ID + " NestedEncounterNode m_encounterPrefab is null!";
		}

		return problemStr;
	}
}
