// Replacement for the Prime31 plug-ins' JSON helper: the toJson() extension the scripts call on
// dictionaries and lists, handing on to MiniJSON.
using System.Collections;

namespace Prime31
{
	public static class JsonExtensions
	{
		public static string toJson(this IDictionary _Dictionary)
		{
			return MiniJSON.Serialize(_Dictionary);
		}

		public static string toJson(this IList _List)
		{
			return MiniJSON.Serialize(_List);
		}
	}
}
