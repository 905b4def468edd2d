// Stand-in for the Unity engine: audio objects. Nothing here makes sound; the host's part hands
// sample blocks to the components' OnAudioFilterRead as Unity's mixer would.
namespace UnityEngine
{
    /// <summary>
    /// (no comment)
    /// </summary>
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object { }

    /// <summary>Properties are stored as given; playing only sets isPlaying.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float spatialBlend { get; set; }
        public float dopplerLevel { get; set; }
        public float spread { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public float maxDistance { get; set; }
        public bool bypassReverbZones { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool playOnAwake { get; set; }
        public bool mute { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; }
        public float pitch { get; set; }
        public float time { get; set; }
        public int timeSamples { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void PlayDelayed(float delay) { isPlaying = true; }
        public void PlayOneShot(AudioClip clip) { isPlaying = true; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }

    public static class AudioSettings
    {
        /// <summary>
        /// Fixed at 48000 in this stub, whereas Unity reports the rate its audio output actually
        /// runs at.
        /// </summary>
        public static int outputSampleRate { get { return 48000; } }

        public static void GetDSPBufferSize(out int bufferLength, out int numBuffers)
        {
            // Fixed values here, whereas Unity returns the project's configured DSP buffer
            // settings.
            bufferLength = 1024;
            numBuffers = 4;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
