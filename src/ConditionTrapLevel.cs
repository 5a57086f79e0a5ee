/*
 * Passes only while a current level exists and is flagged as a trap level.
 */
using UnityEngine;

//================================================================================

public class ConditionTrapLevel : Condition
{
	public override bool Check()
	{
		// check level
		if (LevelManager.Instance == null || LevelManager.Instance.CurrentLevel == null)
		{
			return false;
		}
		
		// pass?
		return LevelManager.Instance.CurrentLevel.IsTrapLevel;
	}
}
