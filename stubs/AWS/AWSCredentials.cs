// Stand-in for Amazon.Runtime.AWSCredentials (AWS SDK for .NET): the base of the credentials a client
// is made with.
namespace Amazon.Runtime
{
	public abstract class AWSCredentials
	{
	}
}
