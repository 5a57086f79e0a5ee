/*
 * Sets three border sprites (top, centre, bottom) to gain or pain sprite names according to a
 * fortune card's type. Cards that are not fortune cards get empty names. The same three sprites
 * are exposed as both rarity-variable and wear sprites for other code that adjusts card looks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FortuneBorderCardTemplateComponent : CardTemplateComponent
{
    [SerializeField]
    private UISprite m_topSprite;

    [SerializeField]
    private UISprite m_centreSprite;

    [SerializeField]
    private UISprite m_bottomSprite;

    /// <summary>
    /// Sprite names can be set in the inspector. The strings here are only defaults.
    /// </summary>
    [SerializeField]
    private string m_topSpriteNameGain = "c_gain_border_top";

    [SerializeField]
    private string m_topSpriteNamePain = "c_pain_border_top";

    [SerializeField]
    private string m_centreSpriteNameGain = "c_gain_base";

    [SerializeField]
    private string m_centreSpriteNamePain = "c_pain_base";

    [SerializeField]
    private string m_bottomSpriteNameGain = "c_gain_border_bottom";

    [SerializeField]
    private string m_bottomSpriteNamePain = "c_pain_border_bottom";

    /// <summary>
    /// Both enumerations yield the same three sprites in top, centre, bottom order.
    /// </summary>
    public override IEnumerable<UISprite> RarityVariableSprites
    {
        get
        {
            yield return this.m_topSprite;
            yield return this.m_centreSprite;
            yield return this.m_bottomSprite;
        }
    }

    public override IEnumerable<UISprite> WearSprites
    {
        get
        {
            yield return this.m_topSprite;
            yield return this.m_centreSprite;
            yield return this.m_bottomSprite;
        }
    }

    public override void SetCard(Card a_card)
    {
        FortuneCard fortuneCard = a_card as FortuneCard;
        if (fortuneCard != null)
        {
            // Every type other than Gain uses the pain names.
            if (fortuneCard.Type == FortuneCard.FortuneType.Gain)
            {
                this.m_topSprite.spriteName = this.m_topSpriteNameGain;
                this.m_centreSprite.spriteName = this.m_centreSpriteNameGain;
                this.m_bottomSprite.spriteName = this.m_bottomSpriteNameGain;
            }
            else
            {
                this.m_topSprite.spriteName = this.m_topSpriteNamePain;
                this.m_centreSprite.spriteName = this.m_centreSpriteNamePain;
                this.m_bottomSprite.spriteName = this.m_bottomSpriteNamePain;
            }
        }
        else
        {
            // Empty names clear all three sprites for cards that are not fortune cards.
            this.m_topSprite.spriteName = string.Empty;
            this.m_centreSprite.spriteName = string.Empty;
            this.m_bottomSprite.spriteName = string.Empty;
        }
    }
}
