using UnityEngine;
using System.Runtime.InteropServices;

namespace LanroTix
{
	/// <summary>
	/// Chooses which Unity callback tears down the engine.
	/// </summary>
	public enum MIVEFENDestroy
	{
		OnDestroy,
		OnApplicationQuit
	};

	public static class MIVEFEN_CONSTANTS
    {
	    public const string VERSION_NUMBER = "1.1.2";
	    /// <summary>
	    /// Numeric tag compared with the native side; its meaning is set by the native library.
	    /// </summary>
	    public const int CHECK_VALUE = 9;
	    /// <summary>
	    /// Must match the version string the native core reports, or the two sides are treated as
	    /// mismatched.
	    /// </summary>
	    public const string EXPECTED_CORE_VERSION = "1.1.2";
    }

	public enum MIVEFEN_HEAD_SIZE {
		SMALL,
		AVERAGE,
		LARGE
	};

	/// <summary>
	/// Values mirror the native return codes, so the numbers must not be renumbered. Positive
	/// values are informational, and negative values are failures.
	/// </summary>
	public enum TBErrorCode {
		MIVEFEN_E_ALREADY_INIT = 1,
		MIVEFEN_E_SUCCESS = 0,
		MIVEFEN_E_FAIL = -1,
		MIVEFEN_E_NO_NEON = -2,
		MIVEFEN_E_ENGINE_NOT_INIT = -3,
		MIVEFEN_E_SOURCE_LIMIT = -4,
		MIVEFEN_E_BAD_PTR = -5,
		MIVEFEN_E_BAD_DATA = -6,
		MIVEFEN_E_NOT_INITIALISED = -7
	};

	/// <summary>
	/// Numeric values follow the native licence states. Declaration order does not match numeric
	/// order.
	/// </summary>
	public enum TBLicenceCheck
	{
		MIVEFEN_E_LICENSE_EVAL = 2,
		MIVEFEN_E_LICENSE_BASIC = 4,
		MIVEFEN_E_LICENSE_PRO = 3,
		MIVEFEN_E_LICENSE_NONCOMM_VALID = 1,
		MIVEFEN_E_LICENSE_NONCOMM = 5,
		MIVEFEN_E_LICENSE_VALID = 0,
		MIVEFEN_E_LICENSE_INVALID = -1,
		MIVEFEN_E_LICENSE_TIMEOUT = -2
	};

	/// <summary>
	/// Passed by value to the native engine, so the layout must stay x, y, z.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct TBVector {
		public float x;
		public float y;
		public float z;
	};

	/// <summary>
	/// A room's settings as the native room manager takes them.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct TBRoomProperties {
		public TBRoomPresets preset;
	};

	public enum MIVEFEN_HRTF {
		HRTF_1,
		HRTF_2,
		HRTF_3
	};

	/// <summary>
	/// Inspector-facing choice, numbered 0 upward. It is a separate enum from the native
	/// MIVEFEN_ATTEN_MODE bit values.
	/// </summary>
	public enum MIVEFENAttenMode {
		Logarithmic = 0,
		Linear,
		Custom
	};

	/// <summary>
	/// Power-of-two values, matching the native flags passed to setSourceAttenuationMode.
	/// </summary>
	public enum MIVEFEN_ATTEN_MODE {
		LOGARITHMIC = 1,
		LINEAR = 4,
		DISABLE = 8,
		CUSTOM = 16,
		COMPENSATE = 32
	};

	public enum MIVEFENPannerType {
		HRTF,
		APPROXIMATE,
		STEREO
	};

	public enum TBRoomPresets
	{
		Custom = 0,
		Default = 1,
		Glass,
		ConcreteRoom,
		RecordingStudio,
		LivingRoom,
		Outdoor
	};

	/// <summary>
	/// Numbering skips 2, and StereoMixdown is 100. The values are passed to native code unchanged,
	/// so they must keep these numbers.
	/// </summary>
	public enum MIVEFENChannel {
		Left = 0,
		Right = 1,
		Center = 3,
		LeftSurround = 4,
		RightSurround = 5,
		RearSurround = 6,
		Sub = 7,
		StereoMixdown = 100
	}
}
