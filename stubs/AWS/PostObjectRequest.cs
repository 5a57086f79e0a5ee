// Stand-in for Amazon.S3.Model.PostObjectRequest (AWS SDK for .NET, Unity flavour): the bucket, key,
// content stream and access policy of an object to post.
using System.IO;

namespace Amazon.S3.Model
{
	public class PostObjectRequest
	{
		public string Bucket { get; set; }

		public string Key { get; set; }

		public Stream InputStream { get; set; }

		public S3CannedACL CannedACL { get; set; }
	}
}
