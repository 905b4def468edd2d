/*
 * Plays a two-clip B-format recording through the native ambisonic core. Awake creates a
 * TBAmbiArray and, if it initialises, builds two hidden child objects. Each child has an
 * AudioSource carrying one clip (W and X on one, Y and Z on the other) and a filter that hands
 * every audio block to the core. The WX filter passes its block to processWx, and the YZ filter
 * passes its block to processYz as both input and output, so the rendered result leaves through
 * the YZ source. Update turns the field each frame, every control mirrors onto both sources, and
 * OnDestroy frees the core under audioLock.
 */
using System;
using UnityEngine;

namespace LanroTix
{
    [AddComponentMenu("3Dception/3Dception AmbiArray")]
    public class MIVEFEN_AmbiArray : MonoBehaviour
    {
        /// <summary>
        /// Serialized but hidden from the default inspector; these values are what initSourceParams
        /// copies onto both sources in Awake, and what the property setters keep in step
        /// afterwards.
        /// </summary>
        [SerializeField][HideInInspector] private bool _playOnAwake = true;
        [SerializeField][HideInInspector] private float _volume = 1.0f;
        [HideInInspector][SerializeField] private float _pitch = 1.0f;

        [SerializeField][HideInInspector] private UnityEngine.Audio.AudioMixerGroup _mixerGroup;
        [SerializeField][HideInInspector] private bool _bypassLisEffects;
        [HideInInspector][SerializeField] private bool _mute;
        [SerializeField][HideInInspector] private bool _loop;
        [SerializeField][HideInInspector] private bool _reverbToggle;

        /// <summary>
        /// Serialized clip pair; Awake assigns them to the sources, and the clipWX and clipYZ
        /// properties replace them at run time.
        /// </summary>
        [HideInInspector][SerializeField] private AudioClip Clip_WX;
        [SerializeField][HideInInspector] private AudioClip Clip_YZ;

        /// <summary>
        /// Created in Awake only after the core initialises, so they stay null when init fails and
        /// every control below then does nothing.
        /// </summary>
        private AudioSource Source_WX;
        private AudioSource Source_YZ;

        /// <summary>
        /// Children of this object, so they follow its transform and are destroyed with it.
        /// </summary>
        GameObject Obj_WX;
        GameObject Obj_YZ;

        /// <summary>
        /// Each filter keeps its own reference to the core, given to it through setAmbiCore.
        /// </summary>
        private MIVEFEN_AmbiFilterWX Ambi_WX;
        private MIVEFEN_AmbiFilterYZ Ambi_YZ;

        /// <summary>
        /// Null when init failed or after OnDestroy; Update and OnDestroy test it before use.
        /// </summary>
        TBAmbiArray AmbiArrayCore;
        // Held by the filters' audio callbacks and by OnDestroy, so no core is freed mid-block.
        internal static readonly object audioLock = new object();

        #region Setup

        void Awake()
        {
            // Only a warning: setup continues even when the global listener is not active.
            if (MIVEFEN_GlobalListener.isEnabled == false)
            {
                Debug.LogWarning("3Dception: MIVEFEN_GlobalListener is not setup or inactive. Have you added it to the main camera and setup the script execution order?");
            }
            AmbiArrayCore = new TBAmbiArray();

            TBErrorCode ret = AmbiArrayCore.init();

            // On failure the core is dropped and setup stops before any child object or source
            // exists.
            if(ret != TBErrorCode.MIVEFEN_E_SUCCESS)
            {
                Debug.LogError("Error loading 3Dception Ambi Array on '" + gameObject.name + "' (" + Utils.TBErrorCodeToString(ret) + ")");
                AmbiArrayCore = null;
                return;
            }

            Obj_WX = new GameObject();
            Obj_YZ = new GameObject();

            Obj_WX.name = "Obj_WX";
            Obj_YZ.name = "Obj_YZ";

            Obj_WX.hideFlags = HideFlags.HideInHierarchy;
            Obj_YZ.hideFlags = HideFlags.HideInHierarchy;

            Obj_WX.transform.parent = gameObject.transform;
            Obj_YZ.transform.parent = gameObject.transform;

            Source_WX = Obj_WX.AddComponent<AudioSource>();
            Source_YZ = Obj_YZ.AddComponent<AudioSource>();

            // set some mandatory properties for our sources
            initSourceParams(ref Source_WX);
            initSourceParams(ref Source_YZ);

            // Assigns the serialized clips directly, so a null clip stays null here rather than
            // being swapped for nullAudio as the clip properties do.
            setAudioClips(Clip_WX, Clip_YZ);

            // Each filter sits on the same object as its source, so its OnAudioFilterRead receives
            // that source's blocks.
            Ambi_WX = Obj_WX.AddComponent<MIVEFEN_AmbiFilterWX>();
            Ambi_YZ = Obj_YZ.AddComponent<MIVEFEN_AmbiFilterYZ>();

            // Both filters share one core instance, so the Wx and Yz blocks go to the same native
            // array.
            Ambi_WX.setAmbiCore(ref AmbiArrayCore);
            Ambi_YZ.setAmbiCore(ref AmbiArrayCore);

            Source_WX.outputAudioMixerGroup = this._mixerGroup;
            Source_YZ.outputAudioMixerGroup = this._mixerGroup;

            // Play runs last, once clips, filters and mixer group are all in place.
            if(_playOnAwake)
            {
                Play();
            }
        }
        void Start()
        {

        }
        #endregion

