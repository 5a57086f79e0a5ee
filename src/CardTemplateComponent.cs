/*
 * Abstract base for components that each fill one part of a card's visuals. SetCard binds a card,
 * and the public Free forwards to the overridable OnFree hook, where subclasses unsubscribe from
 * events and reset their widgets.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class CardTemplateComponent : MonoBehaviour
{
    public virtual IEnumerable<UISprite> RarityVariableSprites { get { return null; } }
    public virtual IEnumerable<UISprite> RarityVariableSpritesMaterial { get { return null; } }
    public virtual IEnumerable<UILabel> RarityVariableLabels { get { return null; } }
    public virtual IEnumerable<UISprite> WearSprites { get { return null; } }
    public virtual IEnumerable<UILabel> WearLabels { get { return null; } }

    public abstract void SetCard(Card a_card);

    protected virtual void OnFree(Card a_card)
    {
    }

    public void Free(Card a_card)
    {
        this.OnFree(a_card);
    }
}
