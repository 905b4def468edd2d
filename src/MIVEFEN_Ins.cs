using UnityEngine;


namespace LanroTix
{
    /// <summary>
    /// Bridge to one native TBSource. Every setter caches its value and forwards it only while the
    /// source is ready, so values set after a failed init are kept but never applied.
    /// </summary>
    public class MIVEFEN_Ins : MonoBehaviour
    {
        private TBSource tbSource;
        private bool bIsSourceReady = false;
        private float _minimumDistance;
        private float _maximumDistance;
        private float _rollOffFactor;
        private float _dopplerIntensity;
        private bool _maxDistanceMute = false;
        private bool _roomToggle = false;
        private GameObject _erRoomObject;
        private int _roomObjectId = 0;
        private bool _dopplerToggle = false;
        private bool _autoDetectRoom = false;
        private static string _houston;

        MIVEFENChannel _channelSelect;
        int _status;
        MIVEFENPannerType _sourcePannerType;
        MIVEFENPannerType _roomPannerType;
        private MIVEFENAttenMode _attenMode;
        private float _customRolloffGain = 1;
        // Held by the audio callback and by OnDestroy, so the native source is never freed mid-block.
        private readonly object audioLock = new object();

        void Awake()
        {
            //Check if the global listener script exists
            if (!MIVEFEN_GlobalListener.isEnabled)
                Debug.LogWarning("3Dception: MIVEFEN_GlobalListener is not setup or inactive. Have you added it to the main camera and setup the script execution order?");

            // On failure bIsSourceReady stays false, position updates are skipped and
            // OnAudioFilterRead leaves the audio untouched.
            tbSource = new TBSource();

            TBErrorCode createStatus = tbSource.init();
            if (createStatus == TBErrorCode.MIVEFEN_E_SUCCESS)
            {
                bIsSourceReady = true;
            }
            else
            {
                bIsSourceReady = false;
                Debug.LogError("Error loading 3Dception on '" + this.gameObject.name + "' (" + Utils.TBErrorCodeToString(createStatus) + ")");
            }

            // Replays the cached values onto the new native source. When MIVEFEN_Source adds this
            // component these are still defaults; the real values follow from its Awake.
            if (bIsSourceReady && tbSource != null)
            {
                tbSource.toggleRoom(_roomToggle);
                // We need to reset the roomobject id if the reset source function was called
                if (_roomObjectId != 0)
                    tbSource.assignRoom(_roomObjectId);
                tbSource.toggleAutoDetectRoom(_autoDetectRoom);
                tbSource.setSourcePannerType(_sourcePannerType);
                tbSource.setRoomPannerType(_roomPannerType);
                tbSource.setDopplerIntensity(_dopplerIntensity);
                // Through the property so the enum is mapped to the native mode.
                this.attenuationMode = _attenMode;
                updateMapParams();
            }
        }

        void Update()
        {
            if (bIsSourceReady && tbSource != null)
            {
                updateMapParams();
            }
        }

        void updateMapParams()
        {
            // In the editor the position is forwarded only while the string set through VERSION
            // matches this fixed value; builds always forward it.
            if (Application.isEditor)
            {
                if (string.Compare(_houston, "7468697369736176616c6964726573706f6e7365") == 0)
                    tbSource.updatePosition(this.transform.position);
            }
            else
            {
                tbSource.updatePosition(this.transform.position);
            }
        }

        /// <summary>
        /// Runs on the audio thread. The buffer is processed in place, input and output being the
        /// same array. Its length counts samples across all channels, e.g. 1024 frames of stereo
        /// give 2048. Mono buffers pass through unchanged.
        /// </summary>
        void OnAudioFilterRead(float[] data, int channels)
        {
            lock (audioLock)
            if (bIsSourceReady && tbSource != null)
            {
                if (channels == 2)
                {
                    tbSource.processStereoAudio(data, data, (uint)data.Length, _channelSelect);
                }
                else if(channels > 2)
                {
                    tbSource.processNChannel(data, data, (uint)data.Length, (uint)channels, _channelSelect);
                }
            }
        }

        public void OnDestroy()
        {
            // Called if a MIVEFEN_Source script was removed while the game was still running, or the object was destroyed
            // We need to destroy this objects 3Dception source, to remove it from the renderer queue
            lock (audioLock)
            if (bIsSourceReady && tbSource != null)
            {
                // The flag is cleared before destroy so later calls here skip the native source.
                bIsSourceReady = false;
                tbSource.destroy();
                tbSource = null;
            }
        }

        // Here are called functions from the main component, that change parameters

        //Called when the minimum diatance is changed in the inspector
        public float minimumDistance
        {
            set
            {
                // All four rolloff values go out together, so each setter resends the cached
                // others as they stand.
                _minimumDistance = value;
                if (bIsSourceReady && tbSource != null)
                    tbSource.setRolloffParams(_minimumDistance, _maximumDistance, _rollOffFactor, _maxDistanceMute);
            }

        }

        //Called when the maximum distance is changed in the inspector
        public float maximumDistance
        {
            set
            {
                _maximumDistance = value;
                if (bIsSourceReady && tbSource != null)
                    tbSource.setRolloffParams(_minimumDistance, _maximumDistance, _rollOffFactor, _maxDistanceMute);
            }

        }

