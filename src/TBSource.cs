/*
 * Wraps one native audio source behind a managed object and sends each call to one of two private
 * bindings, picked by whether `Application.platform` is the iPhone player. Construction creates
 * the native object with `TBSource_new` and keeps its handle in the chosen binding's `rawPtr`.
 * Every instance call after that passes this handle back to the native side. The public methods
 * turn managed types into the native ones before forwarding: `bool` becomes 0 or 1, and `Vector3`
 * becomes `TBVector`. `getNumberOfSources` is static and needs no instance. `init` returns a
 * `TBErrorCode`, and `destroy` hands the handle back to the native side.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace LanroTix
{
	
	/// <summary>
	/// Each public method repeats the same platform test as the constructor. This is how it reaches
	/// whichever of the two binding fields was actually created.
	/// </summary>
	public class TBSource
	{
		
		/// <summary>
		/// Only one binding is created here, so the other field stays null for the life of the
		/// object. A method that skipped the platform test and used the other field directly would
		/// dereference null.
		/// </summary>
		public TBSource() {
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				tbSource_iOS = new _TBSource_I_();
			}
			else
			{
				tbSource_others = new _TBSource_O_();
			}
		}

		/// <summary>
		/// Passes the native result through unchanged. Per `TBErrorCode`, 0 is success, 1 means
		/// already initialised, and negative values such as -3 or -7 are failures. The caller has
		/// to check the result, because nothing here throws on failure.
		/// </summary>
		public TBErrorCode init() {
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				return tbSource_iOS.init();
			}
			else
			{
				return tbSource_others.init();
			}
		}

		/// <summary>
		/// Forwards the handle to the native destroy call. No managed field is cleared, so the
		/// binding keeps holding the same `rawPtr` value afterwards.
		/// </summary>
		public void destroy() {
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				tbSource_iOS.destroy();
			}
			else
			{
				tbSource_others.destroy();
			}
		}

		/// <summary>
		/// Both arrays go to the native call as they are, and `uLength` is forwarded without being
		/// compared to their sizes. The caller must keep the buffers and the length consistent with
		/// what the native side reads and writes.
		/// </summary>
		public void processStereoAudio(float[] fStereoInput,
										float[] fStereoOutput,
										uint uLength,
										MIVEFENChannel eChannelSelect) {
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				tbSource_iOS.processStereoAudio(fStereoInput, fStereoOutput, uLength, eChannelSelect);
			}
			else
			{
				tbSource_others.processStereoAudio(fStereoInput, fStereoOutput, uLength, eChannelSelect);
			}
		}

		/// <summary>
		/// Works like `processStereoAudio` but also takes a channel count. `eChannelSelect` is a
		/// `MIVEFENChannel` whose values are not contiguous: Center is 3, there is no 2, and
		/// StereoMixdown is 100. The native side receives these exact numbers.
		/// </summary>
		public void processNChannel(float[] pfInput,
									float[] pfOutput,
									uint uLength,
									uint uNumOfChannels,
									MIVEFENChannel eChannelSelect) {
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				tbSource_iOS.processNChannel(pfInput, pfOutput, uLength, uNumOfChannels, eChannelSelect);
			}
			else
			{
				tbSource_others.processNChannel(pfInput, pfOutput, uLength, uNumOfChannels, eChannelSelect);
			}
		}

		/// <summary>
		/// `fMinDist`, `fMaxDist` and `fFactor` are forwarded unchanged. Only the mute flag is
		/// converted.
		/// </summary>
		public void setRolloffParams(float fMinDist,
									 float fMaxDist,
									 float fFactor,
									 bool bMaxMute) {
			// The native signature takes an `int` flag, so true becomes 1 and false becomes 0.
			int iMuteVal = bMaxMute == true ? 1 : 0;
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				tbSource_iOS.setRolloffParams(fMinDist, fMaxDist, fFactor, iMuteVal);
			}
			else
			{
				tbSource_others.setRolloffParams(fMinDist, fMaxDist, fFactor, iMuteVal);
			}
		}

		/// <summary>
		/// Uses the same bool-to-int conversion as the rolloff mute flag, so true is sent as 1.
		/// </summary>
		public void toggleRoom(bool bToggle) {
			int iToggle = bToggle == true ? 1 : 0;
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				tbSource_iOS.toggleRoom(iToggle);
			}
			else
			{
				tbSource_others.toggleRoom(iToggle);
			}
		}

		/// <summary>
		/// Turns Doppler on or off with a 0/1 flag. `setDopplerIntensity` sets the amount
		/// separately.
		/// </summary>
		public void toggleDoppler(bool bToggle) {
			int iToggle = bToggle == true ? 1 : 0;
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				tbSource_iOS.toggleDoppler(iToggle);
			}
			else
			{
				tbSource_others.toggleDoppler(iToggle);
			}
		}

		public void setDopplerIntensity(float fDopplerIntensity) {
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				tbSource_iOS.setDopplerIntensity(fDopplerIntensity);
			}
			else
			{
				tbSource_others.setDopplerIntensity(fDopplerIntensity);
			}
		}

		/// <summary>
		/// The conversion happens once, before the platform branch, so both bindings receive the
		/// same `TBVector`. The native signature takes it by value as three floats in x, y, z
		/// order.
		/// </summary>
		public void updatePosition(Vector3 Position) {
			TBVector tbVector = Utils.convertVector(Position);
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				tbSource_iOS.updatePosition(tbVector);
			}
			else
			{
				tbSource_others.updatePosition(tbVector);
			}
		}

		/// <summary>
		/// Static, because the native count takes no handle. It can be called before any `TBSource`
		/// exists.
		/// </summary>
		public static int getNumberOfSources() {
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				return _TBSource_I_.getNumberOfSources();
			}
			else
			{
				return _TBSource_O_.getNumberOfSources();
			}
		}

		/// <summary>
		/// Sent as a 0/1 int, like the other toggles. `getAutoDetectRoomId` reads back the room the
		/// native side detects.
		/// </summary>
		public void toggleAutoDetectRoom(bool bToggle){
			int iToggle = bToggle == true ? 1 : 0;
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				tbSource_iOS.toggleAutoDetectRoom(iToggle);
			}
			else
			{
				tbSource_others.toggleAutoDetectRoom(iToggle);
			}
		}

		/// <summary>
		/// The room id is forwarded as given. `getAssignedRoomId` returns whatever the native side
		/// then reports.
		/// </summary>
		public void assignRoom(int iRoomId) {
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				tbSource_iOS.assignRoom(iRoomId);
			}
			else
			{
				tbSource_others.assignRoom(iRoomId);
			}
		}

		/// <summary>
		/// The room path and the direct source path each take their own `MIVEFENPannerType`, so
		/// setting one does not change the other.
		/// </summary>
		public void setRoomPannerType(MIVEFENPannerType ePannerType) {
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				tbSource_iOS.setRoomPannerType(ePannerType);
			}
			else
			{
				tbSource_others.setRoomPannerType(ePannerType);
			}
		}

		public void setSourcePannerType(MIVEFENPannerType ePannerType) {
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				tbSource_iOS.setSourcePannerType(ePannerType);
			}
			else
			{
				tbSource_others.setSourcePannerType(ePannerType);
			}
		}

		/// <summary>
		/// Takes the native bit-valued MIVEFEN_ATTEN_MODE, not the 0-based MIVEFENAttenMode used
		/// elsewhere.
		/// </summary>
		public void setSourceAttenuationMode(MIVEFEN_ATTEN_MODE eAttenMode){
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				tbSource_iOS.setSourceAttenuationMode(eAttenMode);
			}
			else
			{
				tbSource_others.setSourceAttenuationMode(eAttenMode);
			}
		}

		/// <summary>
		/// The gain is forwarded as given. No mode check is made here against the value set by
		/// `setSourceAttenuationMode`.
		/// </summary>
		public void setCustomRolloffGain(float fRolloffGain){
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				tbSource_iOS.setCustomRolloffGain(fRolloffGain);
			}
			else
			{
				tbSource_others.setCustomRolloffGain(fRolloffGain);
			}
		}

		/// <summary>
		/// Returns the native int unchanged. Nothing on the managed side records what `assignRoom`
		/// was given.
		/// </summary>
		public int getAssignedRoomId() {
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				return tbSource_iOS.getAssignedRoomId();
			}
			else
			{
				return tbSource_others.getAssignedRoomId();
			}
		}

		/// <summary>
		/// Returns the native int unchanged, whether or not auto-detection was turned on through
		/// `toggleAutoDetectRoom`.
		/// </summary>
		public int getAutoDetectRoomId() {
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				return tbSource_iOS.getAutoDetectRoomId();
			}
			else
			{
				return tbSource_others.getAutoDetectRoomId();
			}
		}

		/// <summary>
		/// Set only on non-iOS platforms and null on iOS.
		/// </summary>
		private _TBSource_O_ tbSource_others;
		/// <summary>
		/// Set only on iOS and null everywhere else.
		/// </summary>
		private _TBSource_I_ tbSource_iOS;
		
		/// <summary>
		/// Binding used off iOS. Each extern uses `EntryPoint` so that the managed name, which ends
		/// in an underscore, maps to the plain native symbol name.
		/// </summary>
		private class _TBSource_O_
		{
			
			public _TBSource_O_() {
				// The returned handle is the only link to the native object, and every later call
				// on this binding passes it back.
				rawPtr = TBSource_new_();
			}

			/// <summary>
			/// `EntryPoint` lets the private extern carry a different managed name while still
			/// resolving the exported symbol `TBSource_new`.
			/// </summary>
			[DllImport(DLL_NAME, EntryPoint = "TBSource_new")]
			private static extern System.IntPtr TBSource_new_();

			public TBErrorCode init() {
				return TBSource_init_(rawPtr);
			}

			[DllImport(DLL_NAME, EntryPoint = "TBSource_init")]
			private static extern TBErrorCode TBSource_init_(System.IntPtr rawPtr);

			public void destroy() {
				TBSource_destroy_(rawPtr);
			}

			[DllImport(DLL_NAME, EntryPoint = "TBSource_destroy")]
			private static extern void TBSource_destroy_(System.IntPtr rawPtr);
			
			public void processStereoAudio(float[] fStereoInput,
												float[] fStereoOutput,
												uint uLength,
												MIVEFENChannel eChannelSelect) {
				// Managed `float[]` arrays are marshalled as pointers to their elements for the
				// length of the call. The native code works on that memory directly.
				TBSource_processStereoAudio_(rawPtr, fStereoInput, fStereoOutput, uLength, eChannelSelect);
			}

			[DllImport(DLL_NAME, EntryPoint = "TBSource_processStereoAudio")]
			private static extern void TBSource_processStereoAudio_(System.IntPtr rawPtr,
																	float[] pfStereoInput,
																	float[] pfStereoOutput,
																	uint uLength,
																	MIVEFENChannel eChannelSelect);

			public void processNChannel(float[] pfInput,
											  float[] pfOutput,
											  uint uLength,
											  uint uNumOfChannels,
											  MIVEFENChannel eChannelSelect) {
				TBSource_processNChannel_(rawPtr, pfInput, pfOutput, uLength, uNumOfChannels, eChannelSelect);
			}

			[DllImport(DLL_NAME, EntryPoint = "TBSource_processNChannel")]
			private static extern void TBSource_processNChannel_(System.IntPtr rawPtr,
																 float[] pfInput,
																 float[] pfOutput,
																 uint uLength,
																 uint uNumOfChannels,
																 MIVEFENChannel eChannelSelect);

			public void setRolloffParams(float fMinDist, float fMaxDist, float fFactor, int bMaxMute) {
				// By this point the mute flag is already the 0/1 int built in the public wrapper.
				TBSource_setRolloffParams_(rawPtr, fMinDist, fMaxDist, fFactor, bMaxMute);
			}

			[DllImport(DLL_NAME, EntryPoint = "TBSource_setRolloffParams")]
			private static extern void TBSource_setRolloffParams_(System.IntPtr rawPtr,
																  float fMinDist,
																  float fMaxDist,
																  float fFactor,
																  int bMaxMute);

			public void toggleRoom(int iToggle) {
				TBSource_toggleRoom_(rawPtr, iToggle);
			}

			[DllImport(DLL_NAME, EntryPoint = "TBSource_toggleRoom")]
			private static extern void TBSource_toggleRoom_(System.IntPtr rawPtr, int iToggle);

			public void toggleDoppler(int iToggle) {
				TBSource_toggleDoppler_(rawPtr, iToggle);
			}

			[DllImport(DLL_NAME, EntryPoint = "TBSource_toggleDoppler")]
			private static extern void TBSource_toggleDoppler_(System.IntPtr rawPtr, int iToggle);

			public void setDopplerIntensity(float fDopplerIntensity) {
				TBSource_setDopplerIntensity_(rawPtr, fDopplerIntensity);
			}

			[DllImport(DLL_NAME, EntryPoint = "TBSource_setDopplerIntensity")]
			private static extern void TBSource_setDopplerIntensity_(System.IntPtr rawPtr,
																	 float fDopplerIntensity);

			public void updatePosition(TBVector Position) {
				// `TBVector` is a sequential struct of three floats, so it matches a native struct
				// laid out as x, y, z.
				TBSource_updatePosition_(rawPtr, Position);
			}

			[DllImport(DLL_NAME, EntryPoint = "TBSource_updatePosition")]
			private static extern void TBSource_updatePosition_(System.IntPtr rawPtr, TBVector Position);

			/// <summary>
			/// Static, with no `rawPtr`. It asks the native library for its count directly.
			/// </summary>
			public static int getNumberOfSources() {
				return TBSource_getNumberOfSources_();
			}

			[DllImport(DLL_NAME, EntryPoint = "TBSource_getNumberOfSources")]
			private static extern int TBSource_getNumberOfSources_();

			public void toggleAutoDetectRoom(int bToggle) {
				TBSource_toggleAutoDetectRoom_(rawPtr, bToggle);
			}

			[DllImport(DLL_NAME, EntryPoint = "TBSource_toggleAutoDetectRoom")]
			private static extern void TBSource_toggleAutoDetectRoom_(System.IntPtr rawPtr, int bToggle);

			public void assignRoom(int iRoomId) {
				TBSource_assignRoom_(rawPtr, iRoomId);
			}

			[DllImport(DLL_NAME, EntryPoint = "TBSource_assignRoom")]
			private static extern void TBSource_assignRoom_(System.IntPtr rawPtr, int iRoomId);

			public void setRoomPannerType(MIVEFENPannerType ePannerType) {
				TBSource_setRoomPannerType_(rawPtr, ePannerType);
			}

			[DllImport(DLL_NAME, EntryPoint = "TBSource_setRoomPannerType")]
			private static extern void TBSource_setRoomPannerType_(System.IntPtr rawPtr, MIVEFENPannerType ePannerType);

			public void setSourcePannerType(MIVEFENPannerType ePannerType) {
				TBSource_setSourcePannerType_(rawPtr, ePannerType);
			}

			[DllImport(DLL_NAME, EntryPoint = "TBSource_setSourcePannerType")]
			private static extern void TBSource_setSourcePannerType_(System.IntPtr rawPtr, MIVEFENPannerType ePannerType);

			public void setSourceAttenuationMode(MIVEFEN_ATTEN_MODE eAttenMode) {
				TBSource_setSourceAttenuationMode_(rawPtr, eAttenMode);
			}

			[DllImport(DLL_NAME, EntryPoint = "TBSource_setSourceAttenuationMode")]
			private static extern void TBSource_setSourceAttenuationMode_(System.IntPtr rawPtr, MIVEFEN_ATTEN_MODE eAttenMode);


			public void setCustomRolloffGain(float fRolloffGain) {
				TBSource_setCustomRolloffGain_(rawPtr, fRolloffGain);
			}

			[DllImport(DLL_NAME, EntryPoint = "TBSource_setCustomRolloffGain")]
			private static extern void TBSource_setCustomRolloffGain_(System.IntPtr rawPtr, float fRolloffGain);

			public int getAssignedRoomId() {
				return TBSource_getAssignedRoomId_(rawPtr);
			}

			[DllImport(DLL_NAME, EntryPoint = "TBSource_getAssignedRoomId")]
			private static extern int TBSource_getAssignedRoomId_(System.IntPtr rawPtr);

			public int getAutoDetectRoomId() {
				return TBSource_getAutoDetectRoomId_(rawPtr);
			}

			[DllImport(DLL_NAME, EntryPoint = "TBSource_getAutoDetectRoomId")]
			private static extern int TBSource_getAutoDetectRoomId_(System.IntPtr rawPtr);
			
			/// <summary>
			/// The library name that the runtime's native loader resolves on these platforms.
			/// </summary>
			private const string DLL_NAME = "mivefen_3Dception";
			/// <summary>
			/// Handle returned by `TBSource_new`. No method here ever reassigns it.
			/// </summary>
			private System.IntPtr rawPtr;
		}
		/**
		* Wrapper class for iOS
		*/
		private class _TBSource_I_
		{

			public _TBSource_I_() {
				// Creates the native object through the statically linked symbol and keeps its
				// handle for every later call.
				rawPtr = TBSource_new();
			}

			/// <summary>
			/// Without `EntryPoint`, the extern's own name, `TBSource_new`, is the symbol that gets
			/// looked up.
			/// </summary>
			[DllImport(DLL_NAME)]
			private static extern System.IntPtr TBSource_new();

			public TBErrorCode init() {
				return TBSource_init(rawPtr);
			}

			[DllImport(DLL_NAME)]
			private static extern TBErrorCode TBSource_init(System.IntPtr rawPtr);

			public void destroy()
			{
				TBSource_destroy(rawPtr);
			}

			[DllImport(DLL_NAME)]
			private static extern void TBSource_destroy(System.IntPtr rawPtr);
			
			public void processStereoAudio(float[] fStereoInput,
											float[] fStereoOutput,
											uint uLength,
											MIVEFENChannel eChannelSelect) {
				// Passes the same arguments as the non-iOS binding. Only how the symbol is
				// resolved differs.
				TBSource_processStereoAudio(rawPtr, fStereoInput, fStereoOutput, uLength, eChannelSelect);
			}

			[DllImport(DLL_NAME)]
			private static extern void TBSource_processStereoAudio(System.IntPtr rawPtr,
																	float[] pfStereoInput,
																	float[] pfStereoOutput,
																	uint uLength,
																	MIVEFENChannel eChannelSelect);

			public void processNChannel(float[] pfInput,
											float[] pfOutput,
											uint uLength,
											uint uNumOfChannels,
											MIVEFENChannel eChannelSelect) {
				TBSource_processNChannel(rawPtr, pfInput, pfOutput, uLength, uNumOfChannels, eChannelSelect);
			}

			[DllImport(DLL_NAME)]
			private static extern void TBSource_processNChannel(System.IntPtr rawPtr,
																 float[] pfInput,
																 float[] pfOutput,
																 uint uLength,
																 uint uNumOfChannels,
																 MIVEFENChannel eChannelSelect);

			public void setRolloffParams(float fMinDist, float fMaxDist, float fFactor, int bMaxMute) {
				// The flag arrives as an int already converted from `bool` by the public method.
				TBSource_setRolloffParams(rawPtr, fMinDist, fMaxDist, fFactor, bMaxMute);
			}

			[DllImport(DLL_NAME)]
			private static extern void TBSource_setRolloffParams(System.IntPtr rawPtr,
																  float fMinDist,
																  float fMaxDist,
																  float fFactor,
																  int bMaxMute);

			public void toggleRoom(int iToggle) {
				TBSource_toggleRoom(rawPtr, iToggle);
			}

			[DllImport(DLL_NAME)]
			private static extern void TBSource_toggleRoom(System.IntPtr rawPtr, int iToggle);

			public void toggleDoppler(int iToggle) {
				TBSource_toggleDoppler(rawPtr, iToggle);
			}

			[DllImport(DLL_NAME)]
			private static extern void TBSource_toggleDoppler(System.IntPtr rawPtr, int iToggle);

			public void setDopplerIntensity(float fDopplerIntensity) {
				TBSource_setDopplerIntensity(rawPtr, fDopplerIntensity);
			}

			[DllImport(DLL_NAME)]
			private static extern void TBSource_setDopplerIntensity(System.IntPtr rawPtr,
																	 float fDopplerIntensity);

			public void updatePosition(TBVector Position) {
				// The struct is passed by value, matching the non-iOS declaration.
				TBSource_updatePosition(rawPtr, Position);
			}

			[DllImport(DLL_NAME)]
			private static extern void TBSource_updatePosition(System.IntPtr rawPtr, TBVector Position);

			public static int getNumberOfSources() {
				// Static count call that needs no handle, like its non-iOS counterpart.
				return TBSource_getNumberOfSources();
			}

			[DllImport(DLL_NAME)]
			private static extern int TBSource_getNumberOfSources();

			public void toggleAutoDetectRoom(int bToggle) {
				TBSource_toggleAutoDetectRoom(rawPtr, bToggle);
			}

			[DllImport(DLL_NAME)]
			private static extern void TBSource_toggleAutoDetectRoom(System.IntPtr rawPtr, int bToggle);

			public void assignRoom(int iRoomId) {
				TBSource_assignRoom(rawPtr, iRoomId);
			}

			[DllImport(DLL_NAME)]
			private static extern void TBSource_assignRoom(System.IntPtr rawPtr, int iRoomId);

			public void setRoomPannerType(MIVEFENPannerType ePannerType) {
				TBSource_setRoomPannerType(rawPtr, ePannerType);
			}

			[DllImport(DLL_NAME)]
			private static extern void TBSource_setRoomPannerType(System.IntPtr rawPtr, MIVEFENPannerType ePannerType);

			public void setSourcePannerType(MIVEFENPannerType ePannerType) {
				TBSource_setSourcePannerType(rawPtr, ePannerType);
			}

			[DllImport(DLL_NAME)]
			private static extern void TBSource_setSourcePannerType(System.IntPtr rawPtr, MIVEFENPannerType ePannerType);

			public void setSourceAttenuationMode(MIVEFEN_ATTEN_MODE eAttenMode) {
				TBSource_setSourceAttenuationMode(rawPtr, eAttenMode);
			}

			[DllImport(DLL_NAME)]
			private static extern void TBSource_setSourceAttenuationMode(System.IntPtr rawPtr, MIVEFEN_ATTEN_MODE eAttenMode);


			public void setCustomRolloffGain(float fRolloffGain) {
				TBSource_setCustomRolloffGain(rawPtr, fRolloffGain);
			}

			[DllImport(DLL_NAME)]
			private static extern void TBSource_setCustomRolloffGain(System.IntPtr rawPtr, float fRolloffGain);

			public int getAssignedRoomId() {
				return TBSource_getAssignedRoomId(rawPtr);
			}

			[DllImport(DLL_NAME)]
			private static extern int TBSource_getAssignedRoomId(System.IntPtr rawPtr);

			public int getAutoDetectRoomId() {
				return TBSource_getAutoDetectRoomId(rawPtr);
			}

			[DllImport(DLL_NAME)]
			private static extern int TBSource_getAutoDetectRoomId(System.IntPtr rawPtr);
			
			/// <summary>
			/// In Unity, "__Internal" makes `DllImport` resolve symbols linked into the app binary
			/// itself instead of loading a separate library by name.
			/// </summary>
			private const string DLL_NAME = "__Internal";
			/// <summary>
			/// Handle from `TBSource_new`, passed to every instance call on this binding.
			/// </summary>
			private System.IntPtr rawPtr;
		}
	}
}
