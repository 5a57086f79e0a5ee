using UnityEngine;

//================================================================================

public class ConditionVoiceParamCreatureType : Condition
{
	[SerializeField, EnumFlag]
	private CreatureType m_creatureTypes = 0;
	
	/// <summary>
	/// Passes when the parameter shares any flag with m_creatureTypes. With no flags set, it never
	/// passes.
	/// </summary>
	public override bool Check()
	{
		// check that we have 1 parameter
		object[] a_params = Voice.Instance.ActiveParams;
		if (a_params == null || a_params.Length != 1)
		{
			return false;
		}
		
		// check if parameter is a creature type
		CreatureType a_creatureType = (CreatureType)a_params[0];
		
		// pass?
		return ((a_creatureType & m_creatureTypes) != 0);
	}
}
