// Stand-in for the Unity engine: Resources, loading assets from the files under Engine.ResourcesRoot.
// <path>.txt|.xml|.json|.bytes|.csv is a TextAsset; <path>.json is also a ScriptableObject of the asked type
// holding its fields; a <path>.json naming its "$type" is a prefab, material, mesh or ScriptableObject (see AssetFile);
// <path>.png|.jpg is a Texture2D (or a Sprite over it). Anything else is null, as Unity answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };
        static readonly string[] s_ImageExtensions = { ".png", ".jpg", ".jpeg" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string basePath = Path.Combine(Engine.ResourcesRoot, path.Replace('\\', '/').TrimStart('/'));
            foreach (string file in Candidates(basePath))
            {
                Object asset = LoadFile(file, systemTypeInstance);
                if ((object)asset != null) return asset;
            }
            return null;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o); }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> result = new List<Object>();
            string dir = Path.Combine(Engine.ResourcesRoot, (path ?? string.Empty).Replace('\\', '/').Trim('/'));
            if (Directory.Exists(dir))
            {
                List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
                foreach (string file in files)
                {
                    Object asset = LoadFile(file, systemTypeInstance);
                    if ((object)asset != null) result.Add(asset);
                }
            }
            else
            {
                Object single = Load(path, systemTypeInstance);
                if ((object)single != null) result.Add(single);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Does nothing; Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        /// <summary>
        /// Completes at once without unloading anything; Unity unloads unreferenced assets
        /// asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        static IEnumerable<string> Candidates(string basePath)
        {
            string dir = Path.GetDirectoryName(basePath);
            string name = Path.GetFileName(basePath);
            if (!Directory.Exists(dir)) yield break;
            foreach (string file in Directory.GetFiles(dir, name + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(file) == name) yield return file;
            }
        }

        static Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            Object asset = null;
            if (ext == ".json")
            {
                asset = LoadAssetFile(file, type, name);
                if ((object)asset != null) return asset;
            }
            if (Array.IndexOf(s_ImageExtensions, ext) >= 0)
            {
                if (type.IsAssignableFrom(typeof(Texture2D)))
                {
                    Texture2D tex = new Texture2D(2, 2);
                    tex.LoadImage(File.ReadAllBytes(file));
                    asset = tex;
                }
                else if (type == typeof(Sprite))
                {
                    Texture2D tex = new Texture2D(2, 2);
                    tex.LoadImage(File.ReadAllBytes(file));
                    tex.name = name;
                    asset = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                }
            }
            else if (ext == ".json" && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                asset = so;
            }
            else if (Array.IndexOf(s_TextExtensions, ext) >= 0 && type.IsAssignableFrom(typeof(TextAsset)))
            {
                asset = new TextAsset(File.ReadAllBytes(file));
            }
            if ((object)asset != null) asset.name = name;
            return asset;
        }

        // An asset file of the asked type; a prefab asked for by a component type answers its root's component.
        static Object LoadAssetFile(string file, Type type, string name)
        {
            if (type.IsAssignableFrom(typeof(TextAsset)) && type != typeof(Object)) return null;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                Type described = AssetFile.DescribedType(doc.RootElement);
                if (described == null) return null;
                bool component = described == typeof(GameObject) && typeof(Component).IsAssignableFrom(type);
                if (!type.IsAssignableFrom(described) && !component) return null;
                Object asset = AssetFile.Build(doc.RootElement, described, name);
                if (!(asset is GameObject)) asset.name = name;
                return component ? ((GameObject)asset).GetComponent(type) : asset;
            }
        }
    }
}
