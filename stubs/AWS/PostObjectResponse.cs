// Stand-in for Amazon.S3.Model.PostObjectResponse (AWS SDK for .NET, Unity flavour): the answer to a
// post, with its HTTP status.
using System.Net;

namespace Amazon.S3.Model
{
	public class PostObjectResponse
	{
		internal PostObjectResponse(HttpStatusCode a_httpStatusCode)
		{
			HttpStatusCode = a_httpStatusCode;
		}

		public HttpStatusCode HttpStatusCode { get; private set; }
	}
}
