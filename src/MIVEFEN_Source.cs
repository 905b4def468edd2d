/*
 * Wraps a 3Dception sound source for the inspector and for scripts. Every setting lives in a
 * serialized field, and each property setter stores the value first, then forwards it to the
 * hidden AudioSource or MIVEFEN_Ins only when that component exists, so values set in the editor
 * or before Awake are not lost. Awake creates both components, copies the stored settings onto
 * them and starts playback if play on awake is set. Update then manages reverb-zone bypass against
 * the listener distance, while OnEnable and OnDisable start and stop playback.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace LanroTix
{
    /// <summary>
    /// Inspector-facing wrapper. It adds its own AudioSource and MIVEFEN_Ins at runtime and keeps
    /// serialized copies of every setting, so values set before those exist are applied in Awake.
    /// </summary>
    [AddComponentMenu("3Dception/3Dception Source")]
    public class MIVEFEN_Source : MonoBehaviour
    {
        /// <summary>
        /// These fields are hidden from the default inspector but serialized, so they survive scene
        /// saves and are the only record of the settings before Awake builds the runtime
        /// components.
        /// </summary>
        [SerializeField, HideInInspector]
        private bool _playOnAwake = true; // Object's audio source will play on awake.
        [SerializeField, HideInInspector]
        private float _volume = 1; // Object's audio source volume
        [HideInInspector, SerializeField]
        private float _pitch = 1; // Object's audio source pitch
        [SerializeField, HideInInspector]
        private float _minimumDistance = 1; // The object's minimum distance variable.
        [HideInInspector, SerializeField]
        private float _maximumDistance = 1000; // The object's maximum distance variable.
        [HideInInspector, SerializeField]
        private float _rollOffFactor = 1; // The object's roll off factor.
        [HideInInspector, SerializeField]
        private float _dopplerIntensity = 0.1f; // The object's doppler intensity. (Value as default)
        [HideInInspector, SerializeField]
        private bool _roomToggle = true; // Whether the room processing will be active.
        [SerializeField, HideInInspector]
        private bool _detectRoomTrigger = true; // Whether the object will change rooms automatically when entering room trigger volumes.
        [SerializeField, HideInInspector]
        private bool _dopplerToggle = true; // Whether 3Dception will process Doppler effect for the source.

        /// <summary>
        /// Not serialized and not pushed in Awake, so this gain reaches the native source only
        /// through customAttenuationGain once mivefen_ins exists.
        /// </summary>
        private float _customRolloffGain = 1;

        [HideInInspector, SerializeField]
        private AudioClip audioClip;
        [SerializeField, HideInInspector] private AudioMixerGroup _mixerGroup;
        /// <summary>
        /// Created in Awake only; it stays null if the component was disabled then, which is why
        /// every wrapper below checks it.
        /// </summary>
        [HideInInspector]
        private AudioSource audioSource;

        [SerializeField, HideInInspector] bool _bypassLisEffects;
        [SerializeField, HideInInspector] bool _mute;
        [SerializeField, HideInInspector] bool _loop;
        [SerializeField, HideInInspector] bool _maxDistanceMute;
        /// <summary>
        /// True while Update is forcing reverb bypass because the listener is at or beyond the
        /// maximum distance; the reverbToggle setter leaves bypassReverbZones alone while it is
        /// set.
        /// </summary>
        private bool maxDistanceCheck = false;
        [SerializeField, HideInInspector] private GameObject _erRoomObject; // The gameobject, with a RoomProperties component.
        private MIVEFEN_Ins mivefen_ins; // MIVEFEN_Ins script. This handles all communication with 3Dception.
        [SerializeField, HideInInspector]
        MIVEFENChannel _channelSelect; // Which channel to process. (or downmix content)

        [SerializeField, HideInInspector]
        bool _reverbToggle = false; // Whether the reverb zone has any affect on the source.
        [SerializeField, HideInInspector]
        MIVEFENPannerType _sourcePannerType;
        [SerializeField, HideInInspector]
        MIVEFENPannerType _roomPannerType;
        [SerializeField, HideInInspector]
        private MIVEFENAttenMode _attenMode;

        void Awake()
        {
            // Unity runs Awake once even for a disabled component, so a source disabled at this
            // point never gets its AudioSource or MIVEFEN_Ins, and the forwarding and Play steps
            // below do nothing.
            if (enabled)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
                audioSource.hideFlags = HideFlags.HideInInspector;

                // With no clip set, the shared placeholder from MIVEFEN_GlobalListener is used so
                // the source still has a clip to play.
                if (audioClip == null)
                    audioSource.clip = MIVEFEN_GlobalListener.nullAudio;
                else
                    audioSource.clip = audioClip;

                audioSource.outputAudioMixerGroup = _mixerGroup;
                // Unity's own 3D panning and Doppler are switched off, leaving spatialisation to
                // the MIVEFEN_Ins filter callback that processes each audio block.
                audioSource.spatialBlend = 0;
                audioSource.dopplerLevel = 0;
                // Bypass is the inverse of the reverb toggle: reverb on means zones are not
                // bypassed.
                audioSource.bypassReverbZones = !_reverbToggle;
                audioSource.playOnAwake = _playOnAwake;
                audioSource.bypassListenerEffects = _bypassLisEffects;
                audioSource.mute = _mute;
                audioSource.loop = _loop;
                audioSource.volume = _volume;
                audioSource.pitch = _pitch;

                // AddComponent runs MIVEFEN_Ins.Awake straight away with its default fields, so
                // the native source already exists when the values below are pushed.
                mivefen_ins = gameObject.AddComponent<MIVEFEN_Ins>();
                // Hidden so the wrapper stays the only inspector-facing part.
                mivefen_ins.hideFlags = HideFlags.HideInInspector;
            }

            // Each setter here records the value in MIVEFEN_Ins and, if its native source
            // initialised, applies it. The four distance setters each send the full rolloff set,
            // so the first call goes out with the other MIVEFEN_Ins rolloff fields still at their
            // defaults, and only the rollOffFactor call carries all four stored values.
            if (mivefen_ins != null)
            {
                mivefen_ins.minimumDistance = _minimumDistance;
                mivefen_ins.maximumDistance = _maximumDistance;
                mivefen_ins.maxDistanceMute = _maxDistanceMute;
                mivefen_ins.rollOffFactor = _rollOffFactor;
                mivefen_ins.roomToggle = _roomToggle;
                mivefen_ins.erRoomObject = _erRoomObject;
                mivefen_ins.dopplerToggle = _dopplerToggle;
                mivefen_ins.autoDetectRoom = _detectRoomTrigger;
                mivefen_ins.sourcePannerType = _sourcePannerType;
                mivefen_ins.roomPannerType = _roomPannerType;
                mivefen_ins.dopplerIntensity = _dopplerIntensity;
                // The channel has no native setter; MIVEFEN_Ins keeps it and passes it with each
                // processed audio block.
                mivefen_ins.selectChannel = _channelSelect;
                // Goes through this class's own property, which rewrites _attenMode with the same
                // value and then forwards it.
                this.attenuationMode = _attenMode;
            }

            // If the source was setup to play on awake, but the play on awake wasn't called in the awake function, call it here before any coroutines etc
            if (_playOnAwake && audioSource != null)
                audioSource.Play();
        }

        /// <summary>
        /// Only while reverb is enabled and max-distance mute is on, reverb zones are bypassed
        /// whenever the listener is at or beyond the maximum distance. For example, with a maximum
        /// of 1000, a listener 1200 units away sets the bypass and the flag; moving to 900 clears
        /// both so zones apply again.
        /// </summary>
        void Update()
        {
            if (audioSource != null && _reverbToggle && _maxDistanceMute)
            {
                float dist = Vector3.Distance(MIVEFEN_GlobalListener.position, this.transform.position);

                if (dist >= _maximumDistance)
                {
                    maxDistanceCheck = true;
                    audioSource.bypassReverbZones = maxDistanceCheck;
                    return;
                }
                else
                {
                    maxDistanceCheck = false;
                    audioSource.bypassReverbZones = maxDistanceCheck;
                }
            }
            else if (maxDistanceCheck)
            {
                // The distance rule no longer applies: release its bypass to the reverb setting.
                maxDistanceCheck = false;
                // Needed because the reverbToggle setter skipped bypassReverbZones while the flag
                // was set, so a toggle made then takes effect only here.
                audioSource.bypassReverbZones = !_reverbToggle;
            }
        }

        void OnDisable()
        {
            // Stop rewinds, so a later enable starts the clip from the beginning rather than
            // resuming.
            this.Stop();
        }

        void OnEnable()
        {
            // Replays on every enable when play on awake is set, including the first enable right
            // after Awake has already called Play; otherwise the source stays stopped until Play
            // is called.
            if (_playOnAwake)
                this.Play();
        }

        // The following are the inspector items
        // These are the functions that are called when their respective values are changed

        public bool roomToggle
        {
            get { return _roomToggle; }
            // Like every setter that follows, the stored field is written before forwarding, so a
            // value set before Awake is applied there instead.
            set
            {
                _roomToggle = value;
                if (mivefen_ins != null)
                    mivefen_ins.roomToggle = _roomToggle;
            }
        }
        public GameObject erRoomObject
        {
            get { return _erRoomObject; }
            // A null object is stored here, but MIVEFEN_Ins ignores it, so it does not clear a
            // room assigned earlier.
            set
            {
                _erRoomObject = value;
                if (mivefen_ins != null)
                    mivefen_ins.erRoomObject = _erRoomObject;
            }
        }
        public bool dopplerToggle
        {
            get { return _dopplerToggle; }
            set
            {
                _dopplerToggle = value;
                if (mivefen_ins != null)
                    mivefen_ins.dopplerToggle = _dopplerToggle;
            }
        }

        public bool detectRoomTrigger
        {
            get { return _detectRoomTrigger; }
            set
            {
                _detectRoomTrigger = value;
                if (mivefen_ins != null)
                    mivefen_ins.autoDetectRoom = _detectRoomTrigger;
            }
        }
        public float minimumDistance
        {
            get { return _minimumDistance; }
            set
            {
                _minimumDistance = value;
                if (mivefen_ins != null)
                    mivefen_ins.minimumDistance = _minimumDistance;
            }
        }
        public float maximumDistance
        {
            get { return _maximumDistance; }
            set
            {
                _maximumDistance = value;
                if (mivefen_ins != null)
                    mivefen_ins.maximumDistance = _maximumDistance;
            }
        }
        public bool maxDistanceMute
        {
            get { return _maxDistanceMute; }
            set
            {
                // Besides driving rolloff muting, this is one of the two switches Update checks
                // before bypassing reverb zones by distance.
                _maxDistanceMute = value;
                if (mivefen_ins != null)
                    mivefen_ins.maxDistanceMute = _maxDistanceMute;
            }
        }
        public float rollOffFactor
        {
            get { return _rollOffFactor; }
            set
            {
                _rollOffFactor = value;
                if (mivefen_ins != null)
                    mivefen_ins.rollOffFactor = _rollOffFactor;
            }
        }
        public bool reverbToggle
        {
            get { return _reverbToggle; }
            // Not forwarded to MIVEFEN_Ins; it maps only to bypassReverbZones. While Update is
            // forcing bypass by distance the write is skipped, and the value takes effect when
            // Update next changes the bypass.
            set
            {
                _reverbToggle = value;
                if (audioSource != null && !maxDistanceCheck)
                    audioSource.bypassReverbZones = !value;
            }
        }

        public float dopplerIntensity
        {
            get { return _dopplerIntensity; }
            set
            {
                _dopplerIntensity = value;
                if (mivefen_ins != null)
                    mivefen_ins.dopplerIntensity = _dopplerIntensity;
            }
        }

        public bool playOnAwake
        {
            get { return _playOnAwake; }
            set
            {
                // The stored flag is what Awake and OnEnable check before calling Play.
                _playOnAwake = value;
                if (audioSource != null)
                    audioSource.playOnAwake = value;
            }
        }
        public bool bypassListenerEffects
        {
            get { return _bypassLisEffects; }
            set
            {
                _bypassLisEffects = value;
                if (audioSource != null)
                    audioSource.bypassListenerEffects = value;
            }
        }
        public bool mute
        {
            get { return _mute; }
            set
            {
                _mute = value;
                if (audioSource != null)
                    audioSource.mute = value;
            }
        }

        public bool loop
        {
            get { return _loop; }
            set
            {
                _loop = value;
                if (audioSource != null)
                    audioSource.loop = value;
            }
        }
        public float volume
        {
            get { return _volume; }
            set
            {
                _volume = value;
                if (audioSource != null)
                    audioSource.volume = value;
            }
        }
        public float pitch
        {
            get { return _pitch; }
            set
            {
                _pitch = value;
                if (audioSource != null)
                    audioSource.pitch = value;
            }
        }

        // The following are not inspector items
        // These can be called from scripts to change the audio

        public AudioMixerGroup outputAudioMixerGroup
        {
            get { return _mixerGroup; }
            set
            {
                _mixerGroup = value;
                if (audioSource != null)
                    audioSource.outputAudioMixerGroup = _mixerGroup;
            }
        }

        public AudioClip clip
        {
            get { return audioClip; }
            set
            {
                audioClip = value;
                // The getter returns the stored clip, which may be null even though the
                // AudioSource then holds the placeholder.
                if (value == null)
                {
                    if (audioSource != null)
                        audioSource.clip = MIVEFEN_GlobalListener.nullAudio; // You cannot assign null object to clip, so use empty
                }
                else
                {
                    if (audioSource != null)
                        audioSource.clip = value;
                }
            }
        }

        public float time
        {
            get
            {
                // Reads 0 rather than failing when the AudioSource was never created.
                return audioSource != null ? audioSource.time : 0.0f; // Time needed for nested source timing
            }
            set
            {
                if (audioSource != null)
                    audioSource.time = value;
            }
        }

        public int timeSamples
        {
            get
            {
                return audioSource != null ? audioSource.timeSamples : 0; // Time needed for nested source timing
            }
            set
            {
                if (audioSource != null)
                    audioSource.timeSamples = value;
            }
        }

        public bool isPlaying
        {
            get { return audioSource != null && audioSource.isPlaying; }
        }

        /// <summary>
        /// These playback calls silently do nothing when no AudioSource exists, such as when the
        /// component was disabled at Awake.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
            if (audioSource != null)
                audioSource.PlayOneShot(clip);
        }

        public void PlayOneShot(AudioClip clip, float gain)
        {
            if (audioSource != null)
                audioSource.PlayOneShot(clip, gain);
        }

        public void PlayDelayed(float delay)
        {
            if (audioSource != null)
                audioSource.PlayDelayed(delay);
        }

        public void Play()
        {
            if (audioSource != null)
                audioSource.Play();
        }

        public void Pause()
        {
            if (audioSource != null)
                audioSource.Pause();
        }

        public void Stop()
        {
            if (audioSource != null)
                audioSource.Stop();
        }

        public MIVEFENChannel selectChannel
        {
            get
            {
                return _channelSelect;
            }

            set
            {
                _channelSelect = value;
                if (mivefen_ins != null)
                    mivefen_ins.selectChannel = _channelSelect;
            }
        }

        /// <summary>
        /// Converts between a UI index and the channel enum: index 2 and StereoMixdown map to each
        /// other, and every other index is cast straight to or from the enum value.
        /// </summary>
        public int selectChannelUI
        {
            get { return (_channelSelect == MIVEFENChannel.StereoMixdown) ? 2 : (int)_channelSelect; }
            set
            {
                _channelSelect = (value == 2) ? MIVEFENChannel.StereoMixdown : (MIVEFENChannel)value;
                if (mivefen_ins != null)
                    mivefen_ins.selectChannel = _channelSelect;
            }
        }

        public MIVEFENPannerType sourcePannerType
        {
            get { return _sourcePannerType; }
            set
            {
                _sourcePannerType = value;
                if (mivefen_ins != null)
                    mivefen_ins.sourcePannerType = _sourcePannerType;
            }
        }

        public MIVEFENPannerType roomPannerType
        {
            get { return _roomPannerType; }
            set
            {
                _roomPannerType = value;
                if (mivefen_ins != null)
                    mivefen_ins.roomPannerType = _roomPannerType;
            }
        }

        public MIVEFENAttenMode attenuationMode
        {
            get { return _attenMode; }
            set
            {
                _attenMode = value;
                if (mivefen_ins != null)
                    mivefen_ins.attenuationMode = _attenMode;
            }
        }

        public float customAttenuationGain
        {
            // Write-only; applied only once mivefen_ins exists and its native source is ready,
            // otherwise just stored.
            set
            {
                _customRolloffGain = value;
                if (mivefen_ins != null)
                    mivefen_ins.customAttenuationGain = _customRolloffGain;
            }
        }

        /// <summary>
        /// Returns 0 when no MIVEFEN_Ins exists.
        /// </summary>
        public int autoRoomId
        {
            get
            {
                // MIVEFEN_Ins also returns 0 when its native source failed to initialise, so 0
                // does not tell the two cases apart.
                if (mivefen_ins != null)
                    return mivefen_ins.autoRoomId;
                else
                    return 0;
            }
        }

        /// <summary>
        /// The getter returns the wrapper's version; the setter hands the value to MIVEFEN_Ins,
        /// where it gates position updates in the editor.
        /// </summary>
        public static string VERSION
        {
            get { return MIVEFEN_CONSTANTS.VERSION_NUMBER; }
            // The setter is static and so affects every MIVEFEN_Ins, not only this source's.
            set { MIVEFEN_Ins.VERSION = value; }
        }
    }
}