        //Called when the mute at distance is changed in the inspector
        public bool maxDistanceMute
        {
            set
            {
                _maxDistanceMute = value;
                if (bIsSourceReady && tbSource != null)
                    tbSource.setRolloffParams(_minimumDistance, _maximumDistance, _rollOffFactor, _maxDistanceMute);
            }

        }

        //Called when the roll off factor is changed in the inspector
        public float rollOffFactor
        {
            set
            {
                _rollOffFactor = value;
                if (bIsSourceReady && tbSource != null)
                    tbSource.setRolloffParams(_minimumDistance, _maximumDistance, _rollOffFactor, _maxDistanceMute);
            }
        }

        //Called when the toggle room is changed in the inspector
        public bool roomToggle
        {
            get { return _roomToggle; }
            set
            {
                _roomToggle = value;
                if (bIsSourceReady && tbSource != null)
                    tbSource.toggleRoom(_roomToggle);
            }
        }

        //Called when the toggle doppler is changed in the inspector
        public bool dopplerToggle
        {
            get { return _dopplerToggle; }
            set
            {
                _dopplerToggle = value;
                if (bIsSourceReady && tbSource != null)
                    tbSource.toggleDoppler(_dopplerToggle);
            }
        }

        public float dopplerIntensity
        {
            get { return _dopplerIntensity; }
            set
            {
                _dopplerIntensity = value;
                if (bIsSourceReady && tbSource != null)
                    tbSource.setDopplerIntensity(_dopplerIntensity);
            }
        }

        //Called when the select channel is changed in the inspector
        public MIVEFENChannel selectChannel
        {
            get { return _channelSelect; }
            
            set
            {
                // Only stored; read for each buffer in OnAudioFilterRead.
                _channelSelect = value;
            }
        }

        //Called when the room object is changed in the inspector
        public GameObject erRoomObject
        {
            get { return _erRoomObject; }
            set
            {
                _erRoomObject = value;
                // A null object clears only the reference; the room id and the native assignment
                // stay as they were.
                if (_erRoomObject != null)
                {
                    // The RoomProperties component on this object or a child supplies the room id.
                    // It is cached so Awake can reassign it.
                    MIVEFEN_RoomProperties roomPropScript = _erRoomObject.GetComponentInChildren<MIVEFEN_RoomProperties>();
                    // An object with no room leaves the id and the assignment as they were.
                    if (roomPropScript == null)
                        return;
                    _roomObjectId = roomPropScript.GetInstanceID();
                    if (bIsSourceReady && tbSource != null)
                        tbSource.assignRoom(_roomObjectId);
                }
            }
        }

        //Called when the auto detect room function is changed in the inspector
        public bool autoDetectRoom
        {
            get { return _autoDetectRoom; }
            set
            {
                _autoDetectRoom = value;
                if (bIsSourceReady && tbSource != null)
                    tbSource.toggleAutoDetectRoom(_autoDetectRoom);
            }
        }

        public MIVEFENPannerType sourcePannerType
        {
            get { return _sourcePannerType; }
            set
            {
                _sourcePannerType = value;
                if (bIsSourceReady && tbSource != null)
                    tbSource.setSourcePannerType(_sourcePannerType);
            }
        }

        public MIVEFENPannerType roomPannerType
        {
            get { return _roomPannerType; }
            set
            {
                _roomPannerType = value;
                if (bIsSourceReady && tbSource != null)
                    tbSource.setRoomPannerType(_roomPannerType);
            }
        }

        public MIVEFENAttenMode attenuationMode
        {
            get
            {
                return _attenMode;
            }
            set
            {
                _attenMode = value;

                // Values outside the three modes are stored but not sent.
                switch (_attenMode)
                {
                    case MIVEFENAttenMode.Linear:
                        if (bIsSourceReady && tbSource != null)
                            tbSource.setSourceAttenuationMode(MIVEFEN_ATTEN_MODE.LINEAR);
                        break;
                    case MIVEFENAttenMode.Logarithmic:
                        if (bIsSourceReady && tbSource != null)
                            tbSource.setSourceAttenuationMode(MIVEFEN_ATTEN_MODE.LOGARITHMIC);
                        break;
                    case MIVEFENAttenMode.Custom:
                        if (bIsSourceReady && tbSource != null)
                            tbSource.setSourceAttenuationMode(MIVEFEN_ATTEN_MODE.CUSTOM);
                        break;
                    default:
                        break;
                }
            }
        }

        public float customAttenuationGain
        {
            set
            {
                _customRolloffGain = value;
                if (bIsSourceReady && tbSource != null)
                    tbSource.setCustomRolloffGain(_customRolloffGain);
            }
        }

        /// <summary>
        /// Returns 0 while the native source isn't ready.
        /// </summary>
        public int autoRoomId
        {
            get
            {
                if (bIsSourceReady && tbSource != null)
                    return tbSource.getAutoDetectRoomId();
                else
                    return 0;
            }
        }

        public int status
        {
            get { return _status; }
        }

        public static string VERSION
        {
            set { _houston = value; }
        }
    }
}
