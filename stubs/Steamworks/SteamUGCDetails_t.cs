// Stand-in for Steamworks.SteamUGCDetails_t (Steamworks.NET): what SteamUGC.GetQueryUGCResult tells
// of one result of a finished workshop query.
namespace Steamworks
{
	public struct SteamUGCDetails_t
	{
		public PublishedFileId_t m_nPublishedFileId;
		public string m_rgchTitle;
	}
}
