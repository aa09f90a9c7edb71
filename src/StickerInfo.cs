/// <summary>
/// Immutable sticker record with an ID, preview and URL; INVALID_STICKER_ID supplies -1 as the
/// invalid ID value.
/// </summary>
public class StickerInfo {
	public StickerInfo(long _ID, string _Preview, string _Url) {
		ID = _ID;
		Preview = _Preview;
		Url = _Url;
	}

	public long ID { get; private set; }

	public string Preview { get; private set; }

	public string Url { get; private set; }

	public const long INVALID_STICKER_ID = -1;
}
