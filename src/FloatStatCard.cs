/*
 * Float stats display rounded up, so 2.1 shows as 3.
 */
using UnityEngine;

public abstract class FloatStatCard : StatCard<float>
{
	public override int GetStatValue( IStat<float> a_stat )												{ return Mathf.CeilToInt( a_stat.Get() ); }
}
