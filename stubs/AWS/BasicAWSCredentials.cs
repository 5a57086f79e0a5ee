// Stand-in for Amazon.Runtime.BasicAWSCredentials (AWS SDK for .NET): keeps the access and secret key
// it is given, as given. The local S3 stand-in signs nothing with them.
namespace Amazon.Runtime
{
	public class BasicAWSCredentials : AWSCredentials
	{
		private readonly string m_accessKey;
		private readonly string m_secretKey;

		public BasicAWSCredentials(string accessKey, string secretKey)
		{
			m_accessKey = accessKey;
			m_secretKey = secretKey;
		}
	}
}
