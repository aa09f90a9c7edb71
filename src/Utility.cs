using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Common helpers: amounts and strings as the screens print them, preference keys, time stamps,
/// colours, easing curves, geometry, binary structs and player IDs. The members that need the
/// game's own model (cards, players, the request parameters) stand in Utility.Game.cs.
/// </summary>
public static partial class Utility
{
	#region Amounts
	private static readonly string[] COMPACT_PREFIXES = { "K", "M", "B", "T" };

	private static readonly NumberFormatInfo m_CurrencyFormatInfo = new NumberFormatInfo
	{
		CurrencySymbol = "$",
		CurrencyDecimalDigits = 0,
		CurrencyGroupSeparator = ",",
		CurrencyDecimalSeparator = ".",
		CurrencyPositivePattern = 0,
		CurrencyNegativePattern = 1,
		NumberDecimalDigits = 0,
		NumberGroupSeparator = ",",
		NumberDecimalSeparator = "."
	};

	/// <summary>
	/// Dollars with thousands separators and no cents: 1234567.ToString("C", ...) gives "$1,234,567",
	/// and "N" gives "1,234,567".
	/// </summary>
	public static NumberFormatInfo CurrencyFormatInfo
	{
		get { return m_CurrencyFormatInfo; }
	}

	/// <summary>
	/// The one-letter prefixes of the compact form, from thousands up.
	/// </summary>
	public static string[] GetCurrentCompactStringPrefixes()
	{
		return (string[])COMPACT_PREFIXES.Clone();
	}

	/// <summary>
	/// An amount as the screens print it. The short form is compact (1500 gives "1.5K"); isLong
	/// drops the fraction; separated groups the thousands ("1,500"); showThousandSeparators puts
	/// the dollar sign before the amount; isPoints counts points, never dollars.
	/// </summary>
	public static string ToDisplayCurrencyString(this double _Value, bool useShortForm = false, bool isLong = false, bool separated = false, bool showThousandSeparators = false, bool isPoints = false)
	{
		return ToDisplayCurrencyString(_Value, useShortForm, isLong ? 0 : 2, separated, showThousandSeparators, isPoints);
	}

	/// <summary>
	/// Same with the number of fraction digits given: trailing zeros of the fraction are dropped,
	/// so 2.50 with 2 digits prints "2.5".
	/// </summary>
	public static string ToDisplayCurrencyString(this double _Value, bool _UseShortForm, int _Decimals, bool _Separated, bool _Sign, bool _IsPoints)
	{
		if (IsInfinity(_Value))
			return "∞";
		string digits = _UseShortForm
			? CompactString(Math.Abs(_Value), _Decimals)
			: Math.Abs(Math.Round(_Value, Math.Max(0, _Decimals), MidpointRounding.AwayFromZero)).ToString((_Separated ? "#,0" : "0") + FractionFormat(_Decimals), m_CurrencyFormatInfo);
		string sign = _Value < 0 && digits.Any(_Char => _Char >= '1' && _Char <= '9') ? "-" : string.Empty;
		return sign + (_Sign && !_IsPoints ? m_CurrencyFormatInfo.CurrencySymbol : string.Empty) + digits;
	}

	/// <summary>
	/// 999 gives "999", 1500 "1.5K", 25000 "25K", 1250000 "1.3M".
	/// </summary>
	public static string CashToCompactString(long _Value)
	{
		return CashToCompactString((double)_Value);
	}

	public static string CashToCompactString(double _Value)
	{
		return (_Value < 0 ? "-" : string.Empty) + CompactString(Math.Abs(_Value), 1);
	}

	/// <summary>
	/// The compact form with two fraction digits: 1250000 gives "1.25M".
	/// </summary>
	public static string CashToCompact2String(double _Value)
	{
		return (_Value < 0 ? "-" : string.Empty) + CompactString(Math.Abs(_Value), 2);
	}

	/// <summary>
	/// Both bets in the compact form, as in "$1K/$2K".
	/// </summary>
	public static string TwoBetsString(double _MinBet, double _MaxBet)
	{
		return string.Format("${0}/${1}", CashToCompactString(_MinBet), CashToCompactString(_MaxBet));
	}

