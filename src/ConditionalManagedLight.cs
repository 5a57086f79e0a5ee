/*
 * Gates the light by AllowedOn: allowing replays the pending look when on, and disallowing fades
 * to defaults in 0.3 seconds.
 */
using UnityEngine;

public class ConditionalManagedLight : ManagedLight
{
	private bool mAllowedOn;
	
	public bool AllowedOn
	{
		set
		{
			mAllowedOn = value;
			
			if( IsOn && mAllowedOn )
			{
				ApplyPending ();
			}
			else if( mAllowedOn == false )
			{
				ApplyDefaults( 0.3f );
			}
		}
	}

	public override bool CanShow { get { return mAllowedOn; } }
}
