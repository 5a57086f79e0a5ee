namespace Fentera.Quality.Models
{
    /// <summary>
    /// A camera effect that is off, or on at low, middle or high quality.
    /// </summary>
    public enum TriLevelToggleQualitySetting
    {
        Off,
        Low,
        Mid,
        High
    }
}
