// Stand-in for Steamworks.EResult (Steamworks.NET): the outcome of a platform call.
namespace Steamworks
{
	public enum EResult
	{
		k_EResultOK = 1,
	}
}
