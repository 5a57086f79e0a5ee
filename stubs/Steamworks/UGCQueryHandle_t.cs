// Stand-in for Steamworks.UGCQueryHandle_t (Steamworks.NET): the handle of a workshop query, compared
// by value and printed as its number.
namespace Steamworks
{
	public struct UGCQueryHandle_t
	{
		public ulong m_UGCQueryHandle;

		public UGCQueryHandle_t(ulong value)
		{
			m_UGCQueryHandle = value;
		}

		public static bool operator ==(UGCQueryHandle_t x, UGCQueryHandle_t y)
		{
			return x.m_UGCQueryHandle == y.m_UGCQueryHandle;
		}

		public static bool operator !=(UGCQueryHandle_t x, UGCQueryHandle_t y)
		{
			return !(x == y);
		}

		public override string ToString()
		{
			return m_UGCQueryHandle.ToString();
		}
	}
}
