// Stand-in for UnityEngine.ScreenCapture (Unity engine): the stand-in has no screen image, so a
// requested screenshot writes no file.
namespace UnityEngine
{
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string a_filename)
        {
        }
    }
}
