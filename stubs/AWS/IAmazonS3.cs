// Stand-in for Amazon.S3.IAmazonS3 (AWS SDK for .NET, Unity flavour): the S3 client's interface, with
// the one call the code makes.
using Amazon.Runtime;
using Amazon.S3.Model;

namespace Amazon.S3
{
	public interface IAmazonS3
	{
		void PostObjectAsync(PostObjectRequest request, AmazonServiceCallback<PostObjectRequest, PostObjectResponse> callback);
	}
}
