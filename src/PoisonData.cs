/*
 * Holds tunable poison settings as a ScriptableObject asset, with fields grouped in the inspector
 * under card-table and combat headers. It contains only public data with defaults and no logic.
 */
using UnityEngine;

/// <summary>
/// Lets designers create instances from the editor's Create menu under the given path, with a
/// default file name.
/// </summary>
[CreateAssetMenu( fileName = "PoisonData", menuName = "Fentera/Data/Poison" )]
public class PoisonData : ScriptableObject
{
	[Tooltip( "Multiplier applied to health gained when eating" )]
	[Header( "Card Table" )]
	public float PoisonFoodHealingModifier = 0f;
	[Tooltip( "Percentage of current health lost when poisoned" )]
	public float PoisonDamagePercent = 0.5f;
	[Tooltip( "Number of steps per stack of poison" )]
	public int PoisonStepsPerStack = 5;

	[Header( "Combat" )]
	[Tooltip( "Resistance to poison damage" )]
	public float PoisonResistance = 1f;
	[Tooltip( "How long before the player begins to recover from poison damage" )]
	public float PoisonRecoverDelay = 1f;
	[Tooltip( "How quickly the player recovers from poison damage" )]
	public float PoisonRecoveryRate = 1f;
	[Tooltip( "Amount of Poison damage the player must take before being poisoned" )]
	public float DamageUntilPoisoned = 100f;
}
