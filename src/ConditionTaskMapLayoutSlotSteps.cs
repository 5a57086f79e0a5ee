/*
 * Condition that measures the path distance from the last selected map layout slot to the agent
 * slot and passes when that distance lies within an inclusive min-to-max step range.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

[Name("Steps")]
[Category("MapLayoutSlot")]
public class ConditionTaskMapLayoutSlotSteps : ConditionTaskMapLayoutSlot
{
    [SerializeField, HideInInspector]
    public BBParameter<int> m_minSteps;
    [SerializeField, HideInInspector]
    public BBParameter<int> m_maxSteps = 5;

    protected override string info
    {
		get
		{
            return string.Format("slot is between {0} and {1} of the active one", m_minSteps, m_maxSteps);
        }
	}
	
	protected override bool OnCheck()
	{
        MapLayoutSlot lastSelectedSlot = LastSelectedSlot;
        // With no selected slot there is no origin to measure from, so the check fails.
        if (lastSelectedSlot == null)
        {
            return false;
        }

        SimplePath.SearchData searchData = new SimplePath.SearchData()
        {
            Origin = lastSelectedSlot.SimplePathNode,
            Target = agentObject.SimplePathNode
        };
        int numSteps = Map.Instance.PathFinder.FindPath(searchData).Distance;
        // Both bounds are inclusive: with bounds 2 and 5, distances 2 through 5 pass while 1 or 6
        // fail.
        if (numSteps < m_minSteps || numSteps > m_maxSteps)
        {
            return false;
        }

        return true;
	}
}
