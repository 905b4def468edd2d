/*
 * Zeroes every sample passing through this object's audio filter, silencing its output.
 */
using UnityEngine;

namespace LanroTix
{
  // ----------------------------------------------------------------------
	public class MIVEFEN_MuteIt : MonoBehaviour 
	{

      void OnAudioFilterRead(float[] data, int channels)
      {
          System.Array.Clear(data, 0, data.Length);
      }
      
  };
};
