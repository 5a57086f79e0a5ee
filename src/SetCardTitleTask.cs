/*
 * Gives the agent card an override title from a StringLink parameter; without a card the action
 * just ends.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Card")]
[Name("Set Card Title")]
public class SetCardTitleTask : ActionTaskCard
{
    /// <summary>
    /// StringLink value handed unchanged to the card as its override title.
    /// </summary>
    [SerializeField, HideInInspector] public BBParameter<StringLink> m_title = new BBParameter<StringLink>();

    protected override string info
    {
        get
        {
            return string.Format( "Set {0} title to {1}", agentInfo, m_title );
        }
    }

    protected override void OnExecute()
    {
        var card = Card;

        if( card != null )
        {   
            card.SetOverrideTitle( m_title.value );
        }
        EndAction();
    }

}
