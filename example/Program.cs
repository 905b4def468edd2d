// The start: does the host's part that Unity plays. It builds a scene from the components, sends
// Unity's messages frame by frame and hands the playing sources blocks of a test tone, as the
// mixer would.
using System;
using UnityEngine;

namespace LanroTix
{
    public static class Program
    {
        const int Frames = 1024;

        public static void Main()
        {
            // In script execution order: the engine first, the listener last.
            GameObject listener = new GameObject();
            listener.AddComponent<MIVEFEN_Initialise>();
            listener.AddComponent<MIVEFEN_Environment>();
            listener.AddComponent<MIVEFEN_InitialiseRoomModelling>();
            listener.AddComponent<MIVEFEN_GlobalListener>();
            listener.AddComponent<MIVEFEN_Destroy>();

            GameObject room = new GameObject();
            room.transform.position = new Vector3(2, 0, 2);
            room.transform.localScale = new Vector3(4, 4, 4);
            room.AddComponent<MIVEFEN_RoomProperties>();

            GameObject sourceObject = new GameObject();
            MIVEFEN_Source source = sourceObject.AddComponent<MIVEFEN_Source>();
            source.loop = true;

            GameObject ambi = new GameObject();
            ambi.AddComponent<MIVEFEN_AmbiArray>();
            GameObject ambiYz = ambi.GetComponentInChildren<MIVEFEN_AmbiFilterYZ>().gameObject;

            GameObject[] scene = { listener, room, sourceObject, ambi };
            for (int frame = 0; frame < 5; frame++)
            {
                // From the listener's left to its right, two units ahead.
                sourceObject.transform.position = new Vector3(-4 + 2 * frame, 0, 2);
                foreach (GameObject go in scene)
                    go.SendMessage("Update");
                foreach (GameObject go in scene)
                    go.SendMessage("FixedUpdate");

                float[] sourceBlock = null, ambiBlock = null;
                foreach (AudioSource audio in UnityEngine.Object.FindObjectsOfType<AudioSource>())
                {
                    if (!audio.isPlaying)
                        continue;
                    float[] block = Tone(frame);
                    audio.gameObject.SendMessage("OnAudioFilterRead", block, 2);
                    if (audio.gameObject == sourceObject) sourceBlock = block;
                    if (audio.gameObject == ambiYz) ambiBlock = block;
                }

                Vector3 position = sourceObject.transform.position;
                Console.WriteLine("frame {0}: source ({1}, {2}, {3}) left {4:F3} right {5:F3} autoRoomId {6}; ambi left {7:F3} right {8:F3}",
                    frame, position.x, position.y, position.z, Level(sourceBlock, 0), Level(sourceBlock, 1),
                    source.autoRoomId, Level(ambiBlock, 0), Level(ambiBlock, 1));
            }

            foreach (GameObject go in scene)
                go.SendMessage("OnApplicationQuit");
            foreach (GameObject go in scene)
                go.SendMessage("OnDestroy");
            Console.WriteLine("live sources: {0}", TBSource.getNumberOfSources());
        }

        /// <summary>A 440 Hz stereo block at the output rate, continuing from the last frame.</summary>
        static float[] Tone(int frame)
        {
            float[] block = new float[2 * Frames];
            for (int i = 0; i < Frames; i++)
                block[2 * i] = block[2 * i + 1] = (float)Math.Sin(2 * Math.PI * 440 * (frame * Frames + i) / AudioSettings.outputSampleRate);
            return block;
        }

        /// <summary>The RMS level of one channel of a stereo block.</summary>
        static double Level(float[] block, int channel)
        {
            double sum = 0;
            for (int i = channel; i < block.Length; i += 2)
                sum += block[i] * block[i];
            return Math.Sqrt(sum / Frames);
        }
    }
}