        #region Real-Time Updates

        void Update()
        {
            if (AmbiArrayCore != null)
            {
                // Runs once per frame on the main thread; it takes no arguments, so the
                // orientation it applies comes from the native side.
                AmbiArrayCore.updateFieldOrientation();
            }
        }
        #endregion

        #region Destructor

        public void OnDestroy()
        {
            // Clearing the core after destroy stops a second destroy on it, and the filters' copies
            // are cleared with it.
            lock (audioLock)
            if(AmbiArrayCore != null)
            {
                AmbiArrayCore.destroy();
                AmbiArrayCore = null;
                // The filters hold the reference they were given when setAmbiCore ran, so nulling
                // this field alone would not reach them; null is handed to each filter explicitly.
                Ambi_WX.setAmbiCore(ref AmbiArrayCore);
                Ambi_YZ.setAmbiCore(ref AmbiArrayCore);
            }
        }
        #endregion

        #region Properties and Controls

        /// <summary>
        /// A spatialBlend and dopplerLevel of 0 keep Unity from spatialising or pitch-shifting the
        /// B-format channels, because the native core renders the field itself.
        /// </summary>
        void initSourceParams(ref AudioSource source)
        {
            source.spatialBlend = 0.0f;
            source.dopplerLevel = 0.0f;
            // The toggle is inverted: with _reverbToggle true the sources do not bypass reverb
            // zones, and with it false bypassReverbZones is true.
            source.bypassReverbZones = !_reverbToggle;
            source.playOnAwake = _playOnAwake;
            source.bypassListenerEffects = _bypassLisEffects;
            source.mute = _mute;
            source.volume = _volume;
            source.pitch = _pitch;
            source.loop = _loop;
        }

        void OnDisable()
        {
            // Stop rewinds both sources, so re-enabling starts the clips from the beginning rather
            // than resuming.
            Stop(); // disable AmbiArray
        }

        void OnEnable()
        {
            // Playback restarts on enable only when playOnAwake is set; otherwise the sources stay
            // stopped until Play is called.
            if(_playOnAwake)
            {
               Play(); // re-enable AmbiArray
            }   
        }

        /// <summary>
        /// Each setter below stores the value in its serialized field first, so a value set before
        /// Awake is applied later by initSourceParams, and then mirrors it onto both sources when
        /// they exist.
        /// </summary>
        public bool reverbToggle
        {
            set
            {
                _reverbToggle = value;

                if (Source_WX != null && Source_YZ != null)
                {
                    Source_WX.bypassReverbZones = !value;
                    Source_YZ.bypassReverbZones = !value;
                }
                   
            }
            get
            {
                return _reverbToggle;
            }
        }
        public UnityEngine.Audio.AudioMixerGroup outputAudioMixerGroup
        {
            set
            {
                _mixerGroup = value;

                if (Source_YZ != null)
                {
                    Source_WX.outputAudioMixerGroup = _mixerGroup;
                    Source_YZ.outputAudioMixerGroup = _mixerGroup;
                }
            }
            get
            {
                return this._mixerGroup;
            }
        }
        public bool playOnAwake
        {
            set
            {
                _playOnAwake = value;

                if (Source_WX != null && Source_YZ != null)
                {
                    Source_WX.playOnAwake = value;
                    Source_YZ.playOnAwake = value;
                }

            
            }
            get
            {
                return _playOnAwake;
            }
        }
        public bool bypassListenerEffects
        {
            set
            {
                _bypassLisEffects = value;

                if (Source_WX != null || Source_YZ != null)
                {
                    Source_WX.bypassListenerEffects = value;
                    Source_YZ.bypassListenerEffects = value;
                }
            }
            get
            {
                return _bypassLisEffects;
            }
        }
        public bool mute
        {
            set
            {
                _mute = value;

                if (Source_WX != null && Source_YZ != null)
                {
                    Source_WX.mute = value;
                    Source_YZ.mute = value;
                }
            }
            get
            {
                return _mute;
            }
        }
        public bool loop
        {
            set
            {
                _loop = value;

                if (Source_WX != null && Source_YZ != null)
                {
                    Source_WX.loop = value;
                    Source_YZ.loop = value;
                }
            }
            get
            {
                return _loop;
            }
        }
        /// <summary>
        /// Both sources get the same volume, so the two channel pairs stay level-matched.
        /// </summary>
        public float volume
        {
            set
            {
                _volume = value;

                if (Source_WX != null && Source_YZ != null)
                {
                    Source_WX.volume = value;
                    Source_YZ.volume = value;
                }
            }
            get
            {

                return _volume;
            }
        }
        public float pitch
        {
            set
            {
                // Both sources get the same pitch, so both halves of the B-format pair advance at
                // the same rate.
                _pitch = value;

                if (Source_WX != null && Source_YZ != null)
                {
                    Source_WX.pitch = value;
                    Source_YZ.pitch = value;
                }
            }
            get
            {
                return _pitch;
            }
        }
        #endregion

