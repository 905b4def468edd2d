/*
 * Tracks this object's transform as the audio listener and sends it to the engine each frame,
 * caching position and Euler angles in statics for other code to read. In the editor, the
 * per-frame updates run only when the static _houston string matches a fixed value; otherwise
 * Awake logs a warning. Player builds update unconditionally. Start sends usage events through the
 * nested Analytics helper, FixedUpdate advances room modelling, and Awake stores a Resources clip
 * and the enabled flag in statics.
 */
using UnityEngine;
using System.Collections;

namespace LanroTix
{
    // ----------------------------------------------------------------------
    /// MIVEFEN Global Listener
    [AddComponentMenu("3Dception/3Dception GlobalListener")]
    public class MIVEFEN_GlobalListener : MonoBehaviour
    {
        // Use this for initialization
        private void Awake()
        {
            _nullAudio = Resources.Load( "mivefen_null" ) as AudioClip;
            // This is a static copy of this component's enabled flag taken once at Awake, so later
            // toggles do not change isEnabled.
            _isEnabled = enabled;

            if(Application.isEditor)
            {
                // string.Compare returns 0 only on an exact match, and a null _houston sorts
                // before any string, so updates stay off until it is assigned.
                if( string.Compare( _houston, "7468697369736176616c6964726573706f6e7365" ) == 0 )
                {
                    updateAllParams();
                }
                else
                {
                    Debug.LogWarning( "3Dception: License unavailable" );
                }
            }
            else
            {
                updateAllParams();
            }
        }

        // Use this for initialization
        private void Start()
        {
            // Usage events are sent only from the editor and only on a local-network connection;
            // every other case skips analytics.
            if( Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork )
            {
                if( Application.isEditor )
                {
                    string platform = Application.platform.ToString();
                    string operatingSystem = SystemInfo.operatingSystem;
                    string unityVer = Application.unityVersion;
                    
                    // Spaces become underscores so each value travels as a single token inside the
                    // event fields.
                    platform = platform.Replace( " ", "_" );
                    operatingSystem = operatingSystem.Replace( " ", "_" );
                    unityVer = unityVer.Replace( " ", "_" );
                    
                    // This call must come before LogEvent, which returns at once while the domain
                    // is still empty.
                    Analytics.Settings( "UA-XXXXXXXX-X", "http://www.audio-vendor.example" );
                    
                    // The arguments map to page, category, action, label and value, so VERSION is
                    // sent as the event category each time.
                    Analytics.LogEvent( "3dception_Rel", VERSION, operatingSystem, platform, 0 );
                    Analytics.LogEvent( "3dception_Rel", VERSION, "Unity_" + unityVer, "NoOfSources_" + TBSource.getNumberOfSources().ToString(), 0 );
                    Analytics.LogEvent( "3dception_Rel", VERSION, "Unity_" + unityVer, "pro", 0 );
                }
            }
        }

        // Update is called once per frame
        private void Update()
        {
            if(Application.isEditor)
            {
                if( string.Compare( _houston, "7468697369736176616c6964726573706f6e7365" ) == 0 )
                {
                    updateAllParams();
                }
            }
            else
            {
                updateAllParams();
            }
        }

        /// <summary>
        /// Room modelling advances on the fixed physics step, independent of frame rate and of the
        /// editor string check.
        /// </summary>
        private void FixedUpdate()
        {
            TBRoom.update();
        }

        /// <summary>
        /// Caches the position and Euler angles for the static getters, then passes the position,
        /// forward and up vectors to the engine.
        /// </summary>
        private void updateAllParams()
        {
            _position = transform.position;
            _euler = transform.rotation.eulerAngles;
            TBEngine.updateListener( _position, transform.forward, transform.up );
        }

        private void OnDestroy()
        {

        }

        /// <summary>
        /// These are statics, so with several listeners the values come from whichever instance
        /// last ran Awake or updateAllParams.
        /// </summary>
        public static bool isEnabled { get { return _isEnabled; } }
        public static AudioClip nullAudio { get { return _nullAudio; } }

        private static bool _isEnabled = false;
        private static AudioClip _nullAudio = null;


        /// <summary>
        /// Builds a tracking-image request from a static parameter table and fires it without
        /// reading the response.
        /// </summary>
        static class Analytics 
        {
            static Hashtable requestParams = new Hashtable();
            static string domain = "";
            static string accountid;

            public static void Settings(string p_accountid, string p_domain) 
            {
                domain = p_domain;
                accountid = p_accountid;
            }
            
            public static void LogPage(string page) {
                LogEvent(page,"","","",0);
            }
            
