/*
 * Handles int-valued stats in the shared stat pipeline. A diff is the requested value minus the
 * current one, and its sign picks the change type. Each change is carried by an
 * IntStatModification component added to this GameObject. The stat can also be set and read as a
 * float stat.
 */
using UnityEngine;

using NodeCanvas.Framework;

public abstract class IntStat : Stat<int>, IStat<float>
{
	public static Announcement GetAnnouncement( IAnnouncementStat<int> a_stat, int a_diff )
	{
		IStringLibraryReader reader = a_stat.GetAnnouncementReader( a_diff );
		Announcement.IconData icon = new Announcement.IconData()
		{
			SpriteName = { value = a_stat.AnnouncementIcon },
		};
		// Parameters get the diff's magnitude, while the reader is chosen from the signed diff.
		return new Announcement( reader, UIManager.StringLibrary, icon, a_stat.GetAnnouncementParams( Mathf.Abs( a_diff ) ) );
	}

	protected override StatModification<int> CreateModification( int a_diff, IStatModSource a_source )
	{
		IntStatModification mod = this.gameObject.AddComponent<IntStatModification>();
		mod.Init( a_diff, a_source );
		return mod;
	}

	protected override int GetDiff( int a_in )
	{
		return a_in - Value;
	}

	protected override ChangeType GetChangeType( int a_diff )
	{
		if ( a_diff > 0 )
		{
			return ChangeType.Increase;
		}
		else if ( a_diff < 0 )
		{
			return ChangeType.Decrease;
		}
		return ChangeType.None;
	}


	public void Set( float a_value, System.Action<Agent> a_callback, IStatModSource a_source )
	{
		// The float is truncated toward zero before entering the pipeline, so 2.9 sets 2 and -2.9
		// sets -2.
		base.Set( (int)a_value, a_callback, a_source );
	}

	float IStat<float>.Get()
	{
		return this.Get();
	}
}
