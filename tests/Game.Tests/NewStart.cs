using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Tests that sign in through the start's scene: after each, the client disconnects, the server stops and the scene ends.</summary>
    public abstract class SignedInTests : IDisposable
    {
        protected StubGameServer m_Server;

        public void Dispose()
        {
            if (Core.GameClient.instance != null) Core.GameClient.instance.Disconnect(false);
            if (m_Server != null) m_Server.Dispose();
            Engine.Paced = false;
            Engine.Reset();
        }
    }

    /// <summary>
    /// Engine.Reset ends the last scene's objects, but the game's statics still hold them: the
    /// managers its static constructors make once a process, the account, the UI camera and the screen groups.
    /// A test that loads the first scene again first puts these as a new start has them.
    /// </summary>
    static class NewStart
    {
        /// <summary>
        /// The start's scene on the start's screen, with a profile that signs in by itself as a first
        /// start has, against the server stand-in answering by the script; the commands it gets are listed.
        /// The saved settings, if given, are put in the player's prefs before the start.
        /// </summary>
        public static StubGameServer SignIn(string _Script, List<string> _Commands, Action _SavedSettings = null)
        {
            Engine.Reset();
            if (_SavedSettings != null) _SavedSettings();
            Engine.ScreenWidth = 1280;
            Engine.ScreenHeight = 720;
            Account.AutoLogin = true;
            var server = new StubGameServer(ServerScript.Parse(_Script));
            server.CommandReceived += _Command => { lock (_Commands) _Commands.Add(_Command); };
            server.Start(0, StubGameServer.DEFAULT_CM_PORT);
            Prepare();
            typeof(Program).GetMethod("LoadScene", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Engine.Paced = true;
            Assert.True(Frames.RunUntil(() => Account.instance != null && Account.instance.Status == AccountStatus.Logged && TableManager.Instance != null, 30), "not signed in");
            return server;
        }

        public static void Prepare()
        {
            // The UI camera is found again in the new scene, and the screen layout starts with no groups.
            typeof(UICamera).GetField("m_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            ((IDictionary)typeof(UIRender).GetField("m_Layouts", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            // The account is made on first use, signed out: one left signed in by the last scene would let a
            // test act before the new scene's sign-in has run.
            typeof(Account).GetField("m_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            // The achievements are made at the sign-in, after the scene's event manager has started to hear the pushes.
            typeof(AchievementManager).GetField("m_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);

            foreach (Type type in typeof(Print).Assembly.GetTypes())
            {
                byte[] il = type.TypeInitializer == null || type.IsGenericTypeDefinition ? null : type.TypeInitializer.GetMethodBody().GetILAsByteArray();
                for (int i = 0; il != null && i + 4 < il.Length; i++)
                {
                    // A call (0x28) of PluginUtility.CreateSinglton<T>() in the static constructor: once it
                    // has run, its manager is made again as it makes it, unless one is alive.
                    MethodBase called = null;
                    try { called = il[i] == 0x28 ? type.Module.ResolveMethod(BitConverter.ToInt32(il, i + 1)) : null; } catch (ArgumentException) { }
                    if (called == null || called.DeclaringType != typeof(PluginUtility) || called.Name != "CreateSinglton" || called.GetParameters().Length > 0) continue;
                    Type made = called.GetGenericArguments()[0];
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    if (UnityEngine.Object.FindObjectsOfType(made).Length > 0) break;
                    object singleton = called.Invoke(null, null);
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        if (!field.IsInitOnly && field.FieldType.IsAssignableFrom(made) && field.GetValue(null) as UnityEngine.Object == null)
                            field.SetValue(null, singleton);
                    break;
                }
            }
        }
    }
}
