/// <summary>
/// Supplies the success voice clip of the AdventureCard passed as Voice's single active parameter.
/// It returns null when there isn't exactly one parameter or that parameter isn't an AdventureCard.
/// </summary>
public class VoiceClipAdventureSuccess : VoiceClipRef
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

            AdventureCard card = activeParams[0] as AdventureCard;
            if (card == null)
            {
                return null;
            }
            else
            {
                return card.SuccessVoiceClip;
            }
        }
    }
}
