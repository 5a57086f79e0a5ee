// Stand-in for Amazon.S3.S3CannedACL (AWS SDK for .NET): a named access policy for a stored object.
// The local store keeps files under the user's own data folder, so the policy is carried but not applied.
namespace Amazon.S3
{
	public class S3CannedACL
	{
		public static readonly S3CannedACL Private = new S3CannedACL("private");

		private S3CannedACL(string a_value)
		{
			Value = a_value;
		}

		public string Value { get; private set; }
	}
}
