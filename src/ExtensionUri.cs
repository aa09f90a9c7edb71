using System;
using System.Text;

public static class ExtensionUri
{
	/// <summary>
	/// The pairs of the URI's query.
	/// </summary>
	public static UrlTools.HttpValueCollection GetValues(this Uri _Uri)
	{
		UrlTools.HttpValueCollection values = new UrlTools.HttpValueCollection();
		UrlTools.HttpUtility.ParseQueryString(_Uri.Query, Encoding.UTF8, values);
		return values;
	}
}
