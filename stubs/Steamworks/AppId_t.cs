// Stand-in for Steamworks.AppId_t (Steamworks.NET): the id of an app or add-on (DLC) on the
// platform; 0 is the invalid id.
namespace Steamworks
{
	public struct AppId_t
	{
		public uint m_AppId;

		public AppId_t(uint value)
		{
			m_AppId = value;
		}
	}
}
