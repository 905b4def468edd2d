/*
 * Checks engine lifetime through MIVEFEN_Initialise and MIVEFEN_Destroy by reading what is logged
 * as components are added. It also covers world scaling, muting, and the version and licence
 * queries. Whether a new MIVEFEN_Source logs an error serves as the probe for whether the engine
 * is running.
 */
using LanroTix;
using UnityEngine;
using Xunit;

namespace LanroTix.Tests
{
    public class EngineTests
    {
        static string NewSource()
        {
            return Host.Logs(() => new GameObject().AddComponent<MIVEFEN_Source>());
        }

        static string NewInitialise()
        {
            return Host.Logs(() => new GameObject().AddComponent<MIVEFEN_Initialise>());
        }

        [Fact]
        public void InitialiseStartsTheEngineOnceAndEntersTheLicenceOnKeyedPlatforms()
        {
            // Starting from a destroyed engine makes the first initialise log nothing and the
            // second one warn.
            TBEngine.destroy();
            Assert.Equal("", NewInitialise());
            int live = TBSource.getNumberOfSources();
            Assert.DoesNotContain("Error", NewSource());
            Assert.Equal(live + 1, TBSource.getNumberOfSources());

            string again = NewInitialise();
            Assert.StartsWith("Warning: ", again);
            Assert.Contains("MIVEFEN_E_ALREADY_INIT", again);

            string keyed = "";
            // Under WindowsEditor, the licence refusal is logged in addition to the
            // already-initialised warning.
            Host.On(RuntimePlatform.WindowsEditor, () => keyed = NewInitialise());
            Assert.Contains("license unavailable (MIVEFEN_E_LICENSE_INVALID)", keyed);
            Assert.Contains("MIVEFEN_E_ALREADY_INIT", keyed);
        }

        [Fact]
        public void DestroyTearsDownTheEngineWhenDestroyOnSays()
        {
            Host.Listener();
            GameObject onQuit = new GameObject();
            onQuit.AddComponent<MIVEFEN_Destroy>();
            // By default only OnApplicationQuit tears the engine down, so OnDestroy must leave new
            // sources loadable.
            onQuit.SendMessage("OnDestroy");
            Assert.DoesNotContain("ENGINE_NOT_INIT", NewSource());
            onQuit.SendMessage("OnApplicationQuit");
            Assert.Contains("Error loading", NewSource());

            Host.Listener();
            MIVEFEN_Destroy onDestroy = new GameObject().AddComponent<MIVEFEN_Destroy>();
            // Once destroyOn is switched to OnDestroy, the two messages swap roles.
            onDestroy.destroyOn = MIVEFENDestroy.OnDestroy;
            onDestroy.gameObject.SendMessage("OnApplicationQuit");
            Assert.DoesNotContain("ENGINE_NOT_INIT", NewSource());
            onDestroy.gameObject.SendMessage("OnDestroy");
            Assert.Contains("(MIVEFEN_E_ENGINE_NOT_INIT.", NewSource());
        }

        static float HeardAt(float worldScale)
        {
            GameObject environment = new GameObject();
            // Inactive so that worldScale is set before the component wakes.
            environment.SetActive(false);
            environment.AddComponent<MIVEFEN_Environment>().worldScale = worldScale;
            environment.SetActive(true);
            GameObject source = new GameObject();
            source.AddComponent<MIVEFEN_Source>();
            // Returns the left sample of a full-scale block from a source ten units straight
            // ahead.
            return Host.Block(Host.Place(source, 0, 0, 10), 1, 1)[0];
        }

        [Fact]
        public void WorldScaleChangesTheDistanceSourcesAreHeardAt()
        {
            Host.Listener();
            try
            {
                Assert.True(HeardAt(0.1f) > HeardAt(1));
            }
            finally
            {
                // A fresh default environment resets the world scale for later tests, even when
                // the assertion fails.
                new GameObject().AddComponent<MIVEFEN_Environment>();
            }
        }

        [Fact]
        public void MuteItZeroesEveryBlock()
        {
            GameObject go = new GameObject();
            go.AddComponent<MIVEFEN_MuteIt>();
            Assert.All(Host.Block(go, 0.5f, -0.5f), sample => Assert.Equal(0, sample));
        }

        [Fact]
        public void EngineReportsItsVersionAndARefusedLicence()
        {
            string version = TBEngine.getVersionMajor() + "." + TBEngine.getVersionMinor() + "." + TBEngine.getVersionPatch();
            Assert.Equal(MIVEFEN_CONSTANTS.EXPECTED_CORE_VERSION, version);
            // Expects an eight-digit number beginning with 20. The hash must be non-empty and the
            // same on each call.
            Assert.Matches("^20[0-9]{6}$", TBEngine.getVersionDate().ToString());
            Assert.NotEmpty(TBEngine.getVersionHash());
            Assert.Equal(TBEngine.getVersionHash(), TBEngine.getVersionHash());
            Assert.Equal(TBLicenceCheck.MIVEFEN_E_LICENSE_INVALID, TBEngine.getLicenseStatus());
            Assert.Equal(TBLicenceCheck.MIVEFEN_E_LICENSE_INVALID, TBEngine.getLicenseType());
        }
    }
}
