// Stand-in for the Unity engine: asset bundles, Caching and Hash128. No bundle format is read: a bundle loaded
// from an existing file holds no assets, so LoadAsset answers null; a missing file gives no bundle, as in Unity.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        AssetBundle() { }

        public bool isStreamedSceneAssetBundle { get { return false; } }

        public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null; }
        /// <summary>
        /// The crc is ignored; Unity gives no bundle when the checksum does not match.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc) { return LoadFromFile(path); }
        /// <summary>
        /// Any non-empty bytes give an empty bundle; Unity gives null for data that is not a
        /// bundle.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary) { return binary != null && binary.Length > 0 ? new AssetBundle() : null; }
        /// <summary>
        /// The request is already complete when returned, with no frame passing; in Unity it
        /// finishes on a later frame.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
            request.Complete();
            return request;
        }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest { assetBundle = LoadFromMemory(binary) };
            request.Complete();
            return request;
        }

        public bool Contains(string name) { return false; }
        public string[] GetAllAssetNames() { return new string[0]; }
        public string[] GetAllScenePaths() { return new string[0]; }
        public Object LoadAsset(string name) { return null; }
        public Object LoadAsset(string name, Type type) { return null; }
        public T LoadAsset<T>(string name) where T : Object { return null; }
        public Object[] LoadAllAssets() { return new Object[0]; }
        public T[] LoadAllAssets<T>() where T : Object { return new T[0]; }
        public AssetBundleRequest LoadAssetAsync(string name)
        {
            AssetBundleRequest request = new AssetBundleRequest();
            request.Complete();
            return request;
        }
        public void Unload(bool unloadAllLoadedObjects) { m_Destroyed = true; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get { return null; } }
        public Object[] allAssets { get { return new Object[0]; } }
    }

    [Serializable]
    public struct Hash128 : IEquatable<Hash128>
    {
        ulong m_U64_0;
        ulong m_U64_1;

        public Hash128(ulong u64_0, ulong u64_1) { m_U64_0 = u64_0; m_U64_1 = u64_1; }

        public bool isValid { get { return m_U64_0 != 0 || m_U64_1 != 0; } }

        public static Hash128 Parse(string hashString)
        {
            string hex = (hashString ?? string.Empty).Trim();
            if (hex.Length > 32) hex = hex.Substring(0, 32);
            hex = hex.PadRight(32, '0');
            ulong a, b;
            if (!ulong.TryParse(hex.Substring(0, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out a)) a = 0;
            if (!ulong.TryParse(hex.Substring(16, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b)) b = 0;
            return new Hash128(a, b);
        }

        public override string ToString() { return m_U64_0.ToString("x16") + m_U64_1.ToString("x16"); }
        public bool Equals(Hash128 other) { return m_U64_0 == other.m_U64_0 && m_U64_1 == other.m_U64_1; }
        public override bool Equals(object obj) { return obj is Hash128 && Equals((Hash128)obj); }
        public override int GetHashCode() { return m_U64_0.GetHashCode() ^ m_U64_1.GetHashCode(); }
        public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
    }

    // A bundle's name and version in the cache.
    public struct CachedAssetBundle
    {
        public CachedAssetBundle(string name, Hash128 hash) { this.name = name; this.hash = hash; }

        public string name { get; set; }
        public Hash128 hash { get; set; }
    }

    // A cache folder under Application.persistentDataPath; a version is cached when <name>/<hash> is there.
    public struct Cache
    {
        internal string m_Path;

        public string path { get { return m_Path; } }
        public bool valid { get { return m_Path != null; } }
        public bool ready { get { return true; } }
        public bool readOnly { get { return false; } }
        public long maximumAvailableStorageSpace { get; set; }
        public long spaceOccupied
        {
            get
            {
                long total = 0;
                if (Directory.Exists(m_Path)) foreach (string f in Directory.GetFiles(m_Path, "*", SearchOption.AllDirectories)) total += new FileInfo(f).Length;
                return total;
            }
        }
        public long spaceFree { get { return Math.Max(0, maximumAvailableStorageSpace - spaceOccupied); } }
        /// <summary>
        /// Always reports success and deletes the whole folder; Unity's returns false while cached
        /// bundles are in use.
        /// </summary>
        public bool ClearCache()
        {
            if (Directory.Exists(m_Path)) Directory.Delete(m_Path, true);
            Directory.CreateDirectory(m_Path);
            return true;
        }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }

        public static Cache defaultCache
        {
            get
            {
                string path = Path.Combine(Engine.PersistentDataPath, "UnityCache");
                Directory.CreateDirectory(path);
                return new Cache { m_Path = path, maximumAvailableStorageSpace = 4L * 1024 * 1024 * 1024 };
            }
        }

        public static bool IsVersionCached(string url, Hash128 hash)
        {
            string name = Path.GetFileName(new Uri(url, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(url).AbsolutePath : url);
            return Directory.Exists(VersionFolder(name, hash));
        }

        // The folder of a bundle's version in the cache.
        internal static string VersionFolder(string name, Hash128 hash)
        {
            return Path.Combine(defaultCache.path, name, hash.ToString());
        }

        public static bool ClearCache() { return defaultCache.ClearCache(); }
    }
}
