using UnityEngine;

//Wx
namespace LanroTix
{
    /// <summary>
    /// Feeds each WX audio block to the shared native array. It does nothing until setAmbiCore is
    /// called.
    /// </summary>
    public class MIVEFEN_AmbiFilterWX : MonoBehaviour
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
            if(ArrayCore != null)
            {
                // Length is the interleaved float count (frames × channels), not the frame count.
                ArrayCore.processWx(data, (uint) data.Length);
            }
        }

        public void setAmbiCore(ref TBAmbiArray AmbiArray)
        {
            ArrayCore = AmbiArray;
        }
    }
}
