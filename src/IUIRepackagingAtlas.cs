/// <summary>
/// Creates a rectangle packer of a given width and height from a source packer.
/// </summary>
public interface IUIRepackagingAtlas
{
	RectanglePacker CrtRectanglePacker(int _Width, int _Height, RectanglePacker _SourcePacker);
}
