/*
 * Handles float-valued stats in the shared stat pipeline. A diff is the requested value minus the
 * current one, and its sign picks increase, decrease or none. Each change is carried by a
 * FloatStatModification component added to this GameObject. The stat can also be used as an
 * IStat<int>, converting values on the way in and out.
 */
using UnityEngine;

using NodeCanvas.Framework;

public abstract class FloatStat : Stat<float>, IStat<int>
{
	public static Announcement GetAnnouncement( IAnnouncementStat<float> a_stat, float a_diff )
	{
		IStringLibraryReader reader = a_stat.GetAnnouncementReader( a_diff );
		Announcement.IconData icon = new Announcement.IconData()
		{
			SpriteName = { value = a_stat.AnnouncementIcon },
		};
		// The reader is chosen from the signed diff, but the parameters get its absolute value, so
		// -3 and +3 both pass 3.
		return new Announcement( reader, UIManager.StringLibrary, icon, a_stat.GetAnnouncementParams( Mathf.Abs( a_diff ) ) );
	}

	protected override StatModification<float> CreateModification( float a_diff, IStatModSource a_source )
	{
		FloatStatModification mod = this.gameObject.AddComponent<FloatStatModification>();
		mod.Init( a_diff, a_source );
		return mod;
	}

	protected override float GetDiff( float a_in )
	{
		return a_in - Value;
	}

	protected override ChangeType GetChangeType( float a_diff )
	{
		if ( a_diff > 0f )
		{
			return ChangeType.Increase;
		}
		else if ( a_diff < 0f )
		{
			return ChangeType.Decrease;
		}
		return ChangeType.None;
	}

	void IStat<int>.Set( int a_value, System.Action<Agent> a_callback, IStatModSource a_source )
	{
		// The int converts implicitly to float, so this goes through the normal float Set path.
		this.Set( a_value, a_callback, a_source );
	}

	int IStat<int>.Get()
	{
		// The cast truncates toward zero, so 2.7 gives 2 and -2.7 gives -2.
		return (int)this.Get();
	}
}
