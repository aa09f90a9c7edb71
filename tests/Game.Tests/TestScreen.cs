using UnityEngine;

namespace Game.Tests
{
    static class TestScreen
    {
        /// <summary>
        /// A 1024x768 screen with the UI camera, the text manager with its line-break rules and a
        /// screen-sized root group (one UI unit a pixel).
        /// </summary>
        public static UINode Create(string _LineBreakRules = "rules\n)\n(\n")
        {
            Engine.Reset();
            Engine.ScreenWidth = 1024;
            Engine.ScreenHeight = 768;

            var camera = new GameObject("UICamera");
            camera.AddComponent<Camera>();
            camera.AddComponent<UICamera>().Init(true, 1024, 768, new RectOffs(0f, 0f, 0f, 0f));

            var textManager = new GameObject("TextManager");
            textManager.SetActive(false);
            textManager.AddComponent<TextManager>().LineBreakRules = new[] { new TextAsset(_LineBreakRules) };
            textManager.SetActive(true);

            UIRender.Instance.Init();
            UINode root = UINode.Create(null, "root", new Rect(0f, 0f, 1024f, 768f));
            UIRender.RegisterGroup(root, new Rect(0f, 0f, 1024f, 768f), UIPriority.Normal);
            return root;
        }
    }
}
