/*
 * Declares loading a resource file from a path, a named resource or a web request, along with
 * validation, saving and cache preparation.
 */
using UnityEngine;

namespace ResourceFiles
{
    // Common interface of different resource files.
    public interface IResourceFile
    {
        void Validate();
        void Load(string _Path);
        bool LoadResource(string _Name, ref UISuffixSet _SuffixSet);
        bool LoadWeb(HttpManager.Request _Request);
        void Save(string _Path);
        bool PrepareForCache(UISuffixSet _SuffixSet);
    }
}