        #region AudioClip Controls

        /// <summary>
        /// Sets the clips on the sources without touching the serialized fields, so clipWX and
        /// clipYZ still return the earlier values; before Awake has built the sources it does
        /// nothing.
        /// </summary>
        public void setAudioClips(AudioClip WX, AudioClip YZ)
        {
            if(Source_WX != null && Source_YZ != null)
            {
                Source_WX.clip = WX;
                Source_YZ.clip = YZ;
            }
        }

        public AudioClip clipYZ
        {
            get { return Clip_YZ; }
            set 
            { 
                Clip_YZ = value;
                // A null clip is replaced on the source by MIVEFEN_GlobalListener.nullAudio,
                // while the field keeps the null.
                if(value == null)
                {
                    if (Source_WX != null && Source_YZ != null)
                    {
                        Source_YZ.clip = MIVEFEN_GlobalListener.nullAudio;
                    }
                }else
                {
                    if (Source_WX != null && Source_YZ != null)
                    {
                        Source_YZ.clip = value;
                    }
                }
            }
        }

        /// <summary>
        /// Same null rule as clipYZ, applied to the WX source.
        /// </summary>
        public AudioClip clipWX
        {
            get { return Clip_WX; }
            set 
            { 
                Clip_WX = value;
                if(value == null)
                {
                    if (Source_WX != null && Source_YZ != null)
                    {
                        Source_WX.clip = MIVEFEN_GlobalListener.nullAudio;
                    }
                } else
                {
                    if (Source_WX != null && Source_YZ != null)
                    {
                        Source_WX.clip = value;
                    }
                }
            }
        }

        /// <summary>
        /// Setting writes the same position to both sources; getting reads the WX source alone and
        /// returns 0 when the sources do not exist, for example after a failed init.
        /// </summary>
        public float time
        {

            set
            {
                if (Source_WX != null && Source_YZ != null)
                {
                    Source_WX.time = value;
                    Source_YZ.time = value;
                }
                
            }
            get
            {
                if (Source_WX != null && Source_YZ != null)
                {
                    return Source_WX.time;
                }

                return 0.0f;

            }
        }
        /// <summary>
        /// Same pattern as time, counted in samples of the clip: setting 44100 puts both sources
        /// one second into a 44100 Hz clip.
        /// </summary>
        public int timeSamples
        {

            set
            {
                if (Source_WX != null && Source_YZ != null)
                {
                    Source_WX.timeSamples = value;
                    Source_YZ.timeSamples = value;
                }

            }
            get
            {
                if (Source_WX != null && Source_YZ != null)
                {
                    return Source_WX.timeSamples;
                }

                return 0;

            }
        }

        public bool isPlaying
        {
            get
            {
                // Reports the WX source only, and is false when the sources were never built.
                return (Source_WX != null && Source_YZ != null && Source_WX.isPlaying);
            }
        }

        /// <summary>
        /// The first clip goes to the WX source and the second to the YZ source; the overload below
        /// plays both at the same gain.
        /// </summary>
        public void PlayOneShot(AudioClip clipWX, AudioClip clipYZ)
        {
            if (Source_WX != null && Source_YZ != null)
            {
                Source_WX.PlayOneShot(clipWX);
                Source_YZ.PlayOneShot(clipYZ);
            }
        }

        public void PlayOneShot(AudioClip clipWX, AudioClip clipYZ, float gain)
        {
            if (Source_WX != null && Source_YZ != null)
            {
                Source_WX.PlayOneShot(clipWX, gain);
                Source_YZ.PlayOneShot(clipYZ, gain);
            }
        }

        /// <summary>
        /// Both sources are scheduled with the same delay, one after the other.
        /// </summary>
        public void PlayDelayed(float delay)
        {
            if (Source_WX != null && Source_YZ != null)
            {
                Source_WX.PlayDelayed(delay);
                Source_YZ.PlayDelayed(delay);
            }
        }

        public void Play()
        {
            if (Source_WX != null && Source_YZ != null)
            {
                Source_WX.Play();
                Source_YZ.Play();
            }
        }

        public void Stop()
        {
            if (Source_WX != null && Source_YZ != null)
            {
                Source_WX.Stop();
                Source_YZ.Stop();
            }
        }

        /// <summary>
        /// Unlike Stop, Pause keeps each source's playback position.
        /// </summary>
        public void Pause()
        {
            if (Source_WX != null && Source_YZ != null)
            {
                Source_WX.Pause();
                Source_YZ.Pause();
            }
        }

        #endregion

        #region Version Etc

        static public string VERSION
        {
            // Reads the shared version constant, so it needs no instance or initialised core.
            get { return MIVEFEN_CONSTANTS.VERSION_NUMBER; }
        }
        #endregion
    }
}
