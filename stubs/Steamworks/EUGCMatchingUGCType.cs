// Stand-in for Steamworks.EUGCMatchingUGCType (Steamworks.NET): the kind of workshop content a
// query asks for; Items are the community's items (mods).
namespace Steamworks
{
	public enum EUGCMatchingUGCType
	{
		k_EUGCMatchingUGCType_Items = 0,
	}
}
