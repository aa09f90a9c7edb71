using UnityEngine;

public abstract partial class UIRuntimeAtlas
{
	/// <summary>
	/// Bytes held by this atlas's textures (four bytes a pixel).
	/// </summary>
	public long TotalAtlasSize
	{
		get
		{
			long total = 0;
			foreach (AtlasPage page in m_AtlasList)
			{
				Texture texture = page.Atlas.Texture;
				if (texture != null)
					total += (long)texture.width * texture.height * 4;
			}
			return total;
		}
	}
}
