// Stand-in for the Unity engine: scenes. Scenes are not written: loading one clears the scene's objects
// (all but those kept with DontDestroyOnLoad) and leaves it empty.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal static readonly Scene s_DontDestroyOnLoad = new Scene("DontDestroyOnLoad", -1);

        readonly string m_Name;
        readonly int m_BuildIndex;

        internal Scene(string name, int buildIndex) { m_Name = name; m_BuildIndex = buildIndex; }

        public string name { get { return m_Name; } }
        public string path { get { return m_Name == null ? null : "Assets/Scenes/" + m_Name + ".unity"; } }
        public int buildIndex { get { return m_BuildIndex; } }
        public bool isLoaded { get { return m_Name != null; } }
        public bool IsValid() { return m_Name != null; }
        public int rootCount { get { return GetRootGameObjects().Length; } }

        /// <summary>
        /// Every loaded scene answers the same roots here, since objects belong to no particular
        /// scene.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            bool dontDestroy = m_BuildIndex == -1 && m_Name == "DontDestroyOnLoad";
            if (m_Name == null) return new GameObject[0];
            return Engine.s_GameObjects.FindAll(go => (object)go.transform.parent == null && go.m_DontDestroyOnLoad == dontDestroy).ToArray();
        }

        public static bool operator ==(Scene lhs, Scene rhs) { return lhs.m_Name == rhs.m_Name; }
        public static bool operator !=(Scene lhs, Scene rhs) { return lhs.m_Name != rhs.m_Name; }
        public override bool Equals(object other) { return other is Scene && (Scene)other == this; }
        public override int GetHashCode() { return m_Name == null ? 0 : m_Name.GetHashCode(); }
    }

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public static class SceneManager
    {
        static Scene s_Active = new Scene("Main", 0);
        static readonly List<Scene> s_Loaded = new List<Scene> { s_Active };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount { get { return s_Loaded.Count; } }

        public static Scene GetActiveScene() { return s_Active; }
        public static bool SetActiveScene(Scene scene)
        {
            if (!s_Loaded.Contains(scene)) return false;
            Scene old = s_Active;
            s_Active = scene;
            if (activeSceneChanged != null) activeSceneChanged(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) { return s_Loaded[index]; }
        public static Scene GetSceneByName(string name)
        {
            foreach (Scene s in s_Loaded) if (s.name == name) return s;
            return new Scene();
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        /// <summary>
        /// The scene's build index becomes the loaded-scene count, not sceneBuildIndex.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { LoadScene("Scene" + sceneBuildIndex, LoadSceneMode.Single); }
        /// <summary>
        /// Takes effect before returning, with events fired at once; Unity finishes the load in the
        /// next frame.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Scene scene = new Scene(sceneName, s_Loaded.Count);
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Engine.s_GameObjects.ToArray())
                {
                    if (!go.m_Destroyed && (object)go.transform.parent == null && !go.m_DontDestroyOnLoad) Object.DestroyImmediate(go);
                }
                foreach (Scene old in s_Loaded.ToArray())
                {
                    if (sceneUnloaded != null) sceneUnloaded(old);
                }
                s_Loaded.Clear();
            }
            s_Loaded.Add(scene);
            if (mode == LoadSceneMode.Single) SetActiveScene(scene);
            if (sceneLoaded != null) sceneLoaded(scene, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        /// <summary>
        /// Completes before returning; Unity's operation runs over later frames.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            LoadScene(sceneName, mode);
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        /// <summary>
        /// Only drops the scene from the list; its objects stay, whereas Unity destroys them.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Scene scene = GetSceneByName(sceneName);
            if (scene.IsValid())
            {
                s_Loaded.Remove(scene);
                if (sceneUnloaded != null) sceneUnloaded(scene);
            }
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        // Moves the source scene's objects into the destination scene; objects of any loaded scene share one list here.
        public static void MergeScenes(Scene sourceScene, Scene destinationScene) { s_Loaded.Remove(sourceScene); }
    }
}
