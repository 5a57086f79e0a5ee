// Stand-in for UnityEngine.ISerializationCallbackReceiver (Unity engine): Instantiate calls
// OnBeforeSerialize on the original's objects and OnAfterDeserialize on the copy's, as the engine's
// serializer does.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }
}
