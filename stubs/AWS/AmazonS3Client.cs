// Stand-in for Amazon.S3.AmazonS3Client (AWS SDK for .NET, Unity flavour): a local replacement that
// stores each posted object under <persistentDataPath>/<bucket>/<key> (the key's '/' making folders)
// and reports through the callback on the next frame (see UnityInitializer): a response with the
// HTTP status S3 answers a POST with (204), or the exception the store failed with.
using System;
using System.IO;
using System.Net;
using Amazon.Runtime;
using Amazon.S3.Model;

namespace Amazon.S3
{
	public class AmazonS3Client : IAmazonS3
	{
		private readonly AWSCredentials m_credentials;
		private readonly RegionEndpoint m_region;

		public AmazonS3Client(AWSCredentials credentials, RegionEndpoint region)
		{
			m_credentials = credentials;
			m_region = region;
		}

		public void PostObjectAsync(PostObjectRequest request, AmazonServiceCallback<PostObjectRequest, PostObjectResponse> callback)
		{
			UnityInitializer.RunOnMainThread(() =>
			{
				PostObjectResponse response = null;
				Exception exception = null;
				try
				{
					Store(request);
					response = new PostObjectResponse(HttpStatusCode.NoContent);
				}
				catch (Exception e)
				{
					exception = e;
				}
				if (callback != null)
				{
					callback(new AmazonServiceResult<PostObjectRequest, PostObjectResponse>(response, exception));
				}
			});
		}

		/// <summary>
		/// Copies the request's stream into the object's file and closes the stream, as the SDK does
		/// once it has sent it.
		/// </summary>
		private static void Store(PostObjectRequest a_request)
		{
			using (Stream input = a_request.InputStream)
			{
				if (string.IsNullOrEmpty(a_request.Bucket) || string.IsNullOrEmpty(a_request.Key) || input == null)
				{
					throw new ArgumentException("A post needs a bucket, a key and an input stream.");
				}
				string path = Path.Combine(UnityEngine.Application.persistentDataPath, a_request.Bucket, a_request.Key.TrimStart('/'));
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				using (FileStream output = File.Create(path))
				{
					input.CopyTo(output);
				}
			}
		}
	}
}
