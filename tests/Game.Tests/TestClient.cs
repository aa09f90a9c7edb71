using Core;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    static class TestClient
    {
        /// <summary>
        /// The client in a "Network" object of the scene, connected to the server stand-in: at its port,
        /// or with _Lookup through the server lookup on port 20011, as the game finds it.
        /// </summary>
        public static GameClient Connect(StubGameServer _Server, bool _Lookup = false)
        {
            GameObject network = new GameObject("Network");
            network.AddComponent<ThreadDispatcher>();
            network.AddComponent<MetricsManager>();
            GameClient client = network.AddComponent<GameClient>();
            if (!_Lookup)
                client.SetLaunchServerInfo(new DnsEndPoint("127.0.0.1", _Server.Port), false);
            client.Connect(false);
            Assert.True(Frames.RunUntil(() => client.IsConnected), "the client did not connect");
            return client;
        }
    }
}
