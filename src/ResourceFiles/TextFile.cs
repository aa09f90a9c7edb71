/*
 * Keeps one text resource as a string, filled from a resources TextAsset, a web request's text or
 * a UTF-8 file, and written back as UTF-8 for the cache.
 */
using System.IO;
using System.Text;
using UnityEngine;

namespace ResourceFiles
{
	/// <summary>
	/// A text resource: a TextAsset of the resources, a downloaded text, or a cached file.
	/// </summary>
	public class TextFile : IResourceFile
	{
		public string Text { get; private set; }

		public void Validate()
		{
		}

		public void Load(string _Path)
		{
			Text = File.ReadAllText(_Path, Encoding.UTF8);
		}

		public bool LoadResource(string _Name, ref UISuffixSet _SuffixSet)
		{
			TextAsset asset = ResourceManager.Load<TextAsset>(_Name);
			Text = asset != null ? asset.text : null;
			return Text != null;
		}

		public bool LoadWeb(HttpManager.Request _Request)
		{
			Text = _Request != null ? _Request.Text : null;
			return Text != null;
		}

		public void Save(string _Path)
		{
			// A null text is saved as an empty file, which Load then reads back as an empty
			// string, not null.
			File.WriteAllText(_Path, Text ?? string.Empty, Encoding.UTF8);
		}

		public bool PrepareForCache(UISuffixSet _SuffixSet)
		{
			return Text != null;
		}
	}
}
