/*
 * Writes an integer into the agent card's own blackboard under a configurable variable name, then
 * ends.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Name("Set Disposable Card Value")]
[Category("Card")]
public class SetDisposableCardValueTask : ActionTaskCard
{
    [SerializeField, HideInInspector, RequiredField] public BBParameter< string > m_variableName = new BBParameter< string >();
    [SerializeField, HideInInspector] public BBParameter< int > m_value = new BBParameter< int >();

    protected override void OnExecute ()
    {   
        var card = Card;

        if( card != null )
        {
            // The value goes to the card's blackboard, not to the blackboard of the graph running
            // this task.
            card.Blackboard.SetValue( m_variableName.value, m_value.value );
        }

        EndAction();
    }

}
