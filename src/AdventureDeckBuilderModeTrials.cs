using System;

/// <summary>
/// The deck builder step in which the player takes on trials: any number of the offered trials
/// may be picked, and each picked trial is set up and equipped when the step ends.
/// </summary>
[Serializable]
public class AdventureDeckBuilderModeTrials : AdventureDeckBuilderMode
{
}