	/// <summary>
	/// True for an unlimited amount: an infinite value or one past the range of a long.
	/// </summary>
	public static bool IsInfinity(double _Value)
	{
		return double.IsInfinity(_Value) || _Value >= long.MaxValue;
	}

	/// <summary>
	/// A size in kilobytes: 512 gives "512 KB", 1536 "1.5 MB", 3145728 "3 GB".
	/// </summary>
	public static string FormatMemSizeString(long _KiloBytes)
	{
		string[] units = { "KB", "MB", "GB", "TB" };
		double size = _KiloBytes;
		int unit = 0;
		while (Math.Abs(size) >= 1024 && unit < units.Length - 1)
		{
			size /= 1024;
			unit++;
		}
		return size.ToString("0.#", CultureInfo.InvariantCulture) + " " + units[unit];
	}

	private static string CompactString(double _Value, int _Decimals)
	{
		int prefix = -1;
		double value = Math.Round(_Value, MidpointRounding.AwayFromZero);
		// Moves to the next prefix while the rounded mantissa still reaches a thousand, so 999960
		// prints "1M" and not "1000K".
		while (prefix < COMPACT_PREFIXES.Length - 1 && Math.Round(value, Math.Max(0, _Decimals), MidpointRounding.AwayFromZero) >= 1000)
		{
			value = value / 1000;
			prefix++;
		}
		if (prefix < 0)
			return value.ToString("0", CultureInfo.InvariantCulture);
		return Math.Round(value, Math.Max(0, _Decimals), MidpointRounding.AwayFromZero).ToString("0" + FractionFormat(_Decimals), CultureInfo.InvariantCulture) + COMPACT_PREFIXES[prefix];
	}

	private static string FractionFormat(int _Decimals)
	{
		return _Decimals > 0 ? "." + new string('#', _Decimals) : string.Empty;
	}
	#endregion

	#region Strings
	/// <summary>
	/// string.Format that never throws: a null format gives an empty string, and a format that does
	/// not match its arguments is logged and returned as it is.
	/// </summary>
	public static string StringFormat(this string _Format, params object[] _Args)
	{
		if (_Format == null)
			return string.Empty;
		if (_Args == null || _Args.Length == 0)
			return _Format;
		try
		{
			return string.Format(_Format, _Args);
		}
		catch (FormatException e)
		{
			Print.LogWarning("Bad format \"" + _Format + "\": " + e.Message);
			return _Format;
		}
	}

	/// <summary>
	/// Joins a preference key and its owner with one underscore: ("KEY_", "42") and ("KEY", "42")
	/// both give "KEY_42".
	/// </summary>
	public static string CombineKey(string _Key, string _Suffix)
	{
		if (string.IsNullOrEmpty(_Suffix))
			return _Key;
		return _Key.EndsWith("_") ? _Key + _Suffix : _Key + "_" + _Suffix;
	}

	public static string[] RemoveEmptyStrings(string[] _Strings)
	{
		return _Strings == null ? new string[0] : _Strings.Select(_String => _String.Trim()).Where(_String => _String.Length > 0).ToArray();
	}

