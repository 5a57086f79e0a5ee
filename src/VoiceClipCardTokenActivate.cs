/// <summary>
/// Picks the activation voice clip for the TokenOwner given as Voice's single active parameter. A
/// Card component on the owner wins; otherwise the owner's Shard supplies its shard-activate clip.
/// Null results when neither exists, or when the parameter is missing, more than one, or not a
/// TokenOwner.
/// </summary>
public class VoiceClipCardTokenActivate : VoiceClipRef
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

            TokenOwner owner = activeParams[0] as TokenOwner;
            if (owner == null)
            {
                return null;
            }

            // check for card first
            Card card = owner.GetComponent<Card>();
            if (card != null)
            {
                return card.TokenActivateVoiceClip;
            }
            else if (owner.Shard != null)
            {
                return owner.Shard.ShardActivateVoiceClip;
            }
            else
            {
                return null;
            }
        }
    }
}
