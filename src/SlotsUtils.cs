/*
 * Static helpers for the slots screens: symbol alphabets per slots type with their item and style
 * names, localized bonus and free-spin texts, table and bonus-strip layout sizes, pay-line
 * geometry and line colours. Pay-line paths start at ParseOffsets, which gives one row offset per
 * column, and end in a GetPoints overload; the padded overload builds cell rects through GetRects
 * and links their edges. GetItemTypes chains GetSlotsSymbols and GetItemStyleName, so style names
 * come out in alphabet order.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SlotsUtils
{
	public const string HIGH_SYMBOLS = "ABCDE";
	public const string LOW_SYMBOLS = "abcde";

	public const char WILD_SYMBOL = '*';
	public const char SCATTER_SYMBOL = '#';
	public const char JACKPOT_SYMBOL = '&';
	public const char JACKPOT_INACTIVE_SYMBOL = '!';

	public const char BONUS_1_SYMBOL = '$';
	public const char BONUS_2_SYMBOL = '%';
	public const char BONUS_3_SYMBOL = '@';

	public const string FOUR_OF_A_KIND_FX = "four_of_a_kind_fx";
	public const string FIVE_OF_A_KIND_FX = "five_of_a_kind_fx";
	public const string BIG_WIN_FX = "big_win_fx";
	public const string HUGE_WIN_FX = "huge_win_fx";
	public const string SUPER_WIN_FX = "super_win_fx";

	public const int MAX_TABLES_COUNT = 3;
	/// <summary>
	/// Nominal width of one table: 250 units when AppConfig.IS_HD is set, 330 otherwise.
	/// </summary>
	public static float BaseTableWidth { get { return AppConfig.IS_HD ? 250 : 330; } }
	/// <summary>
	/// The table count is forced odd, to 1 or 3 (0 and 2 both become 1). The viewport is then split
	/// into those tables plus two side margins. Each margin is 0.65 of a table when the leftover
	/// room per side is at least half a table, and 0.35 otherwise. At width 800 and base 330:
	/// c=2.42, tp goes from 2 to 1, leftover per side is 0.71, so 0.65 is picked, the divisor is
	/// 2.3 and the width is about 347.8.
	/// </summary>
	public static float TableWidth { get { float W = UICamera.viewPort.width; float c = W / BaseTableWidth; int tp = Mathf.Min(MAX_TABLES_COUNT, (int)c); tp = tp % 2 == 0 ? Mathf.Max(1, tp - 1) : tp; float f0 = (c - tp) / 2; float f = f0 >= 0.5f ? 0.65f : 0.35f; c = Mathf.Min(tp, (int)c) + f * 2; return W / c; } }
	/// <summary>
	/// Repeats the TableWidth calculation and returns one side margin, the width times the chosen
	/// fraction: at width 800 and base 330 that is 347.8*0.65, about 226.
	/// </summary>
	public static float TablePadding { get { float W = UICamera.viewPort.width; float c = W / BaseTableWidth; int tp = Mathf.Min(MAX_TABLES_COUNT, (int)c); tp = tp % 2 == 0 ? Mathf.Max(1, tp - 1) : tp; float f0 = (c - tp) / 2; float f = f0 >= 0.5f ? 0.65f : 0.35f; c = Mathf.Min(tp, (int)c) + f * 2; return W / c * f; } }

	/// <summary>
	/// Splits the group's local rect into _LinesCount equal strips, stacked when _Horizontal is set
	/// and side by side otherwise. It returns strip _Index minus the padding; a 300-high group with
	/// 3 lines gives strip 1 at y=100 with height 100.
	/// </summary>
	public	static Rect	CreateBonusLine(UINode _Group, int _Index, int _LinesCount, bool _Horizontal, RectOffset _Padding = null)
	{
		_Padding = _Padding ?? new RectOffset();

		float w = _Group.RectInLCS.width;
		float h = _Group.RectInLCS.height;
		float d = _Horizontal ? _Group.RectInLCS.height / _LinesCount : _Group.RectInLCS.width / _LinesCount;

		Rect rect = _Horizontal ? new Rect(0f, d * _Index, w, d) : new Rect(d * _Index, 0f, d, h);
		return _Padding.Remove(rect);
	}
	/// <summary>
	/// Divides the rect into _Capacity equal slots along the chosen axis and calls _CreateItem for
	/// the first ones. _ItemsCount is clamped to 0.._Capacity, so 7 items at capacity 5 in a
	/// 500-wide rect create 5 items, each 100 wide, at offsets 0 to 400.
	/// </summary>
	public	static	void	CreateBonusItems(UINode _Group, Rect _Rect, int _ItemsCount, int _Capacity, System.Action<UINode, Rect> _CreateItem, bool _Horizontal)
	{
		float widthOfItem = _Horizontal ? (_Rect.width / _Capacity) : (_Rect.height / _Capacity);
		int count = Mathf.Clamp(_ItemsCount, 0, _Capacity);
		for(int i = 0; i < count; ++i)
		{
			float len = widthOfItem * i;
			Rect result = _Horizontal ? new Rect(_Rect.x + len, _Rect.y, widthOfItem, _Rect.height) : new Rect(_Rect.x, _Rect.y + len, _Rect.width, widthOfItem);
			_CreateItem.Invoke(_Group, result);
		}
	}
	public	static	void	CreateBonusItemsLine(UINode _Group, int _Index, int _LinesCount, int _Capacity, bool _Horizontal, RectOffset _Padding, int _ItemsCount, System.Action<UINode, Rect> _CreateBonusItem)
	{
		CreateBonusItems(_Group, CreateBonusLine(_Group, _Index, _LinesCount, _Horizontal, _Padding), _ItemsCount, _Capacity, _CreateBonusItem, _Horizontal);
	}

	/// <summary>
	/// An ID with no matching SlotsType member, or a null table, comes back as INVALID.
	/// </summary>
	public static SlotsType GetSupportedSlotsType(SlotsTableInfo _SlotsTableInfo)
	{
		return _SlotsTableInfo != null && System.Enum.IsDefined(typeof(SlotsType), _SlotsTableInfo.SlotsType) ? _SlotsTableInfo.SlotsType : SlotsType.INVALID;
	}

	/// <summary>
	/// Reads each character as a single-digit row offset; a non-digit leaves 0 in its slot, so
	/// "01x2" gives [0,1,0,2].
	/// </summary>
	public static int[] ParseOffsets(string _Offsets)
	{
		int[] _Result = new int[_Offsets.Length];
		for(int i = 0; i < _Offsets.Length; ++i)
		{
			int result;
			if(int.TryParse(_Offsets[i].ToString(), out result))
			{
				_Result[i] = result;
			}
		}
		return _Result;
	}
	/// <summary>
	/// Places one point at each column's cell centre, shifted by offset times the cell height.
	/// Unless _Trim is set, copies of the first and last point are added half a cell further out.
	/// With 100x50 cells and offsets [0,1] this gives (0,25),(50,25),(150,75),(200,75).
	/// </summary>
	public static Vector2[] GetPoints(UISize _Size, int[] _Offsets, bool _Trim = false)
	{
		Vector2 center = new Vector2(_Size.width / 2, _Size.height / 2);

		List<Vector2> points = new List<Vector2>();
		for(int i = 0; i < _Offsets.Length; ++i)
		{
			points.Add(center + new Vector2(i * _Size.width, _Offsets[i] * _Size.height));
		}

		if(!_Trim && points.Count > 0)
		{
			Vector2 item = points[0];
			item.x -= center.x;
			points.Insert(0, item);
			item = points[points.Count - 1];
			item.x += center.x;
			points.Insert(points.Count, item);
		}
		return points.ToArray();
	}
	/// <summary>
	/// Walks neighbouring rects from GetRects, up to the pair ending at the first column past
	/// _Length. For each such pair it emits a joint on both facing edges, at the mid height of the
	/// two centres, clamped into each rect's height. Later pairs add only the collapsed centres.
	/// With 100x100 cells, no padding and offsets [0,1], the joint between the columns is (100,100)
	/// on both sides.
	/// </summary>
	public static Vector2[] GetPoints(UISize _Size, RectOffset _Padding, int[] _Offsets, int _Length)
	{
		List<Vector2> points = new List<Vector2>();

		Rect[] rects = GetRects(_Size, _Padding, _Offsets, _Length);

		for(int i = 1; i < rects.Length; ++i)
		{
			if(i < _Length + 2)
			{
				Rect src = rects[i - 1];
				Rect dst = rects[i];

				float y = (src.center.y + dst.center.y) / 2;

				Vector2 srcPoint = new Vector2(src.xMax, Mathf.Clamp(y, src.yMin, src.yMax));
				Vector2 dstPoint = new Vector2(dst.xMin, Mathf.Clamp(y, dst.yMin, dst.yMax));

				points.Add(srcPoint);
				points.Add(dstPoint);
			}
			else
			{
				points.Add(rects[i].center);
			}
		}

		return points.ToArray();
	}
	/// <summary>
	/// Builds _Offsets.Length+2 padded rects, adding an extra rect before column 0 and one after
	/// the last column; each extra rect takes the row of the nearest real column. The leading rect
	/// shrinks to its right-middle point, the trailing one to its left-middle point, and columns at
	/// or past _Length to their centre. At least one offset is required, since the clamped index
	/// still reads _Offsets[0].
	/// </summary>
	private	static	Rect[]	GetRects(UISize _Size, RectOffset _Padding, int[] _Offsets, int _Length)
	{
		List<Rect> rects = new List<Rect>();

		for(int i = -1; i <= _Offsets.Length; ++i)
		{
			int j = Mathf.Clamp(i, 0, _Offsets.Length - 1);
			int y = _Offsets[j];

			Rect r0 = new Rect(_Size.width * i, _Size.height * y, _Size.width, _Size.height);
			Rect r1 = _Padding.Remove(r0);

			if(i < 0)
			{
				r1.position += new Vector2(r1.width, r1.height / 2);
				r1.size = Vector2.zero;
			}
			else if(i == _Offsets.Length)
			{
				r1.position += new Vector2(0f, r1.height / 2);
				r1.size = Vector2.zero;
			}
			else if(i >= _Length)
			{
				r1.position = r1.center;
				r1.size = Vector2.zero;
			}

			rects.Add(r1);
		}

		return rects.ToArray();
	}

	/// <summary>
	/// Multiplies component by component, so a yellow background drops the blue channel.
	/// </summary>
	public static Color GetLineTotalColor(Color _Color)
	{
		return _Color * GetLineBackgroundColor(_Color);
	}
	public static Color GetLineBackgroundColor(Color _Color)
	{
		return IsDarkLineBackground(_Color) ? new Color(1f, 1f, 1f) : new Color(1f, 1f, 0f);
	}
	/// <summary>
	/// A colour is dark when, multiplied by its own background, its luminance is below 0.5. Pure
	/// blue keeps a white background and scores 0.0722, so it is dark; pure yellow stays yellow on
	/// yellow and scores 0.9278, so it is not.
	/// </summary>
	public static bool IsDarkColor(Color _Color)
	{
		Color color = GetLineTotalColor(_Color);
		float luminance = GetColorLuminance(color);
		return luminance < 0.5f;
	}
	/// <summary>
	/// Returns true, which selects the white background, for hues outside 30 to 70 degrees; hues
	/// inside that band get yellow.
	/// </summary>
	public static bool IsDarkLineBackground(Color _Color)
	{
		float h;
		float s;
		float v;

		Color.RGBToHSV(_Color, out h, out s, out v);

		float angle = h * 360;

		return angle < 30 || angle > 70;
	}
	/// <summary>
	/// Uses the Rec. 709 luminance weights; alpha does not count.
	/// </summary>
	public static float GetColorLuminance(Color _Color)
	{
		return _Color.r * 0.2126f + _Color.g * 0.7152f + _Color.b * 0.0722f;
	}

	public	static	bool	IsScreenFX(string _Animation)
	{
		if(string.IsNullOrEmpty(_Animation))
		{
			return false;
		}

		// The name is lowercased first, so matching ignores case.
		switch(_Animation.ToLowerInvariant())
		{
			case FOUR_OF_A_KIND_FX:
			case FIVE_OF_A_KIND_FX:
				return true;
			default:
				return false;
		}
	}
	public	static	bool	IsWinFX(string _Animation)
	{
		if(string.IsNullOrEmpty(_Animation))
		{
			return false;
		}

		switch(_Animation.ToLowerInvariant())
		{
			case BIG_WIN_FX:
			case HUGE_WIN_FX:
			case SUPER_WIN_FX:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Four bonus types count as regular; any other value, GENIE_LAMPS included, returns false.
	/// </summary>
	public	static bool	IsRegularBonus(SlotsBonusType _BonusType)
	{
		switch(_BonusType)
		{
			case SlotsBonusType.GENIE_WISH:
			case SlotsBonusType.CLEOPATRA_TILES:
			case SlotsBonusType.UNICORN_BONUS:
			case SlotsBonusType.DIAMOND_BONUS:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Writes "/table/slot reels " followed by each non-null reel's Offset and a space; a null or
	/// empty argument gives an empty string.
	/// </summary>
	public static string ToStringReels(params SlotsReelInfo[] _ReelInfos)
	{
		if(_ReelInfos == null || _ReelInfos.Length == 0)
		{
			return string.Empty;
		}

		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		builder.Append("/table/slot reels ");

		foreach(SlotsReelInfo current in _ReelInfos)
		{
			if(current != null)
			{
				builder.Append(current.Offset + " ");
			}
		}

		return builder.ToString();
	}
	/// <summary>
	/// Returns one style name per symbol of the type's alphabet; with _Common the jackpot styles
	/// are added at the end.
	/// </summary>
	public static string[] GetItemTypes(SlotsType _SlotsType, bool _Common)
	{
		List<string> result = new List<string>();
		string slotsSymbols = SlotsUtils.GetSlotsSymbols(_SlotsType, _Common);
		char c;
		for(int i = 0; i < slotsSymbols.Length; ++i)
		{
			c = slotsSymbols[i];
			result.Add(SlotsUtils.GetItemStyleName(_SlotsType, new SlotsItemInfo(c)));
		}
		return result.ToArray();
	}
	/// <summary>
	/// An unknown symbol comes back as the character itself, so 'x' gives "x".
	/// </summary>
	public static string ParseItemType(char _Symbol)
	{
		switch(_Symbol)
		{
			case 'A':
				return "high_1";
			case 'B':
				return "high_2";
			case 'C':
				return "high_3";
			case 'D':
				return "high_4";
			case 'E':
				return "high_5";
			case 'a':
				return "low_1";
			case 'b':
				return "low_2";
			case 'c':
				return "low_3";
			case 'd':
				return "low_4";
			case 'e':
				return "low_5";
			case '$':
				return "bonus_1";
			case '%':
				return "bonus_2";
			case '@':
				return "bonus_3";
			case '*':
				return "wild";
			case '#':
				return "scatter";
			case '&':
				return "jackpot";
			case '!':
				return "jackpot_inactive";
			default:
				return _Symbol.ToString();
		}
	}
	public static bool IsSpecialSymbol(char _Symbol)
	{
		switch(_Symbol)
		{
			case '#':
			case '$':
			case '%':
			case '@':
			case '*':
			return true;
			default:
			return false;
		}
	}
	/// <summary>
	/// Only the inactive jackpot counts as common, so it alone keeps an unprefixed style name.
	/// </summary>
	public static	bool	IsCommonSymbol(char _Symbol)
	{
		return _Symbol == JACKPOT_INACTIVE_SYMBOL;
	}
	/// <summary>
	/// Appends high symbols, low symbols, wild, scatter and any bonus symbols, then the jackpot
	/// pair when _Common is set. GENIES gives ABCDabcde*#$% followed by &amp;!. Unlisted types give
	/// an empty alphabet, or only the jackpot pair.
	/// </summary>
	public static string GetSlotsSymbols(SlotsType _SlotsType, bool _Common)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		switch(_SlotsType)
		{
			case SlotsType.GENIES:
				builder.Append(SlotsUtils.HIGH_SYMBOLS.Substring(0, 4));
				builder.Append(SlotsUtils.LOW_SYMBOLS.Substring(0, 5));
				builder.Append(SlotsUtils.WILD_SYMBOL);
				builder.Append(SlotsUtils.SCATTER_SYMBOL);
				builder.Append(SlotsUtils.BONUS_1_SYMBOL);
				builder.Append(SlotsUtils.BONUS_2_SYMBOL);
				break;
			case SlotsType.CLEOPATRA:
				builder.Append(SlotsUtils.HIGH_SYMBOLS.Substring(0, 4));
				builder.Append(SlotsUtils.LOW_SYMBOLS.Substring(0, 5));
				builder.Append(SlotsUtils.WILD_SYMBOL);
				builder.Append(SlotsUtils.SCATTER_SYMBOL);
				builder.Append(SlotsUtils.GetBonusSymbol(SlotsBonusType.CLEOPATRA_TILES));
				break;
			case SlotsType.BUFFALO:
				builder.Append(SlotsUtils.HIGH_SYMBOLS.Substring(0, 5));
				builder.Append(SlotsUtils.LOW_SYMBOLS.Substring(0, 3));
				builder.Append(SlotsUtils.WILD_SYMBOL);
				builder.Append(SlotsUtils.SCATTER_SYMBOL);
				break;
			case SlotsType.DIAMOND_RUSH:
				builder.Append(SlotsUtils.HIGH_SYMBOLS.Substring(0, 5));
				builder.Append(SlotsUtils.LOW_SYMBOLS.Substring(0, 3));
				builder.Append(SlotsUtils.WILD_SYMBOL);
				builder.Append(SlotsUtils.SCATTER_SYMBOL);
				builder.Append(SlotsUtils.BONUS_1_SYMBOL);
				break;
			case SlotsType.MAYAN_JUNGLE:
				builder.Append(SlotsUtils.HIGH_SYMBOLS.Substring(0, 4));
				builder.Append(SlotsUtils.LOW_SYMBOLS.Substring(0, 5));
				builder.Append(SlotsUtils.WILD_SYMBOL);
				builder.Append(SlotsUtils.SCATTER_SYMBOL);
				break;
			case SlotsType.UNICORN_KINGDOM:
				builder.Append(SlotsUtils.HIGH_SYMBOLS.Substring(0, 5));
				builder.Append(SlotsUtils.LOW_SYMBOLS.Substring(0, 4));
				builder.Append(SlotsUtils.WILD_SYMBOL);
				builder.Append(SlotsUtils.SCATTER_SYMBOL);
				builder.Append(SlotsUtils.BONUS_1_SYMBOL);
				break;
			case SlotsType.GRAND_FINAL:
				builder.Append(SlotsUtils.HIGH_SYMBOLS.Substring(0, 5));
				builder.Append(SlotsUtils.LOW_SYMBOLS.Substring(0, 3));
				builder.Append(SlotsUtils.WILD_SYMBOL);
				builder.Append(SlotsUtils.SCATTER_SYMBOL);
				break;
		}
		if(_Common)
		{
			builder.Append(SlotsUtils.JACKPOT_SYMBOL);
			builder.Append(SlotsUtils.JACKPOT_INACTIVE_SYMBOL);
		}
		return builder.ToString();
	}
	public static char GetBonusSymbol(SlotsBonusType _BonusType)
	{
		switch(_BonusType)
		{
			case SlotsBonusType.GENIE_LAMPS:
			case SlotsBonusType.CLEOPATRA_TILES:
			case SlotsBonusType.UNICORN_BONUS:
			case SlotsBonusType.DIAMOND_BONUS:
				return SlotsUtils.BONUS_1_SYMBOL;
			case SlotsBonusType.GENIE_WISH:
				return SlotsUtils.BONUS_2_SYMBOL;
			default:
				return '\0';
		}
	}
	public static string GetBonusEntrySubtitle(SlotsBonusType _BonusType)
	{
		switch(_BonusType)
		{
			case SlotsBonusType.GENIE_WISH:
				return Language.Get("SLOTS_BONUS_ENTRY_SUBTITLE_GENIE_WISH");
			case SlotsBonusType.CLEOPATRA_TILES:
				return Language.Get("SLOTS_BONUS_ENTRY_SUBTITLE_CLEOPATRA_TILES");
			case SlotsBonusType.UNICORN_BONUS:
				return Language.Get("SLOTS_BONUS_ENTRY_SUBTITLE_UNICORN_BONUS");
			case SlotsBonusType.DIAMOND_BONUS:
				return Language.Get("SLOTS_BONUS_ENTRY_SUBTITLE_DIAMOND_BONUS");
			default:
				return string.Empty;
		}
	}
	public static string GetBonusRewardSubtitle(SlotsBonusType _BonusType)
	{
		switch(_BonusType)
		{
			case SlotsBonusType.GENIE_WISH:
				return Language.Get("SLOTS_BONUS_REWARD_SUBTITLE_GENIE_WISH");
			case SlotsBonusType.CLEOPATRA_TILES:
				return Language.Get("SLOTS_BONUS_REWARD_SUBTITLE_CLEOPATRA_TILES");
			case SlotsBonusType.UNICORN_BONUS:
				return Language.Get("SLOTS_BONUS_REWARD_SUBTITLE_UNICORN_BONUS");
			case SlotsBonusType.DIAMOND_BONUS:
				return Language.Get("SLOTS_BONUS_REWARD_SUBTITLE_DIAMOND_BONUS");
			default:
				return string.Empty;
		}
	}

	public	static string GetSlotsNameByType(SlotsType _Type)
	{
		switch(_Type)
		{
			case SlotsType.BUFFALO:		return "Buffalo Valleys";
			case SlotsType.CLEOPATRA:	return "Cleopatra's Treasures";
			case SlotsType.GENIES:		return "Genie's Cave";
			case SlotsType.DIAMOND_RUSH: return "Diamond Rush";
			case SlotsType.MAYAN_JUNGLE: return "Mayan Jungle";
			case SlotsType.UNICORN_KINGDOM:return "Unicorn Kingdom";
			case SlotsType.GRAND_FINAL: return "Grand Finals";
			default:
				return string.Empty;
		}
	}
	/// <summary>
	/// GRAND_FINAL reuses the BUFFALO rules text; unlisted types get an empty string.
	/// </summary>
	public	static string GetFreeSpinsRules(SlotsType _Type)
	{
		switch(_Type)
		{
			case SlotsType.BUFFALO:
			case SlotsType.GRAND_FINAL:
				return Language.Get("SLOTS_FREE_SPINS_RULES_BUFFALO");
			case SlotsType.CLEOPATRA:
				return Language.Get("SLOTS_FREE_SPINS_RULES_CLEOPATRA");
			case SlotsType.MAYAN_JUNGLE:
				return Language.Get("SLOTS_FREE_SPINS_RULES_MAYAN_JUNGLE");
			case SlotsType.UNICORN_KINGDOM:
				return Language.Get("SLOTS_FREE_SPINS_RULES_UNICORN_KINGDOM");
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// Prefixes the lowercased enum name, so BUFFALO with "wild" gives "buffalo_wild".
	/// </summary>
	public static	string	GetItemStyleName(SlotsType _SlotsType, string _ItemType)
	{
		return string.Format("{0}_{1}", _SlotsType.ToString().ToLowerInvariant(), _ItemType);
	}
	public static	string	GetItemStyleName(SlotsType _SlotsType, SlotsItemInfo _ItemInfo)
	{
		if(_ItemInfo == null)
		{
			return string.Empty;
		}

		return IsCommonSymbol(_ItemInfo.ItemSymbol) ? _ItemInfo.ItemType : string.Format("{0}_{1}", _SlotsType.ToString().ToLowerInvariant(), _ItemInfo.ItemType);
	}

	public static int GetItemsCount()
	{
		return 16;
	}
	public	static int	GetColumnCount()
	{
		return 5;
	}
	public	static int	GetRowCount()
	{
		return 3;
	}
}
