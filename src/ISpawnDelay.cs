/// <summary>
/// A game state that holds back the spawn animations until it is ready: StartSpawn for every
/// spawn, StartShowCaseSpawn for the one showcased in the intro.
/// </summary>
public interface ISpawnDelay
{
	bool StartSpawn { get; }
	bool StartShowCaseSpawn { get; }
}
