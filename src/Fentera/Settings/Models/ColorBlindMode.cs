namespace Fentera.Settings.Models
{
    /// <summary>
    /// The colour-blind palette the game's colours are drawn from.
    /// </summary>
    public enum ColorBlindMode
    {
        Off,
        RedGreen,
        BlueGreen
    }
}
