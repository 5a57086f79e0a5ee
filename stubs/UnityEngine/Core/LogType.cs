// Stand-in for UnityEngine.LogType (Unity engine): the level of a logged message, handed to
// Application.logMessageReceived.
namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }
}
