using UnityEngine;
using System;
using System.Runtime.InteropServices;

namespace LanroTix
{
    /// <summary>
    /// Static facade over the single global native core. Every call picks the iOS or
    /// dynamic-library binding with the same platform test.
    /// </summary>
    public class TBEngine
    {
        //Initiate the 3Dception core @ fSampleRate with maximum audio buffer size of uMaxBlockSize
        //Returns MIVEFEN_E_SUCCESS otherwise an error code indicates issue loading or initialising the core plugin
        public static TBErrorCode init(float fSampleRate, uint uMaxBlockSize)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return TBEngine_ios.init(fSampleRate, uMaxBlockSize);
            }
            return TBEngine_others.init(fSampleRate, uMaxBlockSize);
        }

        //Release the 3Dception core completely
        public static void destroy()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                TBEngine_ios.destroy();
                return;
            }
            TBEngine_others.destroy();
        }

        //Updates the position of the 3Dception core's listener
        //Position : vec3 - Described in world units (e.g. m) - Location of the listener (can be zero vector)
        //ForwardVector : vec3 - described in world units [x--, xo-, x+-, -o-, +--, -+-, -o+, xo+, x++]
        // where "xyz" are -1 , 0 , +1 and o is the origin (0,0,0) : cannot be same as UpVector
        //UpVector : vec3 - described in world units [x--, xo-, x+-, -o-, +--, -+-, -o+, xo+, x++]
        // where "xyz" are -1 , 0 , +1 and o is the origin (0,0,0) : cannot be same as ForwardVector
        public static void updateListener(Vector3 Position, Vector3 ForwardVector, Vector3 UpVector)
        {
            // Unity vectors are converted to the native TBVector layout before crossing into
            // native code, since the P/Invoke signature takes TBVector by value.
            TBVector in_Position = Utils.convertVector(Position);
            TBVector in_ForwardVector = Utils.convertVector(ForwardVector);
            TBVector in_UpVector = Utils.convertVector(UpVector);
            // The platform is checked on every call rather than cached, so each call costs one
            // comparison.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                TBEngine_ios.updateListener(in_Position, in_ForwardVector, in_UpVector);
                return;
            }
            TBEngine_others.updateListener(in_Position, in_ForwardVector, in_UpVector);
        }

        #region License Setup

        //Set Licensing Information and authorise Email + License
        public static TBLicenceCheck enterLicense(string cEmail, string cLicense)
        {
            // Email and licence strings are marshalled by the default string marshalling of
            // DllImport. The result is a TBLicenceCheck value, not a TBErrorCode.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return TBEngine_ios.enterLicense(cEmail, cLicense);
            }
            return TBEngine_others.enterLicense(cEmail, cLicense);
        }

        //Obtain License status
        public static TBLicenceCheck getLicenseStatus()
        {
            // Reads back the state left by the last enterLicense call.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return TBEngine_ios.getLicenseStatus();
            }
            return TBEngine_others.getLicenseStatus();
        }

        //Set speed of sound in world units
        public static void setSpeedOfSound(float speedOfSound)
        {
            // The value is in world units per second, so it should agree with the scale given to
            // setWorldScale.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                TBEngine_ios.setSpeedOfSound(speedOfSound);
                return;
            }
            TBEngine_others.setSpeedOfSound(speedOfSound);
        }

        //Set world scale, i.e. how many metres per world unit
        public static void setWorldScale(float worldScale)
        {
            // For example, a value of 0.01 makes one world unit one centimetre.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                TBEngine_ios.setWorldScale(worldScale);
                return;
            }
            TBEngine_others.setWorldScale(worldScale);
        }

        //Obtain license type
        public static TBLicenceCheck getLicenseType()
        {
            // This returns a TBLicenceCheck value too, so callers must compare it against that
            // enum and not against TBErrorCode.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return TBEngine_ios.getLicenseType();
            }
            return TBEngine_others.getLicenseType();
        }
        #endregion

        #region Version Information
        //Obtain major revision number from version number triplet <major.minor.patch>
        public static int getVersionMajor()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return TBEngine_ios.getVersionMajor();
            }
            return TBEngine_others.getVersionMajor();
        }

        //Obtain minor revision number from version number triplet <major.minor.patch>
        public static int getVersionMinor()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return TBEngine_ios.getVersionMinor();
            }
            return TBEngine_others.getVersionMinor();
        }

        //Obtain patch revision number from version number triplet <major.minor.patch>
        public static int getVersionPatch()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return TBEngine_ios.getVersionPatch();
            }
            return TBEngine_others.getVersionPatch();
        }

        //Obtain build date from the revision number <YYYYMMDD>
        public static int getVersionDate()
        {
            // The date comes back packed as a single integer in YYYYMMDD order, not as separate
            // fields.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return TBEngine_ios.getVersionDate();
            }
            return TBEngine_others.getVersionDate();
        }

        //Obtains the hash value for the current version of the integration environment
        public static string getVersionHash()
        {
            // The returned char pointer belongs to the library; it is copied into a managed
            // string and never freed here.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return TBEngine_ios.getVersionHash();
            }
            return TBEngine_others.getVersionHash();
        }
        #endregion

        #region iOS Internal TBEngine
        /// <summary>
        /// These are public nested types, so code outside can reach a binding directly and skip the
        /// platform check in the facade.
        /// </summary>
        public class TBEngine_ios
        {
            private const string DLL_NAME = "__Internal";
            /// <summary>
            /// The same entry point names exist in the dynamic library below, and the platform
            /// check alone decides which binding handles the call.
            /// </summary>
            [DllImport (DLL_NAME, EntryPoint = "TBEngine_init")]
            static private extern TBErrorCode TBEngine_init(float fSampleRate, uint uMaxBlockSize);

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_destroy")]
            static private extern void TBEngine_destroy();

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_updateListener")]
            static private extern void TBEngine_updateListener(TBVector Position, TBVector ForwardVector, TBVector UpVector);

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_enterLicense")]
            static private extern TBLicenceCheck TBEngine_enterLicense(string cEmail, string cLicense);

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_getLicenseStatus")]
            static private extern TBLicenceCheck TBEngine_getLicenseStatus();

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_getLicenseType")]
            static private extern TBLicenceCheck TBEngine_getLicenseType();

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_getVersionMajor")]
            static private extern int TBEngine_getVersionMajor();

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_getVersionMinor")]
            static private extern int TBEngine_getVersionMinor();

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_getVersionPatch")]
            static private extern int TBEngine_getVersionPatch();

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_getVersionDate")]
            static private extern int TBEngine_getVersionDate();

            /// <summary>
            /// The native char pointer is returned as is, so the marshaller does not free a buffer
            /// the library owns.
            /// </summary>
            [DllImport (DLL_NAME, EntryPoint = "TBEngine_getVersionHash")]
            static private extern IntPtr TBEngine_getVersionHash();

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_setWorldScale")]
            static private extern void TBEngine_setWorldScale(float fWorldScaleInMetres);

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_setSpeedOfSound")]
            static private extern void TBEngine_setSpeedOfSound(float fSpeedOfSound);

            /// <summary>
            /// These wrappers pass arguments through unchanged, with no validation on this side.
            /// </summary>
            public static TBErrorCode init(float fSampleRate, uint uMaxBlockSize)
            {
                return TBEngine_init(fSampleRate, uMaxBlockSize);
            }
            public static void destroy()
            {
                TBEngine_destroy();
            }
            public static void updateListener(TBVector Position, TBVector ForwardVector, TBVector UpVector)
            {
                TBEngine_updateListener(Position, ForwardVector, UpVector);
            }
            public static void setWorldScale(float worldScale)
            {
                TBEngine_setWorldScale(worldScale);
            }
            public static void setSpeedOfSound(float speedOfSound)
            {
                TBEngine_setSpeedOfSound(speedOfSound);
            }
            public static TBLicenceCheck enterLicense(string cEmail, string cLicense)
            {
                return TBEngine_enterLicense(cEmail, cLicense);
            }
            public static TBLicenceCheck getLicenseStatus()
            {
                return TBEngine_getLicenseStatus();
            }
            public static TBLicenceCheck getLicenseType()
            {
                return TBEngine_getLicenseType();
            }
            public static int getVersionMajor()
            {
                return TBEngine_getVersionMajor();
            }
            public static int getVersionMinor()
            {
                return TBEngine_getVersionMinor();
            }
            public static int getVersionPatch()
            {
                return TBEngine_getVersionPatch();
            }
            public static int getVersionDate()
            {
                return TBEngine_getVersionDate();
            }
            public static string getVersionHash()
            {
                return Marshal.PtrToStringAnsi(TBEngine_getVersionHash());
            }
            
        }
        #endregion

        #region Other Internal TBEngine
        /// <summary>
        /// Binds to the dynamic library by name for every platform other than iPhonePlayer. A
        /// missing library shows up on the first call.
        /// </summary>
        public class TBEngine_others
        {
            private const string DLL_NAME = "mivefen_3Dception";
            /// <summary>
            /// The C# names carry a trailing underscore, while EntryPoint keeps the native symbol
            /// names unchanged.
            /// </summary>
            [DllImport (DLL_NAME, EntryPoint = "TBEngine_init")]
            static private extern TBErrorCode TBEngine_init_(float fSampleRate, uint uMaxBlockSize);

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_destroy")]
            static private extern void TBEngine_destroy_();

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_updateListener")]
            static private extern void TBEngine_updateListener_(TBVector Position, TBVector ForwardVector, TBVector UpVector);

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_enterLicense")]
            static private extern TBLicenceCheck TBEngine_enterLicense_(string cEmail, string cLicense);

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_getLicenseStatus")]
            static private extern TBLicenceCheck TBEngine_getLicenseStatus_();

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_setWorldScale")]
            static private extern void TBEngine_setWorldScale_(float fWorldScaleInMetres);

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_setSpeedOfSound")]
            static private extern void TBEngine_setSpeedOfSound_(float fSpeedOfSound);

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_getLicenseType")]
            static private extern TBLicenceCheck TBEngine_getLicenseType_ ();

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_getVersionMajor")]
            static private extern int TBEngine_getVersionMajor_ ();

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_getVersionMinor")]
            static private extern int TBEngine_getVersionMinor_ ();

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_getVersionPatch")]
            static private extern int TBEngine_getVersionPatch_ ();

            [DllImport (DLL_NAME, EntryPoint = "TBEngine_getVersionDate")]
            static private extern int TBEngine_getVersionDate_ ();

            /// <summary>
            /// Returned as a pointer, as in the iOS binding.
            /// </summary>
            [DllImport (DLL_NAME, EntryPoint = "TBEngine_getVersionHash")]
            static private extern IntPtr TBEngine_getVersionHash_();

            //Initiate the 3Dception core @ fSampleRate with maximum audio buffer size of uMaxBlockSize
            //Returns MIVEFEN_E_SUCCESS otherwise an error code indicates issue loading or initialising the core plugin
            public static TBErrorCode init(float fSampleRate, uint uMaxBlockSize)
            {
                // The return value is passed straight through, so callers should check it the same
                // way as the facade init.
                return TBEngine_init_(fSampleRate, uMaxBlockSize);
            }

            //Release the 3Dception core completely
            public static void destroy()
            {
                TBEngine_destroy_();
            }

            //Updates the position of the 3Dception core's listener
            //Position : vec3 - Described in world units (e.g. m) - Location of the listener (can be zero vector)
            //ForwardVector : vec3 - described in world units [x--, xo-, x+-, -o-, +--, -+-, -o+, xo+, x++]
            // where "xyz" are -1 , 0 , +1 and o is the origin (0,0,0) : cannot be same as UpVector
            //UpVector : vec3 - described in world units [x--, xo-, x+-, -o-, +--, -+-, -o+, xo+, x++]
            // where "xyz" are -1 , 0 , +1 and o is the origin (0,0,0) : cannot be same as ForwardVector
            public static void updateListener(TBVector Position, TBVector ForwardVector, TBVector UpVector)
            {
                TBEngine_updateListener_(Position, ForwardVector, UpVector);
            }

            public static void setWorldScale(float worldScale)
            {
                TBEngine_setWorldScale_(worldScale);
            }

            public static void setSpeedOfSound(float speedOfSound)
            {
                TBEngine_setSpeedOfSound_(speedOfSound);
            }
            public static TBLicenceCheck enterLicense(string cEmail, string cLicense)
            {
                return TBEngine_enterLicense_(cEmail, cLicense);
            }
            public static TBLicenceCheck getLicenseStatus()
            {
                return TBEngine_getLicenseStatus_();
            }
            public static TBLicenceCheck getLicenseType()
            {
                return TBEngine_getLicenseType_();
            }
            public static int getVersionMajor()
            {
                return TBEngine_getVersionMajor_();
            }
            public static int getVersionMinor()
            {
                return TBEngine_getVersionMinor_();
            }
            public static int getVersionPatch()
            {
                return TBEngine_getVersionPatch_();
            }
            public static int getVersionDate()
            {
                return TBEngine_getVersionDate_();
            }
            public static string getVersionHash()
            {
                return Marshal.PtrToStringAnsi(TBEngine_getVersionHash_());
            }
        }
        #endregion
    }
}
