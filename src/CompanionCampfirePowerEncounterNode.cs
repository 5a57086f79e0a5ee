using ParadoxNotion.Design;

/// <summary>
/// Encounter that finds the player's companion's embers encounter prefab
/// </summary>
[Name("Companion Campfire Encounter")]
[Icon("BT")]
public class CompanionCampfirePowerEncounterNode : EncounterNode
{
	/// <summary>
	/// Returns true if the encounter graph should be instantiated when
	/// the graph runs through the node (lazy load), false to instatiate
	/// when the node is created/loaded
	/// </summary>
	public override bool LazyInstantiate
	{
		get
		{
			// Resolved on entry, so the prefab follows the companion the player holds at that
			// moment.
			return true;
		}
	}

	public override Encounter EncounterPrefab
	{
		get
		{
			// Yields null with no player or companion. The node then completes at once without a
			// nested run.
			var player = Player.Instance;
			if (player != null)
			{
				var companion = player.CompanionCard;
				if (companion != null)
				{
					// Find the Companion's campfire powers encounter prefab
					return AssetBundleLinkAttribute.Resolve<Encounter>(companion.CampfirePowerEncounterPrefabLink);
				}
			}
			
			return null;
		}
	}
}
