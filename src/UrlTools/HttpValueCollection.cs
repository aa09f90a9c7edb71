using System;
using System.Collections.Specialized;
using System.Text;

namespace UrlTools
{
	/// <summary>
	/// The name and value pairs of a URL query; ToString writes them back as an escaped query
	/// string without the leading '?'.
	/// </summary>
	public class HttpValueCollection : NameValueCollection
	{
		public override string ToString()
		{
			StringBuilder result = new StringBuilder();
			foreach (string key in AllKeys)
			{
				string[] values = GetValues(key) ?? new string[] { string.Empty };
				foreach (string value in values)
				{
					if (result.Length > 0)
					{
						result.Append('&');
					}
					if (!string.IsNullOrEmpty(key))
					{
						result.Append(HttpUtility.UrlEncode(key)).Append('=');
					}
					result.Append(HttpUtility.UrlEncode(value ?? string.Empty));
				}
			}
			return result.ToString();
		}
	}
}
