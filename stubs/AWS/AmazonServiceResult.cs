// Stand-in for Amazon.Runtime.AmazonServiceResult<TRequest, TResponse> (AWS SDK for .NET, Unity
// flavour): what an async call hands its callback: the response, or the exception it failed with.
using System;

namespace Amazon.Runtime
{
	public class AmazonServiceResult<TRequest, TResponse>
	{
		internal AmazonServiceResult(TResponse a_response, Exception a_exception)
		{
			Response = a_response;
			Exception = a_exception;
		}

		public TResponse Response { get; private set; }

		public Exception Exception { get; private set; }
	}
}
