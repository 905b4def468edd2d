/*
 * Wraps a native 3D audio source around a Unity AudioSource. Awake creates and initialises a
 * TBSource, and only if init succeeds does it push the serialized rolloff, doppler, room and
 * attenuation settings to it. Update sends the transform position each frame and forces the
 * AudioSource back into plain 2D playback, so spatial effects come only from the native processing
 * in OnAudioFilterRead, which rewrites each audio block in place. Public properties store the
 * value in their serialized field and forward it to the native source only while bIsSourceReady is
 * true. OnDestroy frees the source under the same lock the audio callback holds.
 */
using UnityEngine;
 
namespace LanroTix
{
	[RequireComponent(typeof(AudioSource))]
	[AddComponentMenu("3Dception/3Dception Audio Filter")]
	public class MIVEFEN_Filter : MonoBehaviour
	{
		/// <summary>
		/// Static, so one count is shared by every instance; each Awake adds one.
		/// </summary>
		private static int _numOfSources = 0;
		
		[SerializeField, HideInInspector]
		private float _minimumDistance = 1f;
		[SerializeField, HideInInspector]
		private float _maximumDistance = 1000f;
		[SerializeField, HideInInspector]
		private float _rollOffFactor = 1f;
		[SerializeField, HideInInspector]
		private float _dopplerIntensity = 0.1f;
		[SerializeField, HideInInspector]
		private bool _roomToggle = true;
		[SerializeField, HideInInspector]
		private bool _detectRoomTrigger = true;
		[SerializeField, HideInInspector]
		private bool _dopplerToggle = true;
		[SerializeField, HideInInspector]
		private bool _maxDistanceMute = false;

		/// <summary>
		/// Not serialized, so it starts at 1 in every session; Awake sends it to the native source,
		/// and after that only customAttenuationGain changes it.
		/// </summary>
		private float _customRolloffGain = 1f;
		
		[SerializeField, HideInInspector]
		private GameObject _erRoomObject = null;
		
		/// <summary>
		/// Static string set through the write-only VERSION property; in the editor,
		/// updateMapParams sends positions only while this equals a fixed string.
		/// </summary>
		private static string _houston;

		/// <summary>
		/// Zero means no room has been assigned; Awake calls assignRoom only for a non-zero id.
		/// </summary>
		private int _roomObjectId = 0;

		[SerializeField, HideInInspector]
		private MIVEFENChannel _channelSelect;
		[SerializeField, HideInInspector]
		private MIVEFENPannerType _sourcePannerType;
		[SerializeField, HideInInspector]
		private MIVEFENPannerType _roomPannerType;
		[SerializeField, HideInInspector]
		private MIVEFENAttenMode _attenMode;
		
		TBSource tbSource;
		/// <summary>
		/// Set true only when init returns MIVEFEN_E_SUCCESS and cleared in OnDestroy; every native
		/// call in this class checks it first.
		/// </summary>
		bool bIsSourceReady;
		// Held by the audio callback and by OnDestroy, so the native source is never freed mid-block.
		readonly object audioLock = new object();

		private AudioSource audioSource;

		void Awake()
		{
			_numOfSources++;

			// RequireComponent on the class makes Unity add an AudioSource along with this
			// component, so this lookup has one to find.
			audioSource = GetComponent<AudioSource>();
			
			// These are the same overrides that Update reapplies each frame; setting them here
			// means the very first frame already plays without Unity's own spatialisation.
			audioSource.spatialBlend = 0; 
			audioSource.dopplerLevel = 0;
			audioSource.spread = 0; 
			audioSource.rolloffMode = AudioRolloffMode.Custom;
			audioSource.maxDistance = 100000;

			if (!MIVEFEN_GlobalListener.isEnabled)
			{
				Debug.LogWarning("3Dception: MIVEFEN_GlobalListener is not setup or inactive. Have you added it to the main camera and setup the script execution order?");
			}
						
			tbSource = new TBSource();
			
			// If init fails, the component stays alive, but each property setter only stores its
			// value and the audio callback leaves blocks unprocessed.
			TBErrorCode eInitStatus = tbSource.init();
			if (eInitStatus == TBErrorCode.MIVEFEN_E_SUCCESS)
			{
				bIsSourceReady = true;
			}
			else
			{
				bIsSourceReady = false;
				Debug.LogError("Error loading 3Dception on '" + this.gameObject.name +"' (" + Utils.TBErrorCodeToString(eInitStatus) + ")");
			}
				
			// The serialized values were stored before any native source existed, so they are
			// pushed here once the source is ready.
			if ((bIsSourceReady == true) && (tbSource != null))
			{
				tbSource.toggleRoom(_roomToggle);
				tbSource.toggleDoppler(_dopplerToggle);
				
				// An object with no MIVEFEN_RoomProperties component assigns no room.
				if (_erRoomObject != null && _erRoomObject.GetComponent<MIVEFEN_RoomProperties>() != null)
				{
					// The id is the instance ID of the MIVEFEN_RoomProperties component, not of
					// the GameObject, so the same component yields the same id throughout a
					// session.
					_roomObjectId = _erRoomObject.GetComponent<MIVEFEN_RoomProperties>().GetInstanceID();
				}
				
				if (_roomObjectId != 0)
				{
					tbSource.assignRoom(_roomObjectId);
				}

				tbSource.toggleAutoDetectRoom(_detectRoomTrigger);
				tbSource.setRolloffParams(_minimumDistance, _maximumDistance, _rollOffFactor, _maxDistanceMute);
				tbSource.setDopplerIntensity(_dopplerIntensity);

				//sets room only properties
				attenuationMode = _attenMode;
				customAttenuationGain = _customRolloffGain;

				// Sends a starting position before the first Update runs.
				updateMapParams();
			}
		}

