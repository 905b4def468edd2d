using UnityEngine;

//Yz
namespace LanroTix
{
    /// <summary>
    /// Hands each YZ block to the native array. The same buffer serves as output, and that rendered
    /// stereo is what this source plays.
    /// </summary>
    public class MIVEFEN_AmbiFilterYZ : MonoBehaviour
    {

        TBAmbiArray ArrayCore;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
        // Called upon audio buffer read
        void OnAudioFilterRead(float[] data, int channels)
        {
            lock (MIVEFEN_AmbiArray.audioLock)
            if (ArrayCore != null)
            {
                // Input and output share one array, so the native call overwrites the YZ samples
                // in place.
                ArrayCore.processYz(data, data, (uint)data.Length);
            }
        }

        public void setAmbiCore(ref TBAmbiArray AmbiArray)
        {
            ArrayCore = AmbiArray;
        }
    }
}
