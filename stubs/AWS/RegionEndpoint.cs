// Stand-in for Amazon.RegionEndpoint (AWS SDK for .NET, Unity flavour): a named service region. The
// local S3 stand-in keeps it but stores objects on this machine whatever the region.
namespace Amazon
{
	public class RegionEndpoint
	{
		public static readonly RegionEndpoint USWest2 = new RegionEndpoint("us-west-2");

		private RegionEndpoint(string a_systemName)
		{
			SystemName = a_systemName;
		}

		public string SystemName { get; private set; }
	}
}
