/*
 * Copies the card's type into a required blackboard variable and ends at once; no card type is
 * filtered out.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("✫ Blackboard/Card")]
public class PutCardTypeInBB : ActionTaskCard
{
    [SerializeField, HideInInspector, RequiredField]
    public BBParameter<CardType> m_value = new BBParameter<CardType>();

    protected override void OnExecute()
    {
        m_value.value = Card.CardType;

        EndAction();
    }
}
