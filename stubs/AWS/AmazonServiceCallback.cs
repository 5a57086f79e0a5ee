// Stand-in for Amazon.Runtime.AmazonServiceCallback<TRequest, TResponse> (AWS SDK for .NET, Unity
// flavour): the handler an async call reports its result to.
namespace Amazon.Runtime
{
	public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject);
}
