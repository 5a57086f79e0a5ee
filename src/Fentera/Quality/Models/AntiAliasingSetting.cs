namespace Fentera.Quality.Models
{
    /// <summary>
    /// Off is value 0, so an unset field means no anti-aliasing.
    /// </summary>
    public enum AntiAliasingSetting
    {
        Off,
        FXAA,
        SMAA_4x,
        SMAA_8x,
        SMAA_16x,
        TAA
    }
}
