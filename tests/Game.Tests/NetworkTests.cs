/*
 * Tests two client network pieces on their own. One is an HTTP GET to the stub server's lookup
 * port, whose callback must come back on the thread that steps the engine. The other is
 * Compressor.Decompress on zlib, raw deflate and dictionary-flagged input.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using Core;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The parts of the client's connection that run without GameClient: the server lookup over
    /// raw HTTP and the inflating of "Z0" payloads.
    /// </summary>
    [Collection("Engine")]
    public class NetworkTests
    {
        [Fact]
        public void The_server_lookup_answers_the_game_servers_address_on_the_main_thread()
        {
            Engine.Reset();
            // The dispatcher is added before the request so that the reply can be handed to the
            // stepping thread, which the last assert checks.
            new GameObject("Network").AddComponent<ThreadDispatcher>();
            using (StubGameServer server = new StubGameServer(ServerScript.Parse("")))
            {
                server.Start(0, 0);
                HttpClient reply = null;
                int replyThread = -1;
                HttpClient.GET("resolve CM", "127.0.0.1", server.CMPort, "/poker?server=&json=1&", _Reply =>
                {
                    reply = _Reply;
                    replyThread = Thread.CurrentThread.ManagedThreadId;
                });

                // The loop waits up to ten seconds, stepping the engine so that dispatched
                // callbacks run; on timeout the reply stays null and NotNull fails.
                DateTime end = DateTime.Now.AddSeconds(10);
                while (reply == null && DateTime.Now < end)
                {
                    Engine.Step();
                    Thread.Sleep(2);
                }

                Assert.NotNull(reply);
                Assert.Null(reply.Error);
                Assert.Equal("{\"host\":\"127.0.0.1\",\"port\":" + server.Port + "}", reply.Text);
                Assert.Equal(Thread.CurrentThread.ManagedThreadId, replyThread);
            }
            Engine.Reset();
        }

        [Fact]
        public void Compressor_inflates_zlib_and_raw_deflate_and_refuses_a_preset_dictionary()
        {
            byte[] text = Encoding.UTF8.GetBytes("<R><R CODE=\"OK\"/><P>" + new string('x', 2000) + "</P></R>");

            MemoryStream zlib = new MemoryStream();
            zlib.Write(Encoding.ASCII.GetBytes("Z0"), 0, 2);
            // leaveOpen keeps the MemoryStream usable after disposing the zlib stream flushes its
            // trailer.
            using (ZLibStream stream = new ZLibStream(zlib, CompressionLevel.Optimal, true))
                stream.Write(text, 0, text.Length);
            byte[] packed = zlib.ToArray();
            // Offset 2 skips the Z0 prefix.
            Assert.Equal(text, Compressor.Decompress(packed, 2, packed.Length - 2));

            MemoryStream raw = new MemoryStream();
            using (DeflateStream stream = new DeflateStream(raw, CompressionLevel.Optimal, true))
                stream.Write(text, 0, text.Length);
            Assert.Equal(text, Compressor.Decompress(raw.ToArray(), 0, (int)raw.Length));

            // FDICT set in the header: 0x78 0x20 holds the zlib check (0x7820 % 31 == 0).
            packed[3] = 0x20;
            // A preset dictionary gives null rather than an exception.
            Assert.Null(Compressor.Decompress(packed, 2, packed.Length - 2));
        }
    }
}