		void Update()
		{
			if (bIsSourceReady == true)
			{
				if (tbSource != null)
				{
					updateMapParams();
				}
			}

			audioSource.spatialBlend = 0;	//force 2D sound in case user updates in the inspector
			audioSource.dopplerLevel = 0;	//force dopple off so that we don't get double doppler effects
			audioSource.spread = 0;			//force spread of unity sound to 0 as we pan non-linearly
			audioSource.rolloffMode = AudioRolloffMode.Custom;	//force flat volume rolloff so we can customise software volume rolloff
			audioSource.maxDistance = 100000;	//force distance to be above falloff
		}

		private void updateMapParams()
		{
			// Outside the editor, the position is always sent. Inside the editor, it is sent only
			// when _houston matches the fixed string, so if VERSION is never set, editor sources
			// never receive position updates.
			if(Application.isEditor == true)
			{
				if ( string.Compare(_houston, "7468697369736176616c6964726573706f6e7365") == 0 )
				{
					if (bIsSourceReady == true )
					{
						if (tbSource != null)
						{
							tbSource.updatePosition(this.transform.position);
						}
					}
				}
			}
			else
			{
				if (bIsSourceReady == true )
				{
					if (tbSource != null)
					{
						tbSource.updatePosition(this.transform.position);
					}
				}
			}
		}

		void OnAudioFilterRead(float[] data, int channels)
		{
			lock (audioLock)
			if (bIsSourceReady == true )
			{
				if (tbSource != null)
				{
					// The same array is passed as input and output, so processing happens in
					// place. Its length counts interleaved samples across all channels, so 1024
					// stereo frames give 2048; the channels argument is not passed on.
					tbSource.processStereoAudio(data, data, (uint)data.Length, _channelSelect);
				}
			}
		}

		/// <summary>
		/// The native source is freed only if init succeeded, which matches the flag check
		/// everywhere else. The flag is then cleared so later audio blocks skip the freed source.
		/// </summary>
		public void OnDestroy()
		{
			lock (audioLock)
			if (bIsSourceReady == true )
			{
				if (tbSource != null)
				{
					bIsSourceReady = false;
					tbSource.destroy();
				}
			}
		}
		
		public float minimumDistance { 
			get{ return _minimumDistance; } 
			set
			{ 
				// All four rolloff values travel to the native source together, so changing one
				// resends the other three as they are currently stored.
				_minimumDistance = value;
				
				if (bIsSourceReady == true )
				{
					if (tbSource != null)
					{
						tbSource.setRolloffParams(_minimumDistance, _maximumDistance, _rollOffFactor, _maxDistanceMute);
					}
				}
			}
		}
		
		public float maximumDistance { 
			get{ return _maximumDistance; } 
			set
			{ 
				_maximumDistance = value;
				
				if (bIsSourceReady == true )
				{
					if (tbSource != null)
					{
						tbSource.setRolloffParams(_minimumDistance, _maximumDistance, _rollOffFactor, _maxDistanceMute);
					}
				}
			}
		}
		
		public bool maxDistanceMute { 
			get{ return _maxDistanceMute; } 
			set
			{ 
				_maxDistanceMute = value;
				
				if (bIsSourceReady == true )
				{
					if (tbSource != null)
					{
						tbSource.setRolloffParams(_minimumDistance, _maximumDistance, _rollOffFactor, _maxDistanceMute);
					}
				}
			}
		}
		
		public float rollOffFactor { 
			get{ return _rollOffFactor; } 
			set
			{ 
				_rollOffFactor = value;

				if (bIsSourceReady == true )
				{
					if (tbSource != null)
					{
						tbSource.setRolloffParams(_minimumDistance, _maximumDistance, _rollOffFactor, _maxDistanceMute);
					}
				}
			}
		}
		
		public bool roomToggle { 
			get{ return _roomToggle; } 
			set
			{ 
				_roomToggle = value;
				
				if (bIsSourceReady == true )
				{
					if (tbSource != null)
					{
						tbSource.toggleRoom(_roomToggle);
					}
				}
			}
		}
		
		public bool dopplerToggle { 
			get{ return _dopplerToggle; } 
			set
			{ 
				_dopplerToggle = value;
				
				if (bIsSourceReady == true)
				{
					if (tbSource != null)
					{
						tbSource.toggleDoppler(_dopplerToggle);
					}
				}
			}
		}
		
