using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The engine's answers the game's jobs rest on, through the game's own classes in the engine stand-in.
    /// </summary>
    [Collection("Engine")]
    public class EngineTests : IDisposable
    {
        public void Dispose()
        {
            Engine.Reset();
        }

        static void Tap(UINode _Node)
        {
            Rect rect = _Node.RectInWCS;
            Engine.SetInputScript(new[] { string.Format("tap {0} {1}", (int)rect.center.x, (int)(768f - rect.center.y)) });
            Engine.Run(20);
        }

        [Fact]
        public void ButtonsOfAPanelSwitchedOffAndOnAgainTakeTaps()
        {
            UINode root = TestScreen.Create();
            UINode panel = UINode.Create(root, "panel", new Rect(100f, 100f, 400f, 200f));
            int taps = 0;
            UIButton button = UIButton.Create(panel, "item", new Rect(20f, 20f, 200f, 60f), "ROULETTE", UIStyle.none, () => taps++);
            Engine.Run(2);

            // As the game selector hides its list and shows it again when opened.
            panel.gameObject.SetActive(false);
            Engine.Run(2);
            Tap(button);
            Assert.Equal(0, taps);

            panel.gameObject.SetActive(true);
            Engine.Run(2);
            Tap(button);
            Assert.Equal(1, taps);
        }
    
        [Fact]
        public void AnHttpReplyCarriesItsStatusToTheCaller()
        {
            Engine.Reset();
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            using (HttpListener web = new HttpListener())
            {
                web.Prefixes.Add("http://127.0.0.1:" + port + "/");
                web.Start();
                web.BeginGetContext(_Result =>
                {
                    HttpListenerContext context = web.EndGetContext(_Result);
                    byte[] body = System.Text.Encoding.ASCII.GetBytes("OK");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }, null);

                // As the support page sends a ticket and reads the answer.
                WWWForm form = new WWWForm();
                form.AddField("comment", "My chips did not arrive");
                HttpManager.Request reply = null;
                HttpManager.POST("support request", "http://127.0.0.1:" + port + "/client/form", form, _Request => reply = _Request);
                DateTime end = DateTime.Now.AddSeconds(10);
                while (reply == null && DateTime.Now < end)
                {
                    Engine.Step();
                    Thread.Sleep(2);
                }

                Assert.NotNull(reply);
                Assert.True(reply.IsSuccess);
                Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
                Assert.True(reply.CheckMagic);
                Assert.Equal("OK", reply.Text);
            }
        }
    
        [Fact]
        public void TheKeyboardRunsOnThePhonesJavaSideWithoutThrowing()
        {
            Engine.Reset();
            var exceptions = new System.Collections.Generic.List<string>();
            Application.LogCallback log = (_Condition, _Stack, _Type) => { if (_Type == LogType.Exception) exceptions.Add(_Condition); };
            Application.logMessageReceived += log;
            try
            {
                // As UIKeyboard builds its instance: Awake asks the activity for its keyboard, each
                // LateUpdate for the keyboard's screen rect.
                new GameObject("UIAndroidKeyboard").AddComponent<UIAndroidKeyboard>();
                Engine.Run(3);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            Assert.Empty(exceptions);
        }
    
        [Fact]
        public void TheFirstScenesUICameraSeesTheUI()
        {
            // The first scene as the start loads it, its UI camera set up as the game manager does.
            Engine.Reset();
            Engine.ScreenWidth = 1024;
            Engine.ScreenHeight = 768;
            Account.AutoLogin = false;
            typeof(Program).GetMethod("LoadScene", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
            GameObject.Find("UICamera").GetComponent<UICamera>().Init(true, 1024, 768, new RectOffs(0f, 0f, 0f, 0f));

            // A web image's sprite is loaded first while it is visible (UIWebImage, AbstractAtlasManager's
            // OnScreen priority): an avatar on the screen is, one moved off it is not.
            Assert.True(UICamera.IsVisible(new Bounds(new Vector3(132f, 132f, 0f), new Vector3(64f, 64f, 0f))));
            Assert.False(UICamera.IsVisible(new Bounds(new Vector3(-500f, 132f, 0f), new Vector3(64f, 64f, 0f))));
        }
    
        [Fact]
        public void ANodeScreenshotCompletesIntoTheCallersTexture()
        {
            // As the slots paytable and bonus windows take the shot they blur behind them: the window
            // shows once the capture calls back.
            UINode root = TestScreen.Create();
            Texture2D blur = new Texture2D(512, 384, TextureFormat.RGB24, false);
            Texture2D shot = null;
            ScreenshotManager.Instance.TakeNodeScreenshot(root, Vector2.zero, false, _Texture => shot = _Texture, blur);
            Engine.Run(2);

            Assert.Same(blur, shot);
            Assert.Equal(new[] { 512, 384 }, new[] { shot.width, shot.height });
        }

        [Fact]
        public void ATableLoaderAskedForAgainWhileFadingOutStaysForTheNewTable()
        {
            // The blurred table loader is built on the screen's shot: one table's load ends and,
            // while its loader fades out, the next table's load asks for it again.
            TestScreen.Create();
            IUISplash first = null, second = null;
            UIBlurredLoader.Factory.Instantiate("Loading", _Splash => first = _Splash);
            Assert.True(ChatTests.RunUntil(() => first != null));
            first.Destroy();
            Engine.Run(10);
            UIBlurredLoader.Factory.Instantiate("Loading", _Splash => second = _Splash);
            Engine.Run(150);

            Assert.NotNull(second);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIBlurredLoader>());
        }
    
        [Fact]
        public void AButtonThatDestroysItsOwnDialogTakesTheTapWithoutThrowing()
        {
            // As the sign-out dialog's button does: the account's logout destroys the dialog holder
            // at once while the tap is still being handed down the holder's children.
            UINode root = TestScreen.Create();
            UINode holder = UINode.Create(root, "DialogHolder", new Rect(0f, 0f, 1024f, 768f));
            UINode.Create(holder, "menu_bar", new Rect(0f, 0f, 1024f, 60f));
            UINode.Create(holder, "banner", new Rect(0f, 60f, 1024f, 60f));
            UINode dialog = UINode.Create(holder, "EXIT_FROM_GAME", new Rect(300f, 300f, 400f, 200f));
            int presses = 0;
            UIButton button = UIButton.Create(dialog, "button_0", new Rect(100f, 100f, 200f, 60f), "EXIT", UIStyle.none, () =>
            {
                presses++;
                UnityEngine.Object.DestroyImmediate(holder.gameObject);
            });
            Engine.Run(2);

            var exceptions = new System.Collections.Generic.List<string>();
            Application.LogCallback log = (_Condition, _Stack, _Type) => { if (_Type == LogType.Exception) exceptions.Add(_Condition); };
            Application.logMessageReceived += log;
            try
            {
                Tap(button);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }

            Assert.Equal(1, presses);
            Assert.True(holder == null);
            Assert.Empty(exceptions);
        }
    }
}
