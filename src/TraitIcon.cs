/*
 * Shows one trait's icon sprite and one of five state overlays, chosen from the trait and its
 * resource, together with a highlight and button-colour state. Set stores the trait and resource,
 * resets highlight to off and colour state to Normal, picks the overlay with GetState, shows it
 * and hides the others, then reapplies the colour state. Highlight and SetSpriteColourState change
 * the stored values and apply them at once to the current overlay and the colour components.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TraitIcon : MonoBehaviour
{
    [SerializeField] private UISprite m_icon = null;
    [SerializeField] private UIButtonColor[] m_spriteColours = null;
    [SerializeField] private TraitIconState m_defaultState = null;
    [SerializeField] private TraitIconState m_positiveState = null;
    [SerializeField] private TraitIconState m_negativeState = null;
    [SerializeField] private TraitIconState m_abilityState = null;
    [SerializeField] private TraitIconState m_trialState = null;

    private Trait m_trait;
    private TraitResource m_resource;
    private TraitIconState m_currentState;
    /// <summary>
    /// Starts Disabled until Set or SetSpriteColourState changes it.
    /// </summary>
    private UIButtonColor.State m_spriteColourState = UIButtonColor.State.Disabled;
    private bool m_highlight = false;

    public Trait Trait { get { return m_trait; } }
    public TraitResource Resource { get { return m_resource; } }

    /// <summary>
    /// Yields every overlay so Set can show the chosen one and hide all the rest.
    /// </summary>
    private IEnumerable<TraitIconState> AllStates
    {
        get
        {
            yield return m_defaultState;
            yield return m_positiveState;
            yield return m_negativeState;
            yield return m_abilityState;
            yield return m_trialState;
        }
    }

    private IEnumerable<UIButtonColor> SpriteColours
    {
        get
        {
            foreach (var spriteColour in m_spriteColours)
            {
                yield return spriteColour;
            }
        }
    }

    public void SetSpriteColourState(UIButtonColor.State a_state)
    {
        m_spriteColourState = a_state;
        UpdateSpriteColours();
    }

    private void UpdateSpriteColours()
    {
        foreach (var spriteColour in this.SpriteColours)
        {
            spriteColour.SetState(m_spriteColourState, immediate: true);
        }
    }

    public void Highlight(bool a_on)
    {
        m_highlight = a_on;

        if (m_currentState != null)
        {
            m_currentState.Highlight(m_highlight);
        }
    }

    public void Set(Trait a_trait, TraitResource a_traitResource)
    {
        // Resetting first keeps a reused icon from carrying an earlier highlight or colour state.
        this.SetSpriteColourState(UIButtonColor.State.Normal);
        this.Highlight(false);

        m_trait = a_trait;
        m_resource = a_traitResource;

        // A null trait clears the sprite; unless the resource picks an overlay, GetState then
        // returns null and every overlay is hidden.
        if (m_trait == null)
        {
            m_icon.spriteName = string.Empty;
        }
        else
        {
            m_icon.spriteName = m_trait.IconSpriteName;
        }

        m_currentState = GetState(m_trait, m_resource);
        foreach (var state in this.AllStates)
        {
            if (state == m_currentState)
            {
                state.Show();
                // Passes the stored flag, which the earlier Highlight(false) set to off.
                state.Highlight(m_highlight);
            }
            else
            {
                state.Hide();
            }
        }

        UpdateSpriteColours();
    }

    /// <summary>
    /// Resource type wins over trait type: ability, cooldown, companion ability and bash resources
    /// give the ability overlay and trial resources the trial overlay; other resources fall through
    /// to the trait's Neutral, Positive or Negative type. No trait, or any other type, gives null.
    /// </summary>
    private TraitIconState GetState(Trait a_trait, TraitResource a_traitResource)
    {
        if (a_traitResource != null)
        {
            if (a_traitResource is TraitResourceAbility || a_traitResource is TraitResourceCooldown || a_traitResource is TraitCompanionAbility || a_traitResource is TraitResourceBash)
            {
                return m_abilityState;
            }
            else if (a_traitResource is TraitResourceTrial)
            {
                return m_trialState;
            }
        }

        if (a_trait == null)
        {
            return null;
        }

        if( a_trait.TraitType == Trait.Type.Neutral)
        {
            return m_defaultState;
        }
        else if(a_trait.TraitType == Trait.Type.Positive)
        {
            return m_positiveState;
        }
        else if (a_trait.TraitType == Trait.Type.Negative)
        {
            return m_negativeState;
        }
        else
        {
            return null;
        }
    }

    public void SetIconColour(Color a_colour)
    {
        m_icon.color = a_colour;
    }
}
