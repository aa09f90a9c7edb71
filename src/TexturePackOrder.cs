using System;

/// <summary>
/// A loaded texture waiting to be packed into a runtime atlas as the sprite Img. MaxSize caps the
/// packed width in pixels (int.MaxValue keeps the texture's own size).
/// </summary>
public class TexturePackOrder
{
	public TexturePackOrder(string _Name, ResourceManager.TexturePtr _Texture, UIAtlasRect _Img, int _MaxSize)
	{
		Name = _Name;
		Texture = _Texture;
		Img = _Img;
		MaxSize = _MaxSize;
	}

	public string Name { get; private set; }
	public ResourceManager.TexturePtr Texture { get; private set; }
	public UIAtlasRect Img { get; private set; }
	public int MaxSize { get; private set; }
}
