/*
 * Trial context that reports how many cards of one equipment type the player's inventory holds, or
 * zero when there is no Player instance. The type is a blackboard parameter, so it can come from a
 * blackboard variable. After deserialization the parameter is rebuilt from its JSON string. The
 * rebuild is skipped when runtime optimisations are on and the instance ID is positive.
 */
using Fentera;
using static Equipment;
using NodeCanvas.Framework;
using ParadoxNotion.Serialization;
using System;
using System.Linq;
using UnityEngine;

public class TrialContextEquipmentCount : TrialContext, ISerializationCallbackReceiver
{
	//------------------------------------------------------------------
	// serialized fields

	[SerializeField]
	[HideInInspector]
	private string m_equipmentTypeString;

	[SerializeField]
	private BBParameter<EquipmentType> m_equipmentType = new BBParameter<EquipmentType>();

	//------------------------------------------------------------------
	// properties

	public BBParameter<EquipmentType> EquipmentType
	{
		get { return m_equipmentType; }
		set { m_equipmentType = value; }
	}

	public int Count
	{
		get
		{
			int count = 0;

			var player = Player.Instance;

			if ( player != null )
			{
				count = count + player.InventoryData.GetAllCardsOfType( m_equipmentType.value, false ).Count();
			}

			return count;
		}
	}

	//------------------------------------------------------------------
	// ISerializationCallbackReceiver implementation: SERIALIZE

	public void OnBeforeSerialize()
	{
	}

	//------------------------------------------------------------------
	// ISerializationCallbackReceiver implementation: DESERIALIZE

	public void OnAfterDeserialize()
	{
		// In that case the serialized BBParameter is kept as is and the JSON string is ignored.
		if ( JSONSerializer.RuntimeOptimisations
			&& GetInstanceID() > 0 )
		{
			return;
		}
		
		// A null or empty string also leaves the serialized parameter untouched.
		if ( !string.IsNullOrEmpty( m_equipmentTypeString ) )
		{
			m_equipmentType = JSONSerializer.Deserialize<BBParameter<EquipmentType>>( m_equipmentTypeString );
		}
	}
}
