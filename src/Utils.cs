/*
 * Helpers for the 3Dception wrappers: one copies a Unity vector into the native vector type, and
 * two turn native result enums into readable text for log messages, falling back to an unknown
 * label for any value they don't list.
 */
namespace LanroTix
{
    public class Utils
    {
        // Converts Unity3D vectors to 3Dception vectors
        public static TBVector convertVector(UnityEngine.Vector3 vector)
        {
            // Filled field by field, so x, y and z carry over unchanged with no scaling or axis
            // swap.
            TBVector v;
            v.x = vector.x;
            v.y = vector.y;
            v.z = vector.z;
            return v;
        }

        // A function to output the return code result to a string
        // This is used with the debug.log
        public static string TBErrorCodeToString(TBErrorCode ErrorCodeMsg)
        {
            // Every path through the switch assigns ret, including the default branch, so this
            // initial value only marks the fallback.
            string ret = "Unknown TBErrorCode";

            switch (ErrorCodeMsg)
            {
                case TBErrorCode.MIVEFEN_E_SUCCESS:
                    ret = "MIVEFEN_E_SUCCESS";
                    break;
                case TBErrorCode.MIVEFEN_E_FAIL:
                    ret = "MIVEFEN_E_FAIL";
                    break;
                case TBErrorCode.MIVEFEN_E_NO_NEON:
                    ret = "MIVEFEN_E_NO_NEON";
                    break;
                case TBErrorCode.MIVEFEN_E_ENGINE_NOT_INIT:
                    // The not-initialised and already-initialised cases add a hint, since this
                    // text ends up in the error MIVEFEN_Ins logs when its source fails to
                    // initialise.
                    ret = "MIVEFEN_E_ENGINE_NOT_INIT. 3Dception isn't initialised. Have you added the 3Dception Initialise component?";
                    break;
                case TBErrorCode.MIVEFEN_E_ALREADY_INIT:
                    ret = "MIVEFEN_E_ALREADY_INIT. 3Dception already initialised.";
                    break;
                case TBErrorCode.MIVEFEN_E_SOURCE_LIMIT:
                    ret = "MIVEFEN_E_SOURCE_LIMIT";
                    break;
                default:
                    ret = "Unknown TBErrorCode";
                    break;
            }
            return ret;
        }

        // A function to output the licence
        // This is used with the debug.log
        public static string TBLicenceCheckToString(TBLicenceCheck licenceCheckMsg)
        {
            string ret = "Unknown TBLicenceCheck";

            switch (licenceCheckMsg)
            {
                case TBLicenceCheck.MIVEFEN_E_LICENSE_VALID:
                    ret = "MIVEFEN_E_LICENSE_VALID";
                    break;
                case TBLicenceCheck.MIVEFEN_E_LICENSE_INVALID:
                    ret = "MIVEFEN_E_LICENSE_INVALID";
                    break;
                case TBLicenceCheck.MIVEFEN_E_LICENSE_TIMEOUT:
                    ret = "MIVEFEN_E_LICENSE_TIMEOUT";
                    break;
                case TBLicenceCheck.MIVEFEN_E_LICENSE_NONCOMM_VALID:
                    ret = "MIVEFEN_E_LICENSE_NONCOMM_VALID";
                    break;
                case TBLicenceCheck.MIVEFEN_E_LICENSE_NONCOMM:
                    // Validity results come back as their enum names, while the licence tiers here
                    // and below return short display names instead.
                    ret = "Non-commercial";
                    break;
                case TBLicenceCheck.MIVEFEN_E_LICENSE_BASIC:
                    ret = "Basic";
                    break;
                case TBLicenceCheck.MIVEFEN_E_LICENSE_PRO:
                    ret = "Pro";
                    break;
                case TBLicenceCheck.MIVEFEN_E_LICENSE_EVAL:
                    ret = "Eval";
                    break;
                default:
                    ret = "Unknown TBLicenceCheck";
                    break;
            }
            return ret;
        }
    }
}
