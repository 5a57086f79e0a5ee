/// <summary>
/// Requires exactly two active parameters on Voice but reads only the first, as a Card, and returns
/// its add-to-deck voice clip. Any other count or type gives null.
/// </summary>
public class VoiceClipCardAddToDeck : VoiceClipRef
{
    protected override IVoiceClip VoiceClip
    {
        get
        {
            var activeParams = Voice.Instance.ActiveParams;
            if (activeParams == null || activeParams.Length != 2)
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
                return card.AddToDeckVoiceClip;
            }
        }
    }
}
