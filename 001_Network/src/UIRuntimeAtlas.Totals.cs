using UnityEngine;

public abstract partial class UIRuntimeAtlas
{
	/// <summary>
	/// Defragments every runtime atlas of the scene; without _Force each only drops what it can
	/// spare.
	/// </summary>
	public static void DefragmentateAtlases(bool _Force = true)
	{
		foreach (UIRuntimeAtlas atlas in FindObjectsOfType<UIRuntimeAtlas>())
		{
			atlas.Defragmentation(_Force);
		}
	}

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
