using System;
using System.IO;
using UnityEngine;

namespace ResourceFiles
{
	/// <summary>
	/// A texture resource: from the resources under its name with the best suffix there is (down
	/// the suffix set's fallbacks), from downloaded PNG or JPEG bytes, or from the cache. The cache
	/// file keeps the size, format and raw pixels.
	/// </summary>
	public class TextureFile : IResourceFile
	{
		private Texture2D m_Texture;

		public ResourceManager.TexturePtr Texture { get; private set; }

		/// <summary>
		/// The suffixes of the file that was found.
		/// </summary>
		public UISuffixSet SuffixFallback { get; private set; }

		/// <summary>
		/// Makes a usable texture handle again, after the last one was destroyed.
		/// </summary>
		public void Validate()
		{
			if (m_Texture != null && (Texture == null || Texture.Ptr == null))
			{
				Texture = new ResourceManager.TexturePtr(m_Texture, ResourceManager.TexturePtr.DestroyCallback);
			}
		}

		public void Load(string _Path)
		{
			using (BinaryReader reader = new BinaryReader(File.OpenRead(_Path)))
			{
				SuffixFallback = new UISuffixSet((UISuffix)reader.ReadByte());
				int width = reader.ReadInt32();
				int height = reader.ReadInt32();
				TextureFormat format = (TextureFormat)reader.ReadInt32();
				byte[] data = reader.ReadBytes(reader.ReadInt32());

				m_Texture = new Texture2D(width, height, format, false);
				m_Texture.LoadRawTextureData(data);
				m_Texture.Apply();
			}
			Texture = new ResourceManager.TexturePtr(m_Texture, ResourceManager.TexturePtr.DestroyCallback);
		}

		public bool LoadResource(string _Name, ref UISuffixSet _SuffixSet)
		{
			foreach (UISuffixSet suffix in _SuffixSet.DowngradedVersionsForSprites())
			{
				Texture2D texture = ResourceManager.Load<Texture2D>(_Name + suffix.ToString());
				if (texture != null)
				{
					m_Texture = texture;
					SuffixFallback = suffix;
					_SuffixSet = suffix;
					Texture = new ResourceManager.TexturePtr(texture, ResourceManager.TexturePtr.UnloadCallback);
					return true;
				}
			}
			return false;
		}

		public bool LoadWeb(HttpManager.Request _Request)
		{
			if (_Request == null || _Request.Bytes == null || _Request.Bytes.Length == 0)
			{
				return false;
			}

			Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
			if (!texture.LoadImage(_Request.Bytes))
			{
				UnityEngine.Object.Destroy(texture);
				return false;
			}

			m_Texture = texture;
			SuffixFallback = UISuffixSet.None;
			Texture = new ResourceManager.TexturePtr(texture, ResourceManager.TexturePtr.DestroyCallback);
			return true;
		}

		public void Save(string _Path)
		{
			byte[] data = m_Texture.GetRawTextureData();
			using (BinaryWriter writer = new BinaryWriter(File.Create(_Path)))
			{
				writer.Write((byte)SuffixFallback.Set);
				writer.Write(m_Texture.width);
				writer.Write(m_Texture.height);
				writer.Write((int)m_Texture.format);
				writer.Write(data.Length);
				writer.Write(data);
			}
		}

		/// <summary>
		/// Only readable textures can be written to the cache.
		/// </summary>
		public bool PrepareForCache(UISuffixSet _SuffixSet)
		{
			SuffixFallback = _SuffixSet;
			return m_Texture != null && m_Texture.isReadable;
		}
	}
}
