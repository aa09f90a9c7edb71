namespace ResourceFiles
{
	/// <summary>
	/// Makes the file object that loads and caches a resource of a type.
	/// </summary>
	public static class ResourceFile
	{
		public static IResourceFile CreateFileByType(ResourceFileType _Type)
		{
			switch (_Type)
			{
				case ResourceFileType.Texture:
					return new TextureFile();
				case ResourceFileType.Text:
					return new TextFile();
				default:
					return null;
			}
		}
	}
}