		public float dopplerIntensity { 
			get{ return _dopplerIntensity; } 
			set
			{ 
				_dopplerIntensity = value;
				
				if (bIsSourceReady == true)
				{
					if (tbSource != null)
					{
						tbSource.setDopplerIntensity(_dopplerIntensity);
					}
				}
			}
		}
		
		/// <summary>
		/// Only stored; OnAudioFilterRead reads it on every block, so a change applies from the
		/// next block without any native call.
		/// </summary>
		public MIVEFENChannel selectChannel { 
			get{ return _channelSelect; } 
			set{ _channelSelect = value; }
		}
		
		//used for properly displaying enumerations in inspector
		public int selectChannelUI
		{
			// Maps StereoMixdown to 2 and every other channel to its own enum value. The setter
			// reverses this, so 2 becomes StereoMixdown and 0 becomes (MIVEFENChannel)0.
			get
			{ 
				if ( _channelSelect == MIVEFENChannel.StereoMixdown )
				{
					return 2;
				}
				else
				{
					return (int)_channelSelect;
				}
			}
			
			set 
			{
				if ( value == 2 )
				{
					_channelSelect = MIVEFENChannel.StereoMixdown;
				}
				else
				{
					_channelSelect = (MIVEFENChannel)value;
				}
			}
		}
		
		public GameObject erRoomObject { 
			get{ return _erRoomObject; } 
			set
			{ 
				_erRoomObject = value;
				
				// Setting null, or an object with no room, keeps the previous room id and sends
				// nothing, so the last assigned room stays in effect.
				if (_erRoomObject != null && _erRoomObject.GetComponent<MIVEFEN_RoomProperties>() != null)
				{
					_roomObjectId = _erRoomObject.GetComponent<MIVEFEN_RoomProperties>().GetInstanceID();
					
					if (bIsSourceReady == true)
					{
						if (tbSource != null)
						{
							tbSource.assignRoom(_roomObjectId);
						}
					}
				}
			}
		}
		
		public bool detectRoomTrigger { 
			get{ return _detectRoomTrigger; } 
			set
			{ 
				_detectRoomTrigger = value;
				
				if (bIsSourceReady == true)
				{
					if (tbSource != null)
					{
						tbSource.toggleAutoDetectRoom(_detectRoomTrigger);
					}
				}
			}
		}
		
		public MIVEFENPannerType sourcePannerType { 
			get{ return _sourcePannerType; } 
			set
			{ 
				_sourcePannerType = value;
				
				if (bIsSourceReady == true)
				{
					if (tbSource != null)
					{
						tbSource.setSourcePannerType(_sourcePannerType);
					}
				}
			}
		}
		
		public MIVEFENPannerType roomPannerType { 
			get{ return _roomPannerType; } 
			set
			{ 
				_roomPannerType = value;
				
				if (bIsSourceReady == true)
				{
					if (tbSource != null)
					{
						tbSource.setRoomPannerType(_roomPannerType);
					}
				}
			}
		}
		
		public MIVEFENAttenMode attenuationMode { 
			get{ return _attenMode; } 
			set
			{ 
				_attenMode = value;
				
				// A value outside Linear, Logarithmic and Custom is stored but sends nothing to
				// the native source.
				switch (_attenMode)
				{
					case MIVEFENAttenMode.Linear:
					{
						if (bIsSourceReady == true)
						{
							if (tbSource != null)
							{
								tbSource.setSourceAttenuationMode(MIVEFEN_ATTEN_MODE.LINEAR);
							}
						}
					} break;
					
					case MIVEFENAttenMode.Logarithmic:
					{
						if (bIsSourceReady == true)
						{
							if (tbSource != null)
							{
								tbSource.setSourceAttenuationMode(MIVEFEN_ATTEN_MODE.LOGARITHMIC);
							}
						}
					} break;
					
					case MIVEFENAttenMode.Custom:
					{
						if (bIsSourceReady == true)
						{
							if (tbSource != null)
							{
								tbSource.setSourceAttenuationMode(MIVEFEN_ATTEN_MODE.CUSTOM);
							}
						}
					} break;
				}
			}
		}
		
		/// <summary>
		/// Write-only. The stored gain is sent in Awake and again on each assignment while the
		/// source is ready.
		/// </summary>
		public float customAttenuationGain { 
			set
			{ 
				_customRolloffGain = value;
				
				if (bIsSourceReady == true)
				{
					if (tbSource != null)
					{
						tbSource.setCustomRolloffGain(_customRolloffGain);
					}
				}
			}
		}
		
		public int autoRoomId {
			get
			{ 
				// Returns 0 when the native source is not ready, which is the same value Awake
				// treats as no room assigned.
				if (bIsSourceReady == true)
				{
					if (tbSource != null)
					{
						return tbSource.getAutoDetectRoomId();
					}
				}
				
				return 0;
			}
		}
		
		/// <summary>
		/// Write-only static setter shared by every instance; its only reader is the editor check
		/// in updateMapParams.
		/// </summary>
		public static string VERSION
		{
			set
			{
				_houston = value;
			}
		}
	}
}
