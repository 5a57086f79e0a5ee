/// <summary>
/// Returns the token-win voice clip of the Card passed as Voice's single active parameter. It
/// returns null when there isn't exactly one parameter or that parameter isn't a Card.
/// </summary>
public class VoiceClipCardTokenWin : VoiceClipRef
{
    protected override IVoiceClip VoiceClip
    {
        get
        {
            var activeParams = Voice.Instance.ActiveParams;
            if (activeParams == null || activeParams.Length != 1)
            {
                return null;
            }

            Card card = activeParams[0] as Card;
            if (card == null)
            {
                return null;
            }
            else
            {
                return card.TokenWinVoiceClip;
            }
        }
    }
}
