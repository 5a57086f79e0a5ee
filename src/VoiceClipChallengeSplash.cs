/// <summary>
/// Returns the splash screen's dealer voice clip while a splash screen instance exists and is
/// visible, otherwise null.
/// </summary>
public class VoiceClipChallengeSplash : VoiceClipRef
{
    protected override IVoiceClip VoiceClip
    {
        get
        {
            if (SplashScreenUI.Instance != null && SplashScreenUI.Instance.IsVisible)
            {
                return SplashScreenUI.Instance.DealerVoiceClip;
            }
            else
            {
                return null;
            }
        }
    }
}
