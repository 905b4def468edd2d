/*
 * Defines integer status codes, with zero meaning success, positive values reporting license or
 * already-initialized conditions, and negative values reporting failures.
 */
using UnityEngine;

namespace LanroTix
{
	public enum MIVEFENStatus
	{
		MIVEFEN_E_LICENSE_NONCOMM  =   7,
		MIVEFEN_E_LICENSE_BASIC    =   6,
		MIVEFEN_E_LICENSE_PRO      =   5,
		MIVEFEN_E_LICENSE_EVAL	   =   4,
		MIVEFEN_E_ALREADY_INIT	   =   3,
		MIVEFEN_E_LICENSE_NONCOMM_VALID = 2,
		MIVEFEN_E_LICENSE_VALID    =   1,
		MIVEFEN_E_SUCCESS          =   0,
		/// <summary>
		/// Every value from here down is negative and names a failure condition.
		/// </summary>
		MIVEFEN_E_FAIL             =  -1,
		MIVEFEN_E_NO_NEON		   =  -2,
		MIVEFEN_E_ENGINE_NOT_INIT  =  -3,
		MIVEFEN_E_LICENSE_INVALID  =  -4,
		MIVEFEN_E_LICENSE_TIMEOUT  =  -5,
		MIVEFEN_E_SOURCE_LIMIT	   =  -6,
	}
}
