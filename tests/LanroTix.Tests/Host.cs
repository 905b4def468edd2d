using System;
using System.IO;
using System.Reflection;
using LanroTix;
using UnityEngine;
using Xunit;

// The engine is process-wide: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanroTix.Tests
{
    /// <summary>
    /// The host's part in the tests: builds objects from the components and sends Unity's messages.
    /// </summary>
    static class Host
    {
        /// <summary>An initialised engine and a listener at the origin facing +z.</summary>
        public static GameObject Listener()
        {
            GameObject listener = new GameObject();
            listener.AddComponent<MIVEFEN_Initialise>();
            listener.AddComponent<MIVEFEN_GlobalListener>();
            listener.SendMessage("Update");
            return listener;
        }

        /// <summary>Moves the object and sends its Update.</summary>
        public static GameObject Place(GameObject go, float x, float y, float z)
        {
            go.transform.position = new Vector3(x, y, z);
            go.SendMessage("Update");
            return go;
        }

        /// <summary>A stereo block of constant frames through the object's OnAudioFilterRead.</summary>
        public static float[] Block(GameObject go, float left, float right)
        {
            float[] data = new float[2 * 256];
            for (int i = 0; i < data.Length; i += 2)
            {
                data[i] = left;
                data[i + 1] = right;
            }
            go.SendMessage("OnAudioFilterRead", data, 2);
            return data;
        }

        public static string Logs(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter logs = new StringWriter();
            Console.SetOut(logs);
            try { action(); }
            finally { Console.SetOut(console); }
            return logs.ToString();
        }

        public static void On(RuntimePlatform platform, Action action)
        {
            Application.platform = platform;
            try { action(); }
            finally { Application.platform = RuntimePlatform.LinuxPlayer; }
        }

        /// <summary>The native source that a component holds.</summary>
        public static TBSource Native(Component c)
        {
            return (TBSource)c.GetType().GetField("tbSource", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c);
        }
    }
}
