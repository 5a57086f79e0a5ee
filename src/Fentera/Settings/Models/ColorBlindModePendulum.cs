namespace Fentera.Settings.Models
{
    /// <summary>
    /// The colour-blind palette of the pendulum's zones.
    /// </summary>
    public enum ColorBlindModePendulum
    {
        Off,
        BlueYellow,
        BlueRed
    }
}