	public static bool IsEmailAddressValid(string _Address)
	{
		return !string.IsNullOrEmpty(_Address)
			&& Regex.IsMatch(_Address.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
	}

	public static string ToRoman(int _Number)
	{
		if (_Number <= 0 || _Number >= 4000)
			return _Number.ToString(CultureInfo.InvariantCulture);
		int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
		string[] numerals = { "m", "cm", "d", "cd", "c", "xc", "l", "xl", "x", "ix", "v", "iv", "i" };
		var result = new StringBuilder();
		for (int i = 0; i < values.Length; i++)
		{
			while (_Number >= values[i])
			{
				result.Append(numerals[i]);
				_Number -= values[i];
			}
		}
		return result.ToString();
	}

	public static string StackTraceToString()
	{
		return new System.Diagnostics.StackTrace(1, true).ToString();
	}

	/// <summary>
	/// The store id in a store link: "id" of a Google Play link, the "id123" part of an App Store
	/// link; empty when there is none.
	/// </summary>
	public static string GetAppIdFromUrl(string _Url)
	{
		if (string.IsNullOrEmpty(_Url))
			return string.Empty;
		Match query = Regex.Match(_Url, @"[?&]id=([^&#]+)");
		if (query.Success)
			return Uri.UnescapeDataString(query.Groups[1].Value);
		Match path = Regex.Match(_Url, @"/id(\d+)");
		return path.Success ? path.Groups[1].Value : string.Empty;
	}
	#endregion

	#region Player IDs
	/// <summary>
	/// A player ID as the profile shows it, in groups of three digits: "123456789" gives
	/// "123-456-789".
	/// </summary>
	public static string GetConvertedUserID(string _ID)
	{
		if (string.IsNullOrEmpty(_ID))
			return string.Empty;
		var result = new StringBuilder();
		for (int i = 0; i < _ID.Length; i++)
		{
			if (i > 0 && (_ID.Length - i) % 3 == 0)
				result.Append('-');
			result.Append(_ID[i]);
		}
		return result.ToString();
	}

	/// <summary>
	/// Takes out what GetConvertedUserID and the player may add to an ID: '#', '-' and spaces.
	/// </summary>
	public static string ConvertPlayerIdToSerachFormat(string _Query)
	{
		return _Query == null ? string.Empty : new string(_Query.Where(_Char => _Char != '#' && _Char != '-' && !char.IsWhiteSpace(_Char)).ToArray());
	}

	public static bool StringIsPlayerID(string _Query)
	{
		string id = ConvertPlayerIdToSerachFormat(_Query);
		ulong value;
		return id.Length > 0 && id.All(char.IsDigit) && ulong.TryParse(id, out value) && value != 0;
	}

	/// <summary>
	/// The ID a query names, or 0 when it is not a number.
	/// </summary>
	public static ulong GenerateIDFromQuery(string _Query)
	{
		ulong value;
		return _Query != null && ulong.TryParse(_Query.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out value) ? value : 0UL;
	}
	#endregion

	#region Time
	private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Seconds since 1970-01-01 UTC.
	/// </summary>
	public static double GetUnixTimeStamp()
	{
		return (DateTime.UtcNow - UNIX_EPOCH).TotalSeconds;
	}

	/// <summary>
	/// Milliseconds since 1970-01-01 UTC.
	/// </summary>
	public static double GetUnixMilliTimeStamp()
	{
		return (DateTime.UtcNow - UNIX_EPOCH).TotalMilliseconds;
	}

	/// <summary>
	/// Ticks (100 ns) since 1970-01-01 UTC.
	/// </summary>
	public static long GetUnixTicksTimeStamp()
	{
		return (DateTime.UtcNow - UNIX_EPOCH).Ticks;
	}

	public static long ConvertToUnixMilliTimeStamp(DateTime _Date)
	{
		return (long)(_Date.ToUniversalTime() - UNIX_EPOCH).TotalMilliseconds;
	}

	public static DateTime DateTimeFromUnixMilliseconds(long _Milliseconds)
	{
		return UNIX_EPOCH.AddMilliseconds(_Milliseconds);
	}
	#endregion

	#region Random and hashes
	/// <summary>
	/// A uniform value in [_Min, _Max).
	/// </summary>
	public static long LongRandom(long _Min, long _Max, System.Random _Random)
	{
		if (_Max <= _Min)
			return _Min;
		ulong range = (ulong)(_Max - _Min);
		byte[] buffer = new byte[8];
		ulong sample;
		// Draws again past the last whole multiple of the range, so every value is equally likely.
		ulong limit = ulong.MaxValue - ulong.MaxValue % range;
		do
		{
			_Random.NextBytes(buffer);
			sample = BitConverter.ToUInt64(buffer, 0);
		} while (sample >= limit);
		return (long)(sample % range) + _Min;
	}

	public static string RandomHash()
	{
		return Guid.NewGuid().ToString("N");
	}

	/// <summary>
	/// A different number for each pair of non-negative numbers (Cantor pairing).
	/// </summary>
	public static long GetPerfectHash(int _A, int _B)
	{
		long sum = (long)_A + _B;
		return sum * (sum + 1) / 2 + _B;
	}

	public static string ByteArrayToHexString(byte[] _Bytes)
	{
		var result = new StringBuilder(_Bytes.Length * 2);
		foreach (byte value in _Bytes)
			result.Append(value.ToString("x2", CultureInfo.InvariantCulture));
		return result.ToString();
	}

	public static byte[] HexStringToByteArray(string _Hex)
	{
		if (_Hex.Length % 2 != 0)
			_Hex = "0" + _Hex;
		byte[] result = new byte[_Hex.Length / 2];
		for (int i = 0; i < result.Length; i++)
			result[i] = byte.Parse(_Hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
		return result;
	}
	#endregion

	#region Objects
	public static bool IsNull(object _Object)
	{
		var unityObject = _Object as UnityEngine.Object;
		return _Object == null || (!ReferenceEquals(unityObject, null) && unityObject == null);
	}

	/// <summary>
	/// A new GameObject named _Name under _Parent (at the root when null) carrying a T.
	/// </summary>
	public static T CreateObject<T>(Transform _Parent, string _Name) where T : Component
	{
		var gameObject = new GameObject(_Name);
		if (_Parent != null)
		{
			gameObject.transform.SetParent(_Parent, false);
			gameObject.layer = _Parent.gameObject.layer;
		}
		return gameObject.AddComponent<T>();
	}

	public static void Swap<T>(ref T _A, ref T _B)
	{
		T temp = _A;
		_A = _B;
		_B = temp;
	}
	#endregion

	#region Binary structs
	public static byte[] GetStructureBytes<T>(T _Struct) where T : struct
	{
		int size = Marshal.SizeOf(typeof(T));
		byte[] result = new byte[size];
		IntPtr buffer = Marshal.AllocHGlobal(size);
		try
		{
			Marshal.StructureToPtr(_Struct, buffer, false);
			Marshal.Copy(buffer, result, 0, size);
		}
		finally
		{
			Marshal.FreeHGlobal(buffer);
		}
		return result;
	}

	public static T StructFromBytes<T>(byte[] _Bytes, int _Offset) where T : struct
	{
		int size = Marshal.SizeOf(typeof(T));
		IntPtr buffer = Marshal.AllocHGlobal(size);
		try
		{
			Marshal.Copy(_Bytes, _Offset, buffer, size);
			return (T)Marshal.PtrToStructure(buffer, typeof(T));
		}
		finally
		{
			Marshal.FreeHGlobal(buffer);
		}
	}

	/// <summary>
	/// Reads one struct from the stream; _Length is the number of bytes it took.
	/// </summary>
	public static T ReadStructFromStream<T>(Stream _Stream, out int _Length) where T : struct
	{
		_Length = Marshal.SizeOf(typeof(T));
		byte[] bytes = new byte[_Length];
		int read = 0;
		while (read < _Length)
		{
			int count = _Stream.Read(bytes, read, _Length - read);
			if (count <= 0)
				throw new EndOfStreamException("Stream ended inside a " + typeof(T).Name);
			read += count;
		}
		return StructFromBytes<T>(bytes, 0);
	}

	/// <summary>
	/// The file's bytes, or null when it is missing, empty or larger than _MaxSize.
	/// </summary>
	public static byte[] LoadImageFromFile(string _Path, int _MaxSize)
	{
		if (string.IsNullOrEmpty(_Path) || !File.Exists(_Path))
			return null;
		byte[] bytes = File.ReadAllBytes(_Path);
		if (bytes.Length == 0 || bytes.Length > _MaxSize)
		{
			Print.LogWarning(string.Format("Image {0} is {1} bytes, more than {2}", _Path, bytes.Length, _MaxSize));
			return null;
		}
		return bytes;
	}
	#endregion

	#region Colours
	public static Color CreateColor(int _R, int _G, int _B, int _A = 255)
	{
		return new Color(_R / 255f, _G / 255f, _B / 255f, _A / 255f);
	}

	/// <summary>
	/// "#RRGGBB" or "#RRGGBBAA" (the '#' may be left out); digits past the eighth are ignored and
	/// a text that does not parse gives white.
	/// </summary>
	public static Color Str2Color(string _Color)
	{
		string hex = (_Color ?? string.Empty).Trim().TrimStart('#');
		if (hex.Length > 8)
			hex = hex.Substring(0, 8);
		uint value;
		if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
			return Color.white;
		if (hex.Length == 6)
			value = (value << 8) | 0xFF;
		return CreateColor((int)(value >> 24) & 0xFF, (int)(value >> 16) & 0xFF, (int)(value >> 8) & 0xFF, (int)value & 0xFF);
	}
	#endregion

	#region Easing
	/// <summary>
	/// Where _Value stands between _From (0) and _To (1), clamped to [0, 1] unless _Clamp is false.
	/// </summary>
	public static float Remap01(this float _Value, float _From, float _To, bool _Clamp = true)
	{
		float result = Mathf.Approximately(_From, _To) ? (_Value >= _To ? 1f : 0f) : (_Value - _From) / (_To - _From);
		return _Clamp ? Mathf.Clamp01(result) : result;
	}

	public static float EaseInQuadFunc(float _From, float _To, float _T)
	{
		return _From + (_To - _From) * _T * _T;
	}

	public static float EaseOutQuadFunc(float _From, float _To, float _T)
	{
		return _From - (_To - _From) * _T * (_T - 2f);
	}

	public static Vector2 EaseOutQuadFunc(Vector2 _From, Vector2 _To, float _T)
	{
		return Vector2.LerpUnclamped(_From, _To, EaseOutQuadFunc(0f, 1f, _T));
	}

	public static Vector3 EaseOutQuadFunc(Vector3 _From, Vector3 _To, float _T)
	{
		return Vector3.LerpUnclamped(_From, _To, EaseOutQuadFunc(0f, 1f, _T));
	}

	public static float EaseInOutQuad(float _From, float _To, float _T)
	{
		float t = _T * 2f;
		if (t < 1f)
			return _From + (_To - _From) * 0.5f * t * t;
		t -= 1f;
		return _From - (_To - _From) * 0.5f * (t * (t - 2f) - 1f);
	}

	public static Vector2 EaseInOutQuad(Vector2 _From, Vector2 _To, float _T)
	{
		return Vector2.LerpUnclamped(_From, _To, EaseInOutQuad(0f, 1f, _T));
	}

	public static Vector3 EaseInOutQuad(Vector3 _From, Vector3 _To, float _T)
	{
		return Vector3.LerpUnclamped(_From, _To, EaseInOutQuad(0f, 1f, _T));
	}

	public static float EaseOutCircFunc(float _From, float _To, float _T)
	{
		float t = Mathf.Clamp01(_T) - 1f;
		return _From + (_To - _From) * Mathf.Sqrt(1f - t * t);
	}

	public static Vector2 EaseOutCirc(Vector2 _From, Vector2 _To, float _T)
	{
		return Vector2.LerpUnclamped(_From, _To, EaseOutCircFunc(0f, 1f, _T));
	}

	private const float BACK_OVERSHOOT = 1.70158f;

	public static float EaseOutBack(float _From, float _To, float _T)
	{
		float t = _T - 1f;
		return _From + (_To - _From) * (t * t * ((BACK_OVERSHOOT + 1f) * t + BACK_OVERSHOOT) + 1f);
	}

	public static Vector2 EaseOutBack(Vector2 _From, Vector2 _To, float _T)
	{
		return Vector2.LerpUnclamped(_From, _To, EaseOutBack(0f, 1f, _T));
	}

	public static float EaseInOutBack(float _From, float _To, float _T)
	{
		float s = BACK_OVERSHOOT * 1.525f;
		float t = _T * 2f;
		if (t < 1f)
			return _From + (_To - _From) * 0.5f * (t * t * ((s + 1f) * t - s));
		t -= 2f;
		return _From + (_To - _From) * 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
	}

	public static Vector2 EaseInOutBack(Vector2 _From, Vector2 _To, float _T)
	{
		return Vector2.LerpUnclamped(_From, _To, EaseInOutBack(0f, 1f, _T));
	}

	/// <summary>
	/// Overshoots the target and settles on it in decaying swings.
	/// </summary>
	public static float EaseOutSpring(float _From, float _To, float _T)
	{
		float t = Mathf.Clamp01(_T);
		float k = (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
		return _From + (_To - _From) * k;
	}

	/// <summary>
	/// The ease-in-out cubic Bezier (control points 0.42, 0 and 0.58, 1) between _From and _To.
	/// </summary>
	public static float UnitBezier(float _From, float _To, float _T)
	{
		const float x1 = 0.42f, y1 = 0f, x2 = 0.58f, y2 = 1f;
		float x = Mathf.Clamp01(_T);
		// Solves x(s) = _T for the curve parameter by Newton's method, then reads y(s).
		float s = x;
		for (int i = 0; i < 8; i++)
		{
			float dx = BezierValue(s, x1, x2) - x;
			float slope = BezierSlope(s, x1, x2);
			if (Mathf.Abs(dx) < 1e-6f || Mathf.Abs(slope) < 1e-6f)
				break;
			s = Mathf.Clamp01(s - dx / slope);
		}
		return _From + (_To - _From) * BezierValue(s, y1, y2);
	}

	private static float BezierValue(float _S, float _P1, float _P2)
	{
		float u = 1f - _S;
		return 3f * u * u * _S * _P1 + 3f * u * _S * _S * _P2 + _S * _S * _S;
	}

	private static float BezierSlope(float _S, float _P1, float _P2)
	{
		float u = 1f - _S;
		return 3f * u * u * _P1 + 6f * u * _S * (_P2 - _P1) + 3f * _S * _S * (1f - _P2);
	}

	/// <summary>
	/// _Value wrapped into [0, _Length), negatives included: Repeat(-1, 5) is 4.
	/// </summary>
	public static int Repeat(int _Value, int _Length)
	{
		int result = _Value % _Length;
		return result < 0 ? result + _Length : result;
	}
	#endregion

	#region Geometry
	public static Rect Lerp(Rect _From, Rect _To, float _T)
	{
		return new Rect(Mathf.Lerp(_From.x, _To.x, _T), Mathf.Lerp(_From.y, _To.y, _T), Mathf.Lerp(_From.width, _To.width, _T), Mathf.Lerp(_From.height, _To.height, _T));
	}

	public static bool Intersect(Rect _A, Rect _B)
	{
		return _A.xMin < _B.xMax && _B.xMin < _A.xMax && _A.yMin < _B.yMax && _B.yMin < _A.yMax;
	}

	/// <summary>
	/// True when the point lies inside the polygon (even-odd rule).
	/// </summary>
	public static bool Intersect(Vector2 _Point, Vector2[] _Polygon)
	{
		bool inside = false;
		for (int i = 0, j = _Polygon.Length - 1; i < _Polygon.Length; j = i++)
		{
			Vector2 a = _Polygon[i], b = _Polygon[j];
			if ((a.y > _Point.y) != (b.y > _Point.y) && _Point.x < (b.x - a.x) * (_Point.y - a.y) / (b.y - a.y) + a.x)
				inside = !inside;
		}
		return inside;
	}

	/// <summary>
	/// The largest rect of the given aspect (width / height) that fits _Rect, centred in it.
	/// </summary>
	public static Rect FitRect(Rect _Rect, float _Aspect)
	{
		float width = _Rect.width, height = _Rect.height;
		if (width / height > _Aspect)
			width = height * _Aspect;
		else
			height = width / _Aspect;
		return new Rect(_Rect.center.x - width * 0.5f, _Rect.center.y - height * 0.5f, width, height);
	}

	public static Rect ExpandRect(Rect _Rect, float _Border)
	{
		return new Rect(_Rect.x - _Border, _Rect.y - _Border, _Rect.width + _Border * 2f, _Rect.height + _Border * 2f);
	}
	#endregion
}
