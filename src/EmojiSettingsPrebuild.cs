using System.Collections.Generic;

/// <summary>
/// The emoji table UIString reads: a code point, or a pair packed as first + (second &lt;&lt; 32),
/// to the emoji's picture name under Resources/Emoji (its code in lower-case hex). It covers the
/// pictographs of the supplementary plane, each also followed by the emoji presentation selector.
/// </summary>
public static class EmojiSettingsPrebuild
{
	private const long VARIATION_SELECTOR_EMOJI = 0xFE0F;

	private static readonly int[][] RANGES = new int[][]
	{
		new int[] { 0x1F300, 0x1F5FF },	// symbols and pictographs
		new int[] { 0x1F600, 0x1F64F },	// emoticons
		new int[] { 0x1F680, 0x1F6FF },	// transport and map
		new int[] { 0x1F900, 0x1F9FF },	// supplemental symbols and pictographs
	};

	public static Dictionary<long, string> EmojiStyle { get; private set; }

	static EmojiSettingsPrebuild()
	{
		EmojiStyle = new Dictionary<long, string>();

		foreach (int[] range in RANGES)
		{
			for (int code = range[0]; code <= range[1]; code++)
			{
				string name = code.ToString("x");
				EmojiStyle[code] = name;
				EmojiStyle[code + (VARIATION_SELECTOR_EMOJI << 32)] = name;
			}
		}
	}
}
