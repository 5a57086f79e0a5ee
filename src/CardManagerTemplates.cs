/*
 * Picks the card template used to present each card, and fills the model pool for every template
 * ahead of use. The inspector fills one definition per template kind, each pairing a template with
 * a preload count. PreloadCardTemplates runs the definitions one after another, waiting for each
 * to finish before starting the next. Each pass creates pooled copies of that template's model and
 * yields a frame every so often. GetTemplate maps a card's type to one of those definitions, and
 * for some types also reads a flag or a component on the card; anything it doesn't match gets the
 * default template.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class CardManagerTemplates : MonoBehaviour
{
    /// <summary>
    /// Default template, and also the fallback for any card type or customisation type that
    /// GetTemplate does not match.
    /// </summary>
    [SerializeField] CardTemplateDefinition m_defaultCardTemplateDef = default;
    [SerializeField] CardTemplateDefinition m_fullColorCardTemplateDef = default;
    [SerializeField] CardTemplateDefinition m_chanceCardTemplateDef = default;
    [SerializeField] CardTemplateDefinition m_fortuneCardTemplateDef = default;
    [SerializeField] CardTemplateDefinition m_companionCardTemplateDef = default;
    [SerializeField] CardTemplateDefinition m_monsterCardTemplateDef = default;
    [SerializeField] CardTemplateDefinition m_statCardTemplateDef = default;
    [SerializeField] CardTemplateDefinition m_statFillCardTemplateDef = default;
    [SerializeField] CardTemplateDefinition m_hairColourCardTemplateDef = default;
    [SerializeField] CardTemplateDefinition m_warpaintColourCardTemplateDef = default;
    [SerializeField] CardTemplateDefinition m_challengeCardTemplateDef = default;
    
    [SerializeField] CardTemplateDefinition m_trialCardTemplateDef = default;

    [Header("Preload Timing")]
    [SerializeField] int m_numPreloadPerFrame = default;

    /// <summary>
    /// This is a coroutine, so it must be started or yielded from another coroutine; the fixed
    /// order below is the order in which the pools fill.
    /// </summary>
    public IEnumerator PreloadCardTemplates()
    {
        yield return StartCoroutine(PreloadTemplates(m_defaultCardTemplateDef));
        yield return StartCoroutine(PreloadTemplates(m_fullColorCardTemplateDef));
        yield return StartCoroutine(PreloadTemplates(m_chanceCardTemplateDef));
        yield return StartCoroutine(PreloadTemplates(m_fortuneCardTemplateDef));
        yield return StartCoroutine(PreloadTemplates(m_companionCardTemplateDef));
        yield return StartCoroutine(PreloadTemplates(m_monsterCardTemplateDef));
        yield return StartCoroutine(PreloadTemplates(m_statCardTemplateDef));
        yield return StartCoroutine(PreloadTemplates(m_statFillCardTemplateDef));
        yield return StartCoroutine(PreloadTemplates(m_hairColourCardTemplateDef));
        yield return StartCoroutine(PreloadTemplates(m_warpaintColourCardTemplateDef));
        yield return StartCoroutine(PreloadTemplates(m_challengeCardTemplateDef));
        yield return StartCoroutine(PreloadTemplates(m_trialCardTemplateDef));
    }

    /// <summary>
    /// Creates PreloadQuantity pooled copies of the template's model. The check v % n == 0 also
    /// fires at v = 0, so with a quantity of 5 and n = 2 it yields after the copies for v = 0, 2
    /// and 4, then once more at the end. A quantity of zero or less creates nothing and yields only
    /// once.
    /// </summary>
    IEnumerator PreloadTemplates( CardTemplateDefinition a_templateDefinition  )
    {
        for( int v = 0; v < a_templateDefinition.PreloadQuantity; ++v )
        {
            Model.CreateInPool( a_templateDefinition.Template.AnimatedProp.Model );

            // Spread out garbage collection for preloading
            if( m_numPreloadPerFrame > 0 && v % m_numPreloadPerFrame == 0  )
            {
                yield return null;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Inspector pair of a template and how many of its models PreloadTemplates pools up front.
    /// </summary>
    [System.Serializable]
    struct CardTemplateDefinition
    {
        public CardTemplate Template;
        public int PreloadQuantity;
    }

    /// <summary>
    /// Returns the template for a card based on its type; the branches that cast the card read a
    /// setting on it to choose between templates.
    /// </summary>
    public CardTemplate GetTemplate( Card a_card )
    {
        switch( a_card.CardType )
        {
            case CardType.Challenge:
                return m_challengeCardTemplateDef.Template;
            case CardType.Blessing:
            case CardType.Curse:
                // Blessing and curse cards both choose between the full-colour and default
                // templates by the modifier card's FullColour flag.
                ModifierCard modifierCard = a_card as ModifierCard;
                if( modifierCard.FullColour )
                    return m_fullColorCardTemplateDef.Template;
                else
                    return m_defaultCardTemplateDef.Template;
            case CardType.Encounter:
                EncounterCard encounterCard = a_card as EncounterCard;
                if( encounterCard.FullColour )
                    return m_fullColorCardTemplateDef.Template;
                else
                    return m_defaultCardTemplateDef.Template;
            case CardType.Monster:
                MonsterCard monsterCard = a_card as MonsterCard;
                // Only the first spawn template on the monster's spawner prefab is examined; an
                // empty list gives null and falls through to the monster template.
                AISpawner.Template spawnTemplate = monsterCard.AISpawnerPrefab.Templates.FirstOrDefault();
                // Each link of the chain is null-checked, so a missing template, reference or
                // creature also gives the monster template; only a companion creature switches to
                // the companion template.
                if( spawnTemplate != null && spawnTemplate.Ref != null && spawnTemplate.Ref.CreatureRef != null && spawnTemplate.Ref.CreatureRef.CreatureType == CreatureType.Companion )
                    return m_companionCardTemplateDef.Template;
                return m_monsterCardTemplateDef.Template;
            case CardType.Equipment:
                return m_defaultCardTemplateDef.Template;
            case CardType.Gain:
            case CardType.Pain:
                return m_fortuneCardTemplateDef.Template;
            case CardType.Chance:
                return m_chanceCardTemplateDef.Template;
            case CardType.Stat:
                //If this stat card has the fill art config then we will provide the intricate border version.
                if( a_card.GetComponent<CardTemplateFillArtConfig>() )
                    return m_statFillCardTemplateDef.Template;
                // Reached when the card has no fill-art config component; presence is tested
                // through Unity's object-to-bool conversion.
                return m_statCardTemplateDef.Template;
            case CardType.Companion:
                return m_companionCardTemplateDef.Template;
            case CardType.Customisation:
                CustomisationCard custCard = a_card as CustomisationCard;
                // Colour, style and warpaint each have their own template; any other customisation
                // type breaks out and gets the default template below.
                switch( custCard.Type )
                {
                    case CustomisationCard.CustomisationType.Colour:
                        return m_fullColorCardTemplateDef.Template;
                    case CustomisationCard.CustomisationType.Style:
                        return m_hairColourCardTemplateDef.Template;
                    case CustomisationCard.CustomisationType.Warpaint:
                        return m_warpaintColourCardTemplateDef.Template;
				}
                break;
            case CardType.Utility:
                UtilityCard utilityCard = a_card as UtilityCard;
                if( utilityCard.FullColour )
                    return m_fullColorCardTemplateDef.Template;
                else
                    return m_defaultCardTemplateDef.Template;
            // Trial and adventure cards share the trial template.
            case CardType.Trial:
            case CardType.Adventure:
                return m_trialCardTemplateDef.Template;
        }
        // Reached for card types not listed above and for unmatched customisation types.
        return m_defaultCardTemplateDef.Template;
    }
}
