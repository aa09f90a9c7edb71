using System;
using System.Net;
using System.Text;

namespace UrlTools
{
	/// <summary>
	/// Query-string helpers for URLs.
	/// </summary>
	public static class HttpUtility
	{
		public static string UrlEncode(string _Value)
		{
			return Uri.EscapeDataString(_Value ?? string.Empty);
		}

		public static string UrlDecode(string _Value, Encoding _Encoding)
		{
			byte[] bytes = WebUtility.UrlDecodeToBytes(Encoding.UTF8.GetBytes(_Value ?? string.Empty), 0, Encoding.UTF8.GetByteCount(_Value ?? string.Empty));
			return (_Encoding ?? Encoding.UTF8).GetString(bytes);
		}

		/// <summary>
		/// Adds "name=value" to the URL's query (before any '#' fragment), escaped.
		/// </summary>
		public static string AddParam(string _Url, string _Name, string _Value)
		{
			string fragment = string.Empty;
			int hash = _Url.IndexOf('#');
			if (hash >= 0)
			{
				fragment = _Url.Substring(hash);
				_Url = _Url.Substring(0, hash);
			}

			string separator = _Url.IndexOf('?') < 0 ? "?" : (_Url.EndsWith("?") || _Url.EndsWith("&") ? string.Empty : "&");
			return _Url + separator + UrlEncode(_Name) + "=" + UrlEncode(_Value) + fragment;
		}

		/// <summary>
		/// Adds the pairs of a query string ("?a=1&amp;b=2", the '?' optional) to the collection; a
		/// part without '=' is a value with no name.
		/// </summary>
		public static void ParseQueryString(string _Query, Encoding _Encoding, HttpValueCollection _Result)
		{
			if (string.IsNullOrEmpty(_Query))
			{
				return;
			}

			string query = _Query[0] == '?' ? _Query.Substring(1) : _Query;
			foreach (string part in query.Split('&'))
			{
				if (part.Length == 0)
				{
					continue;
				}

				int equals = part.IndexOf('=');
				string name = equals < 0 ? null : UrlDecode(part.Substring(0, equals), _Encoding);
				string value = UrlDecode(equals < 0 ? part : part.Substring(equals + 1), _Encoding);
				_Result.Add(name, value);
			}
		}
	}
}
