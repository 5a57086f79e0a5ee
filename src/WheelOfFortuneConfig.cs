using System;

/// <summary>
/// Settings of the wheel of fortune: the fewest segments it shows, how long it takes to reach
/// full speed and to turn to a chosen segment, and the spin sounds by turn duration.
/// </summary>
[Serializable]
public class WheelOfFortuneConfig
{
	/// <summary>
	/// The spin effect to play: entries are picked by the turn duration they are shorter than.
	/// </summary>
	[Serializable]
	public class SpinSoundConfig
	{
		public float duration;
		public string effect;
	}

	public int MinSegments = 8;

	public float SpinUpDuration = 0.5f;

	public float GoToSegmentDuration = 0.4f;

	public SpinSoundConfig[] SpinSounds = new SpinSoundConfig[0];
}
