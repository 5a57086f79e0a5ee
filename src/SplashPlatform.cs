/// <summary>
/// The platforms a splash screen shows on, as flags.
/// </summary>
[System.Flags]
public enum SplashPlatform
{
    PC = 1,
}
