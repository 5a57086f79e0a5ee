/// <summary>
/// Names for the fate of the player's character.
/// </summary>
public static class Character
{
	public static class DeathType
	{
		/// <summary>
		/// The character is alive: the player's death type is none.
		/// </summary>
		public const PlayerDeathType DidNotDie = PlayerDeathType.None;
	}
}
