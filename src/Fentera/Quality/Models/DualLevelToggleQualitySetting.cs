namespace Fentera.Quality.Models
{
    /// <summary>
    /// A camera effect that is off, or on at low or high quality.
    /// </summary>
    public enum DualLevelToggleQualitySetting
    {
        Off,
        Low,
        High
    }
}
