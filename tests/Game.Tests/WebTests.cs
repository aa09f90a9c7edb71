/*
 * Runs the game's web paths against StubGameServer. A client connects through the server lookup
 * and gets the example folder's remote config, remote config numbers are parsed under a
 * comma-decimal culture, and a downloaded bundle must come from the cache once the server is gone.
 * The tests share engine and static state, so each resets the engine, and Dispose closes whatever
 * client and server a test created.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Core;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The game's web side: the server stand-in serving the example folder, the client finding
    /// its server through the lookup on port 20011, an asset bundle downloaded through the cache.
    /// </summary>
    [Collection("Engine")]
    public class WebTests : IDisposable
    {
        StubGameServer m_Server;
        GameClient m_Client;

        /// <summary>
        /// xUnit calls this after each test, and either field may still be null, since the culture
        /// test creates neither and a test can fail before creating them.
        /// </summary>
        public void Dispose()
        {
            if (m_Client != null) m_Client.Disconnect(false);
            if (m_Server != null) m_Server.Dispose();
            Engine.Reset();
        }

        /// <summary>
        /// Walks up from the test binaries' folder to the first ancestor that holds
        /// stubs/GameServer/example.www, so the folder is found wherever the build output sits;
        /// reaching the root without finding one throws.
        /// </summary>
        static string ExampleFolder()
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string folder = Path.Combine(dir.FullName, "stubs", "GameServer", "example.www");
                if (Directory.Exists(folder)) return folder;
            }
            throw new DirectoryNotFoundException("stubs/GameServer/example.www");
        }

        [Fact]
        public void The_remote_config_of_the_folder_comes_with_the_server_lookup_and_is_applied()
        {
            Engine.Reset();
            m_Server = new StubGameServer(ServerScript.Parse("")) { WebRoot = ExampleFolder() };
            m_Server.Start(0, StubGameServer.DEFAULT_CM_PORT);
            // No launch server info is set on the client, so, as in TestClient.Connect with
            // _Lookup, it must find the server through the lookup, which is what brings the
            // folder's remote config.
            GameObject scene = new GameObject("Network");
            scene.AddComponent<ThreadDispatcher>();
            scene.AddComponent<MetricsManager>();
            m_Client = scene.AddComponent<GameClient>();
            m_Client.Connect(false);

            // Polls for up to 10 seconds, stepping the engine each round so the scene's components
            // get their updates, with a 2 ms sleep between rounds.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!m_Client.IsConnected && DateTime.Now < end)
            {
                Engine.Step();
                Thread.Sleep(2);
            }
            Assert.True(m_Client.IsConnected, "the client did not connect");
            // The example's rc_settings.php sets the store's reload to 300 s (60 s by default).
            Assert.Equal(300, RemoteConfig.StoreReloadDuration);
        }

        [Fact]
        public void A_fractional_remote_config_value_reads_the_same_where_the_decimal_separator_is_a_comma()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // German culture writes 2.5 as 2,5, so parsing that follows the current culture could
            // misread the JSON number.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                RemoteConfig.Update((Dictionary<string, object>)MiniJSON.Deserialize("{\"rc_ads_return_time\":2.5}"));
                Assert.Equal(2.5f, RemoteConfig.AdsReturnTime);
            }
            finally
            {
                // Restores the culture and sets rc_ads_return_time back to 10.0, so the static
                // RemoteConfig does not carry 2.5 into other tests.
                CultureInfo.CurrentCulture = culture;
                RemoteConfig.Update(new Dictionary<string, object> { { "rc_ads_return_time", 10.0 } });
            }
        }

        [Fact]
        public void A_web_bundle_is_downloaded_into_the_cache_and_is_read_from_there_the_next_time()
        {
            Engine.Reset();
            // Clearing the cache forces the first pass to download; the three-byte file is served
            // only by the web side, which StartWeb starts on its own.
            Caching.ClearCache();
            string www = Directory.CreateDirectory(Path.Combine(Engine.PersistentDataPath, "www")).FullName;
            File.WriteAllBytes(Path.Combine(www, "blackjack.scene.unity3d"), new byte[] { 1, 2, 3 });
            m_Server = new StubGameServer(ServerScript.Parse("")) { WebRoot = www };
            m_Server.StartWeb(0);
            Hash128 hash = Hash128.Parse("0123456789abcdef0123456789abcdef");
            MonoBehaviour loader = new GameObject("Loader").AddComponent<ThreadDispatcher>();

            // As BundleManager hands a web bundle on: its URL, hash and file; it asks the cache by file and hash.
            for (int i = 0; i < 2; i++)
            {
                // Reset on each pass so the wait below sees only this pass's callback.
                HttpManager.Request request = null;
                loader.StartCoroutine(HttpManager.DownloadCoroutine("Request bundle", "http://127.0.0.1:" + m_Server.HttpPort + "/blackjack.scene.unity3d", hash, "blackjack.scene.unity3d", null, null, _Request => request = _Request, false));
                Assert.True(Frames.RunUntil(() => request != null), "no answer");
                Assert.NotNull(request.AssetBundle);
                // The cache is asked by file name and hash, the same pair handed to
                // DownloadCoroutine, so the second pass can be answered from it.
                Assert.True(Caching.IsVersionCached("blackjack.scene.unity3d", hash));
                // The next time the web side is gone: the bundle comes from the cache.
                m_Server.Dispose();
            }
        }
    }
}
