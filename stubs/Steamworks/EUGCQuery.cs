// Stand-in for Steamworks.EUGCQuery (Steamworks.NET): the order of a workshop query's results.
namespace Steamworks
{
	public enum EUGCQuery
	{
		k_EUGCQuery_RankedByTrend = 3,
	}
}
