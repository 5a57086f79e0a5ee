using Fentera.EnvironmentalStates;

/// <summary>
/// A scene chosen for a combat, with the environment type it asks for (None for any).
/// </summary>
public class SceneResult
{
	public Scene Scene { get; set; }

	public EnvironmentStateType Type { get; set; }
}
