/*
 * Rolls a number from 1 to 100, stores it in a blackboard variable and ends at once.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Name("Roll D100")]
public class RollD100Task : ActionTask 
{
    [UnityEngine.SerializeField, HideInInspector]
    public BBParameter<int> m_result = new BBParameter<int>();

    protected override void OnExecute ()
    {
        // Unity's integer Random.Range excludes its upper bound, so 101 yields 1 to 100.
        int result = Random.Range(1, 101);
        // A positive debug cheat value replaces the roll.
        if ( DebugMenu_Cheats.D100 > 0 )
        {
        	result = DebugMenu_Cheats.D100;
        }

        m_result.value = result;
        EndAction();
    }

    protected override string info
    {
        get { return "Roll D100\ninto <" + m_result.name + ">"; }
    }
}
