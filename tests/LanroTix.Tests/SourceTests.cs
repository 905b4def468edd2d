/*
 * Checks what MIVEFEN_Source and MIVEFEN_Filter do to blocks and to their AudioSource. This covers
 * panning by position, rolloff modes, muting past the maximum distance, channel selection,
 * playback control and freeing the native source. Host.Place moves the object and sends Update
 * before each Host.Block, so every block reflects the last position.
 */
using System;
using LanroTix;
using UnityEngine;
using Xunit;

namespace LanroTix.Tests
{
    public class SourceTests
    {
        /// <summary>
        /// About 0.7071, the per-channel gain expected for a source straight ahead at one unit; two
        /// channels at this gain carry equal power, since 0.5 + 0.5 = 1.
        /// </summary>
        static readonly float Centre = (float)Math.Sqrt(0.5);

        static GameObject NewSource()
        {
            GameObject go = new GameObject();
            go.AddComponent<MIVEFEN_Source>();
            return go;
        }

        [Fact]
        public void ListenerSendsItsPoseEachUpdateUnlessGatedInTheEditor()
        {
            GameObject listener = Host.Listener();
            // At x 5 the source is on the listener's right, so the right sample must exceed the
            // left.
            GameObject source = Host.Place(NewSource(), 5, 0, 0);
            float[] block = Host.Block(source, 1, 1);
            Assert.True(block[1] > block[0]);
            Assert.True(MIVEFEN_GlobalListener.isEnabled);
            Assert.Equal("mivefen_null", MIVEFEN_GlobalListener.nullAudio.name);

            Host.On(RuntimePlatform.WindowsEditor, () =>
            {
                // A second listener made under WindowsEditor only warns. Its 90 degree pose is
                // never sent, so the panning and euler.y stay as before.
                GameObject gated = new GameObject();
                gated.transform.rotation = Quaternion.Euler(0, 90, 0);
                Assert.Contains("Warning: ", Host.Logs(() => gated.AddComponent<MIVEFEN_GlobalListener>()));
                gated.SendMessage("Update");
            });
            block = Host.Block(source, 1, 1);
            Assert.True(block[1] > block[0]);
            Assert.Equal(0, MIVEFEN_GlobalListener.euler.y);

            // With the stub's turn, 90 degrees about y swings +z onto +x, which puts the source
            // dead ahead, so both channels come out equal.
            listener.transform.rotation = Quaternion.Euler(0, 90, 0);
            listener.SendMessage("Update");
            block = Host.Block(source, 1, 1);
            Assert.Equal(block[0], block[1], 4);
            Assert.Equal(90, MIVEFEN_GlobalListener.euler.y);
        }

        [Fact]
        public void SourceIsPannedAndAttenuatedByWhereItStands()
        {
            Host.Listener();
            GameObject source = NewSource();
            float[] left = Host.Block(Host.Place(source, -2, 0, 0), 1, 1);
            float[] right = Host.Block(Host.Place(source, 5, 0, 0), 1, 1);
            Assert.True(left[0] > left[1]);
            Assert.True(right[1] > right[0]);
            // The left point is 2 units away and the right one 5, so the left block must be louder
            // in total.
            Assert.True(left[0] + left[1] > right[0] + right[1]);
        }

        [Fact]
        public void AttenuationModeChoosesTheRolloff()
        {
            Host.Listener();
            GameObject go = Host.Place(NewSource(), 0, 0, 6);
            MIVEFEN_Source source = go.GetComponent<MIVEFEN_Source>();
            source.maximumDistance = 11;
            // At 6 units the default mode gives Centre/6. Linear with a maximum of 11 gives half
            // of Centre, and Custom applies the 0.25 gain as given.
            Assert.Equal(Centre / 6, Host.Block(go, 1, 1)[0], 4);
            source.attenuationMode = MIVEFENAttenMode.Linear;
            Assert.Equal(Centre * 0.5f, Host.Block(go, 1, 1)[0], 4);
            source.attenuationMode = MIVEFENAttenMode.Custom;
            source.customAttenuationGain = 0.25f;
            Assert.Equal(Centre * 0.25f, Host.Block(go, 1, 1)[0], 4);
        }

