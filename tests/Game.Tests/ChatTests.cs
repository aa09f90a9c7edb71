using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The table chat's jobs: a typed line sent with the send button, and a seated hold'em table
    /// receiving lines, stickers and gifts through EventSink and the gift shop's BUY.
    /// </summary>
    [Collection("Engine")]
    public class ChatTests
    {
        #region Sending

        /// <summary>
        /// A 1024x768 screen with the UI camera and a screen-sized root group (one UI unit a pixel).
        /// </summary>
        static UINode CreateScreen()
        {
            Engine.Reset();
            Engine.ScreenWidth = 1024;
            Engine.ScreenHeight = 768;

            var camera = new GameObject("UICamera");
            camera.AddComponent<Camera>();
            camera.AddComponent<UICamera>().Init(true, 1024, 768, new RectOffs(0f, 0f, 0f, 0f));

            var textManager = new GameObject("TextManager");
            textManager.SetActive(false);
            textManager.AddComponent<TextManager>().LineBreakRules = new[] { new TextAsset("rules\n)\n(\n") };
            textManager.SetActive(true);

            UIRender.Instance.Init();
            UINode root = UINode.Create(null, "root", new Rect(0f, 0f, 1024f, 768f));
            UIRender.RegisterGroup(root, new Rect(0f, 0f, 1024f, 768f), UIPriority.Normal);
            return root;
        }

        /// <summary>The input script's tap on the middle of a node (screen y runs up, UI y down).</summary>
        static string Tap(UINode _Node)
        {
            Rect rect = _Node.RectInWCS;
            return "tap " + (int)rect.center.x + " " + (768 - (int)rect.center.y);
        }

        [Fact]
        public void SendButtonSendsTheTypedLineAndEmptiesTheField()
        {
            UINode root = CreateScreen();
            var sent = new List<string>();
            UIMessageTextField field = UIMessageTextField.Create(root, "text_field", new Rect(100f, 600f, 800f, 60f), string.Empty, 120, "chat_send_button", sent.Add);
            UIButton sendButton = null;
            foreach (UIButton button in field.GetComponentsInChildren<UIButton>(true))
                if (button.gameObject.name == "send_button")
                    sendButton = button;

            // Empty and blank lines send nothing; a typed line goes out as typed.
            Engine.SetInputScript(new[] {
                Tap(sendButton), "wait 0.2",
                Tap(field.TextField), "wait 0.2", "type    ", "wait 0.2", Tap(sendButton), "wait 0.2",
                Tap(field.TextField), "wait 0.2", "type nice hand & gg!", "wait 0.2", Tap(sendButton), "wait 0.2" });
            Engine.Run(120);

            Assert.Equal(new[] { "nice hand & gg!" }, sent);
            Assert.Equal(string.Empty, field.Text);
        }

        #endregion
    }
}
