// Stand-in for UnityEngine.AudioSettings (Unity engine): the audio system's clock and its
// configuration-changed event. Nothing is mixed, so the audio clock is the engine loop's unscaled
// clock: a clip played through AudioSource ends after as many seconds as the game's own waits
// count. No device ever changes, so the event is never raised.
namespace UnityEngine
{
    public sealed class AudioSettings
    {
        public delegate void AudioConfigurationChangeHandler(bool deviceWasChanged);

        public static event AudioConfigurationChangeHandler OnAudioConfigurationChanged;

        /// <summary>
        /// Seconds on the audio clock, the time base of AudioSource.PlayScheduled.
        /// </summary>
        public static double dspTime
        {
            get { return Time.unscaledTime; }
        }
    }
}
