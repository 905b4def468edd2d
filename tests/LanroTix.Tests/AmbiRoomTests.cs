/*
 * Exercises MIVEFEN_AmbiArray through the stub host: the two child objects it builds with their
 * clips, and its refusal to build without an engine. Also checks that MIVEFEN_Source picks up the
 * MIVEFEN_RoomProperties box it stands in during the listener's FixedUpdate. Each test starts from
 * Host.Listener or destroys the engine, because one engine is shared by the whole process.
 */
using LanroTix;
using UnityEngine;
using Xunit;

namespace LanroTix.Tests
{
    public class AmbiRoomTests
    {
        [Fact]
        public void AmbiArrayRendersTheFieldAsTheListenerTurns()
        {
            GameObject listener = Host.Listener();
            GameObject go = new GameObject();
            // Kept inactive so that Awake and OnEnable wait until the clips and the loop flag are
            // set.
            go.SetActive(false);
            MIVEFEN_AmbiArray array = go.AddComponent<MIVEFEN_AmbiArray>();
            AudioClip wx = new AudioClip(), yz = new AudioClip();
            array.clipWX = wx;
            array.clipYZ = yz;
            array.loop = false;
            go.SetActive(true);

            GameObject wxChild = go.GetComponentInChildren<MIVEFEN_AmbiFilterWX>().gameObject;
            GameObject yzChild = go.GetComponentInChildren<MIVEFEN_AmbiFilterYZ>().gameObject;
            AudioSource wxSource = wxChild.GetComponent<AudioSource>(), yzSource = yzChild.GetComponent<AudioSource>();
            Assert.Same(wx, wxSource.clip);
            Assert.Same(yz, yzSource.clip);
            Assert.True(wxSource.isPlaying && yzSource.isPlaying);
            Assert.False(wxSource.loop || yzSource.loop);
            Assert.Equal(HideFlags.HideInHierarchy, wxChild.hideFlags);

            go.SendMessage("Update");
            Assert.All(Host.Block(wxChild, 1, 0.5f), sample => Assert.Equal(0, sample));
            // The YZ block goes in silent, yet 0.5 is expected on both channels. The WX block of 1
            // and 0.5 was sent first and came back cleared, so the two sends must stay in this
            // order.
            float[] front = Host.Block(yzChild, 0, 0);
            Assert.Equal(0.5f, front[0], 4);
            Assert.Equal(front[0], front[1], 4);

            // A 90 degree turn about y is sent by the listener's Update before the array's, and
            // should make the left channel the louder one.
            listener.transform.rotation = Quaternion.Euler(0, 90, 0);
            listener.SendMessage("Update");
            go.SendMessage("Update");
            Host.Block(wxChild, 1, 0.5f);
            float[] turned = Host.Block(yzChild, 0, 0);
            Assert.True(turned[0] > turned[1]);

            array.Stop();
            Assert.False(wxSource.isPlaying || yzSource.isPlaying);
            array.Play();
            Assert.True(wxSource.isPlaying && yzSource.isPlaying);
        }

        [Fact]
        public void AmbiArrayNeedsAnInitialisedEngine()
        {
            TBEngine.destroy();
            GameObject go = new GameObject();
            string logs = Host.Logs(() => go.AddComponent<MIVEFEN_AmbiArray>());
            // Restores an engine for the tests that follow; the logs were already captured before
            // this.
            Host.Listener();
            Assert.Contains("(MIVEFEN_E_ENGINE_NOT_INIT.", logs);
            Assert.Null(go.GetComponentInChildren<AudioSource>());
        }

        [Fact]
        public void SourceDetectsTheRoomItStandsIn()
        {
            GameObject listener = Host.Listener();
            listener.AddComponent<MIVEFEN_InitialiseRoomModelling>();
            GameObject room = new GameObject();
            room.transform.position = new Vector3(10, 0, 0);
            room.transform.localScale = new Vector3(4, 4, 4);
            int id = room.AddComponent<MIVEFEN_RoomProperties>().GetInstanceID();

            GameObject go = new GameObject();
            MIVEFEN_Source source = go.AddComponent<MIVEFEN_Source>();
            source.erRoomObject = room;
            Assert.Equal(id, Host.Native(go.GetComponent<MIVEFEN_Ins>()).getAssignedRoomId());

            // The box is centred on x 10 with a full size of 4, so x runs from 8 to 12. The point
            // (11, 1, -1) is inside it, while x 13 is outside and gives id 0.
            Host.Place(go, 11, 1, -1);
            listener.SendMessage("FixedUpdate");
            Assert.Equal(id, source.autoRoomId);
            Host.Place(go, 13, 0, 0);
            listener.SendMessage("FixedUpdate");
            Assert.Equal(0, source.autoRoomId);

            Host.Place(go, 10, 0, 0);
            room.SendMessage("OnDestroy");
            listener.SendMessage("FixedUpdate");
            Assert.Equal(0, source.autoRoomId);
        }
    }
}
