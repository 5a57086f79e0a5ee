/// <summary>
/// Returns the zoom voice clip of the top card in the 3D UI's card-zoom container. It returns null
/// when the UI instance, its CardZoom or a top card is absent.
/// </summary>
public class VoiceClipCardZoom : VoiceClipRef
{
    protected override IVoiceClip VoiceClip
    {
        get
        {
            UI3D ui3D = UI3D.Instance;
            if (ui3D == null)
            {
                return null;
            }

            if (ui3D.CardZoom == null)
            {
                return null;
            }

            Card card = ui3D.CardZoom.Container.TopCard;
            if (card == null)
            {
                return null;
            }

            return card.ZoomVoiceClip;
        }
    }
}
