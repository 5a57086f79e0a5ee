// Stand-in for UnityEngine.Assertions.Assert (Unity engine): checks that throw an
// AssertionException when they fail.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsNotNull<T>(T value, string message) where T : class
        {
            // An engine object counts as null once destroyed, as its == says.
            bool isNull = ReferenceEquals(value, null);
            Object engineObject = value as Object;
            if (!isNull && !ReferenceEquals(engineObject, null))
            {
                isNull = engineObject == null;
            }
            if (isNull)
            {
                throw new AssertionException("Value was Null", message);
            }
        }
    }
}