            public static void LogEvent(string page, string category, string action, string opt_label, int opt_value) 
            {
                // Nothing is sent until Settings provides a non-empty domain.
                if(domain.Length == 0) { return; }
                
                string uniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
                // The cast reinterprets negative hashes, so a hash of -1 becomes 4294967295, and
                // the same value is reused as utmn.
                uint utma_domain_hash=(uint)uniqueIdentifier.GetHashCode();
                uint utmn=utma_domain_hash;
                long time=GetEpochTime();
                
                // For a hash of 5 and a time of 100, this gives "5.5.100.100.100.2", followed by
                // an escaped semicolon and plus.
                string utma_rnd = utma_domain_hash +"."+utmn +"."+time +"."+time +"."+time+".2";
                utma_rnd +=WWW.EscapeURL(";");
                utma_rnd +=WWW.EscapeURL("+");
                
                // The separators here are already percent-encoded, with %3D for "=" and %7C for
                // "|".
                string flag=          "utmcsr"  +"%3D"+ "(direct)"+ "%7C"
                                                              +"utmccn"     +"%3D"+ "(direct)"+ "%7C"
                                                              +"utmcmd"     +"%3D"+ "(none)";
                flag +=WWW.EscapeURL(";");
                
                // A time of 100 gives "….100.2.2.2." and then the campaign flags.
                string utmz_rnd =utma_domain_hash + "." + time+".2.2.2." + flag;
                
                // An empty page name falls back to the loaded scene's name.
                if(page.Length == 0) { page = Application.loadedLevelName; }
                
                // Hashtable.Add throws on a duplicate key, and the table is static, so it must be
                // cleared before each call's keys are added.
                requestParams.Clear();
                requestParams.Add("utmwv", "4.6.5");
                requestParams.Add("utmn", utmn.ToString());     //utmn
                requestParams.Add("utmhn", WWW.EscapeURL(domain));  //utmhn
                requestParams.Add("utmcs", "ISO-8859-1");              //utmcs
                requestParams.Add("utmsr", Screen.currentResolution.width.ToString()+"x"+Screen.currentResolution.height.ToString());
                requestParams.Add("utmsc", "24-bit");            //utmsc
                requestParams.Add("utmul", "nl");           //utmul
                requestParams.Add("utmje", "0");            //utmje
                requestParams.Add("utmfl", "-");            //utmfl
                requestParams.Add("utmdt", WWW.EscapeURL(page));   //utmdt
                requestParams.Add("utmhid", utmn.ToString());     //utmhid
                requestParams.Add("utmr", "-");                   //utmr
                
                requestParams.Add("utmp", page);               //utmp
                requestParams.Add("utmac", accountid);          //utmac
                requestParams.Add("utmcc", "__utma"+"%3D"+utma_rnd+"__utmz"+"%3D"+utmz_rnd);       //utmcc
                
                // Event fields are added only when both category and action are non-empty. With
                // category "1.0", action "Win", label "x" and value 0, the result is
                // "5(1.0*Win*x)(0)". Without a label it is "5(1.0*Win)", and the value is dropped.
                if( category.Length > 0 && action.Length > 0 )
                {
                    string utmetitle = "5(" +category+"*"+action;
                    
                    if(opt_label.Length > 0)
                    {
                        utmetitle+= "*" +opt_label+ ")";
                        utmetitle+= "(" +opt_value+ ")";
                    }
                    else
                    {
                        utmetitle+= ")";
                    }
                    
                    requestParams.Add("utme", utmetitle);
                    requestParams.Add("utmt", "event");
                }
                
                // Hashtable key order is not defined, so the order of the query parameters can
                // vary between calls.
                ArrayList list = new ArrayList();
                foreach (string key in requestParams.Keys)
                {
                    list.Add(key + "=" + requestParams[key]);
                }
                
                // WWW starts the request when constructed, and the object is not kept.
                new WWW("http://www.google-analytics.com/__utm.gif?" + string.Join("&", (string[])list.ToArray(typeof(string))));
            }
            
            static long GetEpochTime() 
            {
              System.DateTime now = System.DateTime.Now;
              // Parsed in the invariant culture, so the epoch is the same under every locale.
              System.DateTime epochDate = System.Convert.ToDateTime("1/1/1970 0:00:00 AM", System.Globalization.CultureInfo.InvariantCulture);
              System.TimeSpan epochTime = now.Subtract(epochDate);
              // Counts whole seconds from local time, so the result includes the local time-zone
              // offset. For example, 1 day, 2 hours, 3 minutes and 4 seconds gives
              // ((26*60)+3)*60+4, which is 93784.
              return (((epochTime.Days * 24 + epochTime.Hours) * 60 + epochTime.Minutes) * 60 + epochTime.Seconds);
            }
        }
        
        /// <summary>
        /// Reading returns the version constant, while assigning stores the value in _houston, the
        /// string the editor check compares.
        /// </summary>
        public static string VERSION { get { return MIVEFEN_CONSTANTS.VERSION_NUMBER; } set { _houston = value; } }
        public static Vector3 position { get { return _position; } }
        public static Vector3 euler { get { return _euler; } }
        public static string licenseType { get { return "Pro"; } }
        
        private static string  _houston;
        private static Vector3 _position;
        private static Vector3 _euler;
    };
};
