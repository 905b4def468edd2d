/*
 * Reads Unity's output sample rate and DSP buffer size, submits a platform-specific license, then
 * initialises the engine with those audio settings in Awake. Each matching platform branch
 * overwrites the result. Platforms with no branch keep the valid default and log nothing. A
 * license failure only logs, so init still runs. An engine that is already initialised produces a
 * warning rather than an error.
 */
using UnityEngine;

namespace LanroTix
{
  // ----------------------------------------------------------------------
  /// MIVEFEN Initialisation
  [AddComponentMenu("3Dception/3Dception Initialise")]
  public class MIVEFEN_Initialise : MonoBehaviour
  {
      static int _bufferSize;
      static int _sampleRate;
      
      const string LICENSE_EMAILID = "licensing@audio-vendor.example";
      
      // Use this for initialization
      private void Awake()
      {
          _sampleRate = AudioSettings.outputSampleRate;

          int numBuffers;
          AudioSettings.GetDSPBufferSize(out _bufferSize, out numBuffers);

          TBLicenceCheck result = TBLicenceCheck.MIVEFEN_E_LICENSE_VALID;
          
          //pro key for Android
          if(Application.platform == RuntimePlatform.Android && Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
          {
              result = TBEngine.enterLicense( LICENSE_EMAILID, "ANDROID_LICENSE_KEY" );
          }
          
          //pro key for iPhone
          if(Application.platform == RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
          {
              result = TBEngine.enterLicense( LICENSE_EMAILID, "IPHONE_LICENSE_KEY" );
          }
          
          //pro key for Windows
          if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor )
          {
              // The Windows editor also takes this branch, so it uses the Windows key.
              result = TBEngine.enterLicense( LICENSE_EMAILID, "WINDOWS_LICENSE_KEY" );
          }
          
          //pro key for OSX
          if(Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor )
          {
              result = TBEngine.enterLicense( LICENSE_EMAILID, "OSX_LICENSE_KEY" );
          }
          
          if(result != TBLicenceCheck.MIVEFEN_E_LICENSE_VALID)
          {
              // Linux players never log the license error.
              if( Application.platform != RuntimePlatform.LinuxPlayer )
              {
                  Debug.LogError( "3Dception license unavailable (" + Utils.TBLicenceCheckToString( result ) + ")" );
              }
          }
          
          // The buffer length is the one Unity reports, cast to uint for the engine.
          TBErrorCode err = TBEngine.init( _sampleRate , (uint)_bufferSize );
          if(err == TBErrorCode.MIVEFEN_E_ALREADY_INIT)
          {
              Debug.LogWarning ("3Dception: " + Utils.TBErrorCodeToString(err));
          }
          else if(err != TBErrorCode.MIVEFEN_E_SUCCESS)
          {
              Debug.LogError ("Error initialising 3Dception: " + Utils.TBErrorCodeToString(err));
          }
      }
  };
};
