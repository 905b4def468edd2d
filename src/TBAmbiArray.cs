/*
 * Wraps one native ambisonic array object behind a single managed type. On iOS it binds to exports
 * linked into the player ("__Internal"); on every other platform it binds to the mivefen_3Dception
 * library. The constructor allocates the native object through the chosen binding, init must then
 * succeed before processing, and destroy releases it. Every call is forwarded with the raw handle,
 * and MIVEFEN_AmbiArray drives it from its filters and Update.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

namespace LanroTix
{
    public class TBAmbiArray
    {
        /// <summary>
        /// The constructor sets exactly one of these two, chosen by platform; the other stays null.
        /// </summary>
        private _TBAmbiArray_O_ tbAmbi_others;
        private _TBAmbiArray_I_ tbAmbi_iOS;

        #region Advanced 3Dception Functions
        //TBAmbiArray API enables the use of 3Dception WXYZ BFormat audio on channel based sound types
        //e.g. Speaker systems, 5.1 Surround, etc.
        //This part of the API should be considered an advanced user mode.

        //class methods to Obtain a reference, init and destroy the TBAmbiArray object------

        public TBAmbiArray()
        {
            // Application.platform is checked again in every method, so each call reaches the same
            // binding the constructor made.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                tbAmbi_iOS = new _TBAmbiArray_I_();
                return;
            }
            tbAmbi_others = new _TBAmbiArray_O_();
        }

        /// <summary>
        /// Must succeed before any process call. A result other than MIVEFEN_E_SUCCESS means the
        /// native array is not usable.
        /// </summary>
        public TBErrorCode init()
        {
            // The native object already exists after construction; init reports whether it is
            // usable, and MIVEFEN_AmbiArray drops the instance on any other result.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return tbAmbi_iOS.init();
            }
            return tbAmbi_others.init();
        }

        /// <summary>
        /// Releases the native array; there is no finalizer calling this, so the owner has to call
        /// it, as MIVEFEN_AmbiArray.OnDestroy does.
        /// </summary>
        public void destroy()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                tbAmbi_iOS.destroy();
                return;
            }
            tbAmbi_others.destroy();
        }

        //Pass the W and X channels
        public void processWx(float[] in_WxBuffer, uint in_uLength)
        {
            // in_uLength is the float count of the block, not a frame count; the filters pass
            // data.Length, so a 1024-frame stereo block gives 2048.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                tbAmbi_iOS.processWx(in_WxBuffer, in_uLength);
                return;
            }
            tbAmbi_others.processWx(in_WxBuffer, in_uLength);
        }

        //Pass the Y and Z channels along with the destination audio buffer
        public void processYz(float[] in_YzBuffer, float[] out_pfStereoBuffer, uint in_uLength)
        {
            // The output buffer may be the input array itself; the YZ filter passes the same block
            // twice, so the result is written over the Y and Z samples.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                tbAmbi_iOS.processYz(in_YzBuffer, out_pfStereoBuffer, in_uLength);
                return;
            }
            tbAmbi_others.processYz(in_YzBuffer, out_pfStereoBuffer, in_uLength);
        }

        //Transform a sound field's B-format based on orientation parameters passed.
        public void updateFieldOrientation()
        {
            // Called each frame from MIVEFEN_AmbiArray.Update, outside the audio callbacks.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                tbAmbi_iOS.updateFieldOrientation();
                return;
            }
            tbAmbi_others.updateFieldOrientation();
        }
        #endregion

        #region iOS Internal TBAmbiArray
        private class _TBAmbiArray_I_
        {
            /// <summary>
            /// __Internal resolves the exports from code linked into the player itself rather than
            /// from a separate library.
            /// </summary>
            private const string DLL_NAME = "__Internal";
            /// <summary>
            /// Handle returned by TBAmbiArray_new in the constructor and passed as the first
            /// argument to every export.
            /// </summary>
            private IntPtr rawPtr;

            [DllImport (DLL_NAME, EntryPoint = "TBAmbiArray_new")]
            static private extern IntPtr TBAmbiArray_new();

            [DllImport (DLL_NAME, EntryPoint = "TBAmbiArray_init")]
            static private extern TBErrorCode TBAmbiArray_init(IntPtr rawPtr);

            [DllImport (DLL_NAME, EntryPoint = "TBAmbiArray_destroy")]
            static private extern void TBAmbiArray_destroy(IntPtr rawPtr);

            [DllImport (DLL_NAME, EntryPoint = "TBAmbiArray_processWx")]
            static private extern void TBAmbiArray_processWx(IntPtr rawPtr, float[] in_WxBuffer, uint in_uLength);

            [DllImport (DLL_NAME, EntryPoint = "TBAmbiArray_processYz")]
            static private extern void TBAmbiArray_processYz(IntPtr rawPtr, float[] in_YzBuffer, float[] out_pfStereoBuffer, uint in_uLength);

            [DllImport (DLL_NAME, EntryPoint = "TBAmbiArray_updateFieldOrientation")]
            static private extern void TBAmbiArray_updateFieldOrientation(IntPtr rawPtr);

            public _TBAmbiArray_I_()
            {
                rawPtr = TBAmbiArray_new();
            }

            public TBErrorCode init()
            {
                return TBAmbiArray_init(rawPtr);
            }

            public void destroy()
            {
                TBAmbiArray_destroy(rawPtr);
            }

            public void processWx(float[] in_WxBuffer, uint in_uLength)
            {
                TBAmbiArray_processWx(rawPtr, in_WxBuffer, in_uLength);
            }

            public void processYz(float[] in_YzBuffer, float[] out_pfStereoBuffer, uint in_uLength)
            {
                TBAmbiArray_processYz(rawPtr, in_YzBuffer, out_pfStereoBuffer, in_uLength);
            }

            public void updateFieldOrientation()
            {
                TBAmbiArray_updateFieldOrientation(rawPtr);
            }
        }
        #endregion

        #region Other Internal TBAmbiArray
        private class _TBAmbiArray_O_
        {
            /// <summary>
            /// Exports are looked up in a library named mivefen_3Dception.
            /// </summary>
            private const string DLL_NAME = "mivefen_3Dception";
            private IntPtr rawPtr;

            /// <summary>
            /// The C# names end in an underscore, while EntryPoint keeps the native export names
            /// the same as in the iOS binding.
            /// </summary>
            [DllImport (DLL_NAME, EntryPoint = "TBAmbiArray_new")]
            static private extern IntPtr TBAmbiArray_new_();

            [DllImport (DLL_NAME, EntryPoint = "TBAmbiArray_init")]
            static private extern TBErrorCode TBAmbiArray_init_(IntPtr rawPtr);

            [DllImport (DLL_NAME, EntryPoint = "TBAmbiArray_destroy")]
            static private extern void TBAmbiArray_destroy_(IntPtr rawPtr);

            [DllImport (DLL_NAME, EntryPoint = "TBAmbiArray_processWx")]
            static private extern void TBAmbiArray_processWx_(IntPtr rawPtr, float[] in_WxBuffer, uint in_uLength);

            [DllImport (DLL_NAME, EntryPoint = "TBAmbiArray_processYz")]
            static private extern void TBAmbiArray_processYz_(IntPtr rawPtr, float[] in_YzBuffer, float[] out_pfStereoBuffer, uint in_uLength);

            [DllImport (DLL_NAME, EntryPoint = "TBAmbiArray_updateFieldOrientation")]
            static private extern void TBAmbiArray_updateFieldOrientation_(IntPtr rawPtr);

            public _TBAmbiArray_O_()
            {
                rawPtr = TBAmbiArray_new_();
            }

            public TBErrorCode init()
            {
                return TBAmbiArray_init_(rawPtr);
            }

            public void destroy()
            {
                TBAmbiArray_destroy_(rawPtr);
            }

            public void processWx(float[] in_WxBuffer, uint in_uLength)
            {
                TBAmbiArray_processWx_(rawPtr, in_WxBuffer, in_uLength);
            }

            public void processYz(float[] in_YzBuffer, float[] out_pfStereoBuffer, uint in_uLength)
            {
                TBAmbiArray_processYz_(rawPtr, in_YzBuffer, out_pfStereoBuffer, in_uLength);
            }

            public void updateFieldOrientation()
            {
                TBAmbiArray_updateFieldOrientation_(rawPtr);
            }
        }
        #endregion
    }
}