        [Fact]
        public void BeyondMaximumDistanceAMutingSourceIsSilentAndBypassesReverb()
        {
            Host.Listener();
            GameObject go = new GameObject();
            // Held inactive so that the distance, mute and reverb settings are in place when the
            // component wakes.
            go.SetActive(false);
            MIVEFEN_Source source = go.AddComponent<MIVEFEN_Source>();
            source.maximumDistance = 10;
            source.maxDistanceMute = true;
            source.reverbToggle = true;
            go.SetActive(true);
            AudioSource audio = go.GetComponent<AudioSource>();

            // 20 is past the maximum of 10, so the block is all zeros and reverb zones are
            // bypassed; at 5, both revert.
            Assert.All(Host.Block(Host.Place(go, 0, 0, 20), 1, 1), sample => Assert.Equal(0, sample));
            Assert.True(audio.bypassReverbZones);
            Assert.True(Host.Block(Host.Place(go, 0, 0, 5), 1, 1)[0] > 0);
            Assert.False(audio.bypassReverbZones);
        }

        [Fact]
        public void SourceProcessesTheSelectedChannel()
        {
            Host.Listener();
            GameObject go = new GameObject();
            go.SetActive(false);
            MIVEFEN_Source source = go.AddComponent<MIVEFEN_Source>();
            source.selectChannel = MIVEFENChannel.Right;
            go.SetActive(true);
            Host.Place(go, 0, 0, 1);
            // At one unit the output is Centre times the input, so the right channel's 1 comes
            // back as Centre, and the mixdown of 0 and 1 as Centre/2.
            Assert.Equal(Centre, Host.Block(go, 0, 1)[0], 4);

            source.selectChannelUI = 2;
            Assert.Equal(MIVEFENChannel.StereoMixdown, source.selectChannel);
            Assert.Equal(Centre / 2, Host.Block(go, 0, 1)[0], 4);

            source.selectChannel = MIVEFENChannel.Center;
            float[] surround = new float[6 * 64];
            for (int i = 0; i < surround.Length; i++)
                surround[i] = i % 6 == 3 ? 1 : 0.5f;
            go.SendMessage("OnAudioFilterRead", surround, 6);
            Assert.Equal(Centre, surround[0], 4);
            Assert.Equal(Centre, surround[1], 4);
            Assert.Equal(new float[4], surround[2..6]);
        }

        [Fact]
        public void SourceControlsItsAudioSourceAndFreesItsNativeSource()
        {
            Host.Listener();
            int live = TBSource.getNumberOfSources();
            GameObject go = NewSource();
            MIVEFEN_Source source = go.GetComponent<MIVEFEN_Source>();
            AudioSource audio = go.GetComponent<AudioSource>();
            Assert.Equal(live + 1, TBSource.getNumberOfSources());
            Assert.True(audio.isPlaying);

            // OnDisable stops the AudioSource, and OnEnable starts it again.
            go.SendMessage("OnDisable");
            Assert.False(audio.isPlaying);
            go.SendMessage("OnEnable");
            Assert.True(source.isPlaying);

            // A null clip is replaced by the shared nullAudio clip rather than left null.
            source.clip = null;
            Assert.NotNull(audio.clip);
            Assert.Same(MIVEFEN_GlobalListener.nullAudio, audio.clip);

            // OnDestroy frees the native source, taking the count back to where it was.
            go.SendMessage("OnDestroy");
            Assert.Equal(live, TBSource.getNumberOfSources());
        }

        [Fact]
        public void FilterKeepsItsAudioSourceTwoDimensionalAndSpatialisesIt()
        {
            Host.Listener();
            GameObject go = new GameObject();
            AudioSource audio = go.AddComponent<AudioSource>();
            MIVEFEN_Filter filter = go.AddComponent<MIVEFEN_Filter>();
            audio.spatialBlend = 1;
            audio.dopplerLevel = 1;
            audio.spread = 90;
            audio.rolloffMode = AudioRolloffMode.Linear;
            audio.maxDistance = 50;
            // The Update sent by Place overrides all five settings made just before it.
            Host.Place(go, 5, 0, 0);
            Assert.Equal(0, audio.spatialBlend);
            Assert.Equal(0, audio.dopplerLevel);
            Assert.Equal(0, audio.spread);
            Assert.Equal(AudioRolloffMode.Custom, audio.rolloffMode);
            Assert.Equal(100000, audio.maxDistance);

            float[] far = Host.Block(go, 1, 1);
            Assert.True(far[1] > far[0]);
            // Raising minimumDistance to 10 while the source is 5 away is expected to make it
            // louder.
            filter.minimumDistance = 10;
            Assert.True(Host.Block(go, 1, 1)[1] > far[1]);

            GameObject room = new GameObject();
            int id = room.AddComponent<MIVEFEN_RoomProperties>().GetInstanceID();
            // Assigning the room object sets the native room id at once, without waiting for a
            // FixedUpdate.
            filter.erRoomObject = room;
            Assert.Equal(id, Host.Native(filter).getAssignedRoomId());
        }
    }
}
