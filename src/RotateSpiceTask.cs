/*
 * Turns the agent's Spice to a fixed direction, or to face a map slot given by a Vector2 position
 * or given directly; m_rotationMethod picks which. OnExecute gets the target rotation from
 * GetTargetRotation, passes it to the Spice's RotateTo and ends the action in the same call. When
 * no method is set, or the target slot cannot be found, the Spice is sent to its current rotation.
 */
using ParadoxNotion.Design;
using UnityEngine;

using NodeCanvas.Framework;

[Name( "Rotate Spice" )]
[Category( "Spice" )]
public class RotateSpiceTask : BaseSpiceTask
{
    public enum RotationMethod
    {
        Direction,
        LookAt_Vec2,
        LookAt_MapLayoutSlot
    }

    [SerializeField, HideInInspector] public BBParameter< RotationMethod > m_rotationMethod = new BBParameter< RotationMethod >();
    [SerializeField, HideInInspector] public BBParameter< Spice.Direction > m_rotation = new BBParameter< Spice.Direction >( Spice.Direction.Up );
    /// <summary>
    /// Position used to look up the target slot through the map layout when the method is
    /// LookAt_Vec2.
    /// </summary>
    [SerializeField, HideInInspector] public BBParameter< Vector2 > m_vec2 = new BBParameter< Vector2 >();
    [SerializeField, HideInInspector] public BBParameter< MapLayoutSlot > m_mapLayoutSlot = new BBParameter< MapLayoutSlot >();
    
    protected override string info
    {
        get
        {
            string retVal = base.info;
            // Appends only the parameter that matters for the selected method.
            if( m_rotationMethod.isNull == false )
            {
                switch( m_rotationMethod.value )
                {
                    case RotationMethod.Direction:
                        retVal += "\nDirection: " + m_rotation.value;
                        break;
                    case RotationMethod.LookAt_Vec2:
                        retVal += "\nLook At Vector2: " + m_vec2.value;
                        break;
                    case RotationMethod.LookAt_MapLayoutSlot:
                        retVal += "\nLook At MapLayoutSlot: " + m_mapLayoutSlot.value;
                        break;
                }   
            }
            return retVal;
        }
    }

    protected override void OnExecute()
    {
        base.OnExecute();

        // Without a Spice agent the action still ends, without rotating anything.
        var spice = SpiceAgent;
        if( spice != null )
        {
            // Which Direction?
            var targetRot = GetTargetRotation( spice );
            spice.RotateTo( targetRot, false );
        }

        EndAction();
    }

    


    private Quaternion GetTargetRotation( Spice a_spice )
    {
        // Fallback result, the current rotation, used when no method is set or the target slot is
        // null.
        var retVal = a_spice.transform.rotation;

        // Get our rotation options
        if( m_rotationMethod.isNull == false )
        {
            var method = m_rotationMethod.value;
            if( method == RotationMethod.Direction )
            {
                return Spice.GetRotation( m_rotation.value );
            }
            else if( method == RotationMethod.LookAt_Vec2 )
            {
                var slot = Map.Instance.MapLayout.GetSlot( m_vec2.value );
                if( slot != null )
                {
                    // Look_At that slot
                    var lookAt = a_spice.Slot.transform.position - slot.transform.position;
                    // The vector points from the target slot to the Spice's own slot, so
                    // LookRotation faces away from the target. The extra 180-degree turn about Y
                    // makes the result face the target.
                    return Quaternion.LookRotation( lookAt ) 
                                                    * Quaternion.Euler( 0, -180, 0 );
                }
            }
            else if( method == RotationMethod.LookAt_MapLayoutSlot )
            {
                var slot = m_mapLayoutSlot.value;
                if( slot != null )
                {
                    // Look_At that slot
                    var lookAt = a_spice.Slot.transform.position - slot.transform.position;
                    // Same look-at as above, but the target slot comes straight from the parameter
                    // instead of a position lookup.
                    return Quaternion.LookRotation( lookAt ) 
                                                    * Quaternion.Euler( 0, -180, 0 );
                }
            }
        }

        return retVal;
    }
}
