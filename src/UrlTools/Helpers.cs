/*
 * Shared shortcut to the invariant culture for culture-independent formatting and parsing.
 */
using System.Globalization;

namespace UrlTools
{
	internal class Helpers
	{
		public static readonly CultureInfo InvariantCulture = CultureInfo.InvariantCulture;
	}
}
