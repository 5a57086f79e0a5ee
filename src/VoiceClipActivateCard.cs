/// <summary>
/// Returns the activation voice clip of Card.LastActivatedCard, or null when no card has been
/// activated.
/// </summary>
public class VoiceClipActivateCard : VoiceClipRef
{
    protected override IVoiceClip VoiceClip
    {
        get
        {
            if (Card.LastActivatedCard == null)
            {
                return null;
            }
            else
            {
                return Card.LastActivatedCard.ActivationVoiceClip;
            }
        }
    }
}
