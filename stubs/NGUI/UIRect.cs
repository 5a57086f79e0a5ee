// Stand-in for UIRect (NGUI): the abstract base of widgets and panels. It carries the alpha that
// both kinds expose and the anchor point type that tweens of an anchor's relative value target.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    /// <summary>
    /// One side of a rectangle's anchor: the fraction of the target's size it sits at.
    /// </summary>
    public class AnchorPoint
    {
        public float relative;
    }

    /// <summary>
    /// The rectangle's own alpha, 0 to 1.
    /// </summary>
    public abstract float alpha { get; set; }

    /// <summary>
    /// Drops cached anchor data before the rectangle is destroyed. This stand-in keeps no anchor
    /// cache (anchors are not resolved against cameras or targets), so there is nothing to drop.
    /// </summary>
    public void ClearAnchorCache()
    {
    }
}
