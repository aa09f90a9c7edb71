using System;
using UrlTools;

/// <summary>
/// Equality uses only the final Url, case-insensitively; scale, hash and flags otherwise take no
/// part.
/// </summary>
public class ImageRequest : IEquatable<ImageRequest>
{
	/// <summary>
	/// Массивы суффиксов для различной плотности картинок.
	/// Например, для image.png: image_hd.png, image_qd.png
	/// </summary>
	// image_qd.png => double
	private const string QD_SUFFIX = "_qd";
	// image_hd.png => normal
	private const string HD_SUFFIX = "_hd";
	
	public int MaxWidth { get; private set; }
	public string DataHash { get; private set; }
	public string Url { get; private set; }
	public WebImageScale WebImageScale { get; private set; }
	public bool IgnoreProxy { get; private set; }
	public bool Temporary { get; private set; }
	/// <summary>
	/// Cache key is the suffixed Url with data_hash, so the same image at another scale or hash is
	/// a separate entry.
	/// </summary>
	public string ImageKey { get { return this.Url; } }

	public ImageRequest(string _Url, WebImageScale _WebImageScale, string _DataHash = null, int _MaxWidth = int.MaxValue, bool _IgnorePoroxy = false, bool _Temporary = false)
	{
		this.MaxWidth		= _MaxWidth;
		this.DataHash		= _DataHash;
		this.Url			= ToUrl(_Url, _WebImageScale, _DataHash);
		this.WebImageScale	= _WebImageScale;
		this.IgnoreProxy	= _IgnorePoroxy;
		this.Temporary		= _Temporary;
	}

	/// <summary>
	/// Сравнивает запросы по url без учета регистра.
	/// </summary>
	/// <param name="_Request">> The request.</param>
	/// <returns><c>true,</c> if the specified request equals, otherwise <c>false</c>.</returns>
	public bool Equals(ImageRequest _Request)
	{
		return _Request != null && this.Url.Equals(_Request.Url, StringComparison.OrdinalIgnoreCase);
	}

	public override string ToString()
	{
		string built = "{ ";
		built += "maxWidth: " + MaxWidth + ", ";
		built += "dataHash: " + DataHash + ", ";
		built += "url: " + Url + ", ";
		built += "definition: " + WebImageScale;
		built += "ignore proxy; " + this.IgnoreProxy;
		built += "temp: " + Temporary;
		built += " }";
		return  built;
	}
	
	/// <summary>
	/// Add suffix to last section of url
	/// </summary>
	/// <param name="_Path">Url</param>
	/// <param name="_Suffix">Suffix</param> 
	private void AddSuffix(ref string _Path, string _Suffix)
	{
		var ext = this.GetExtension(_Path);
		// Only matches a suffix directly before the extension; a match at index 0 is treated as
		// not found.
		var hasSuffix = _Path.IndexOf(_Suffix + ext,
			StringComparison.OrdinalIgnoreCase) > 0;
		
		if (hasSuffix) return;
		
		// First occurrence of the extension, e.g. for "…/a.png" the suffix goes before ".png" to
		// give "a_qd.png".
		var lastPos = _Path.IndexOf(ext, StringComparison.OrdinalIgnoreCase);
		
		if (lastPos > 0){
			_Path = _Path.Insert(lastPos, _Suffix);
		}
	}

	/// <summary>
	/// Remove suffix to last section of url
	/// </summary>
	/// <param name="_Path">Url</param>
	/// <param name="_Suffix">Suffix</param>
	private void RemoveSuffix(ref string _Path, string _Suffix)
	{
		var ext = this.GetExtension(_Path);
		var index = _Path.IndexOf(_Suffix + ext, StringComparison.OrdinalIgnoreCase);
		
		if (index > 0){
			_Path = _Path.Remove(index, _Suffix.Length);
		}
	}
	
	/// <summary>
	/// Get image extension from url, or return .png by default.
	/// </summary>
	/// <param name="_Url">Url</param>
	/// <returns>Return extension</returns>
	private string GetExtension(string _Url)
	{
		try {
			Uri uri = new Uri(_Url);
			// AbsolutePath excludes the query, so parameters do not affect the extension; relative
			// URLs throw and fall back to .png.
			var ext = System.IO.Path.GetExtension(uri.AbsolutePath);

			if (string.IsNullOrEmpty(ext)){
				ext = ".png";
			}

			return ext;
		} catch (Exception ex) {
			Print.LogError("Get extension exception: " + ex.Message +
				", url: " + _Url);

			return ".png";
		}
	}

	/// <summary>
	/// Convert src to webImage
	/// </summary>
	/// <param name="_Url">Url</param>
	/// <param name="_Scale">Scale</param>
	/// <param name="_DataHash">template data_hash</param>
	/// <returns>Return url</returns>
	private string ToUrl(string _Url, WebImageScale _Scale, string _DataHash)
	{
		var copy = _Url;

		// DOUBLE appends _qd, NORMAL swaps to _hd, HALF strips both; any other scale leaves the
		// URL unchanged.
		switch (_Scale)
		{
			// image_qd.png
			case WebImageScale.DOUBLE:
				RemoveSuffix(ref copy, HD_SUFFIX);
				AddSuffix(ref copy, QD_SUFFIX);
				break;
			// image_hd.png	
			case WebImageScale.NORMAL:
				RemoveSuffix(ref copy, QD_SUFFIX);
				AddSuffix(ref copy, HD_SUFFIX);
				break;
			// image.png	
			case WebImageScale.HALF:
				RemoveSuffix(ref copy, QD_SUFFIX);
				RemoveSuffix(ref copy, HD_SUFFIX);
				break;
		}

		// Added after the suffix work so the extension search runs on the path without the
		// data_hash parameter.
		if (!string.IsNullOrEmpty(_DataHash)){
			copy = HttpUtility.AddParam(copy, "data_hash", _DataHash);
		}

		return copy;
	}
}
