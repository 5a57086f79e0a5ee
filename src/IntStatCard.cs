/*
 * Integer stats display their raw value, with no rounding.
 */
using UnityEngine;

public abstract class IntStatCard : StatCard<int>
{
	public override int GetStatValue( IStat<int> a_stat )												{ return a_stat.Get(); }
}
