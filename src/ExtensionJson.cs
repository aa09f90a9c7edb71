using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Typed reads from a parsed JSON object (string keys; values are strings, numbers, booleans,
/// Dictionary&lt;string, object&gt; and List&lt;object&gt;). A missing key gives the default.
/// </summary>
public static class ExtensionJson
{
	#region Values

	/// <summary>
	/// A present key holding JSON null gives null for reference types and the default otherwise;
	/// numbers are converted to the asked numeric type.
	/// </summary>
	public static T GetJson<T>(this Dictionary<string, object> _Json, string _Key, T _Default = default(T))
	{
		object value;
		if (_Json == null || _Key == null || !_Json.TryGetValue(_Key, out value))
		{
			return _Default;
		}

		if (value == null)
		{
			return default(T) == null ? default(T) : _Default;
		}

		if (value is T)
		{
			return (T)value;
		}

		try
		{
			Type type = System.Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (type.IsEnum)
			{
				return (T)ToEnum(type, value);
			}
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
			{
				return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
		}
		catch (Exception)
		{
		}

		return _Default;
	}

	public static T GetJsonEnum<T>(this Dictionary<string, object> _Json, string _Key, T _Default = default(T)) where T : struct
	{
		object value;
		if (_Json == null || !_Json.TryGetValue(_Key, out value) || value == null)
		{
			return _Default;
		}

		object result = ToEnum(typeof(T), value);
		return result != null ? (T)result : _Default;
	}

	/// <summary>
	/// A rect is an object {x, y, width, height} or a list [x, y, width, height].
	/// </summary>
	public static Rect GetJsonRect(this Dictionary<string, object> _Json, string _Key, Rect _Default = default(Rect))
	{
		float[] values = GetNumbers(_Json, _Key, new[] { "x", "y", "width", "height" });
		return values != null ? new Rect(values[0], values[1], values[2], values[3]) : _Default;
	}

	/// <summary>
	/// A vector is an object {x, y} or a list [x, y].
	/// </summary>
	public static Vector2 GetJsonVector2(this Dictionary<string, object> _Json, string _Key, Vector2 _Default = default(Vector2))
	{
		float[] values = GetNumbers(_Json, _Key, new[] { "x", "y" });
		return values != null ? new Vector2(values[0], values[1]) : _Default;
	}

	/// <summary>
	/// A colour is "#RRGGBB" or "#RRGGBBAA", an object {r, g, b, a} or a list [r, g, b, a] of 0..1
	/// values; a missing alpha is 1.
	/// </summary>
	public static Color GetJsonColor(this Dictionary<string, object> _Json, string _Key, Color _Default = default(Color))
	{
		object value;
		if (_Json == null || !_Json.TryGetValue(_Key, out value) || value == null)
		{
			return _Default;
		}

		string text = value as string;
		if (text != null)
		{
			Color color;
			return TryParseHexColor(text, out color) ? color : _Default;
		}

		float[] values = GetNumbers(_Json, _Key, new[] { "r", "g", "b" });
		if (values == null)
		{
			return _Default;
		}

		float alpha = 1f;
		List<object> list = value as List<object>;
		if (list != null && list.Count > 3)
		{
			alpha = ToFloat(list[3]);
		}
		Dictionary<string, object> dict = value as Dictionary<string, object>;
		if (dict != null)
		{
			alpha = dict.GetJson<float>("a", 1f);
		}

		return new Color(values[0], values[1], values[2], alpha);
	}

	/// <summary>
	/// The localised text of the key stored under _LocaleKey when there is one, else the plain text
	/// stored under _TextKey.
	/// </summary>
	public static string GetTextOrLocale(this Dictionary<string, object> _Json, string _LocaleKey, string _TextKey)
	{
		string locale = _Json.GetJson<string>(_LocaleKey, null);
		if (!string.IsNullOrEmpty(locale))
		{
			return Language.Get(locale);
		}

		return _Json.GetJson<string>(_TextKey, null);
	}

	/// <summary>
	/// A hover effect is named by one of UIButtonHoverModificator's preset fields.
	/// </summary>
	public static UIButtonHoverModificator GetJsonHoverModificator(this Dictionary<string, object> _Json, string _Key)
	{
		string name = _Json.GetJson<string>(_Key, null);
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}

		FieldInfo field = typeof(UIButtonHoverModificator).GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
		if (field == null || field.FieldType != typeof(UIButtonHoverModificator))
		{
			Print.LogWarning("Unknown hover modificator: " + name);
			return null;
		}

		return field.GetValue(null) as UIButtonHoverModificator;
	}

	#endregion

	#region Style

	/// <summary>
	/// Reads "Style": a style name, or an object that starts from its "Base" style and overrides
	/// the font and image fields it holds. Image names and urls may hold {0} for the tree's base
	/// url; an http(s) image becomes a web request. No "Style" key gives null.
	/// </summary>
	public static UIStyle GetStyleFromJson(this Dictionary<string, object> _Json, string _BaseUrl)
	{
		object value;
		if (_Json == null || !_Json.TryGetValue("Style", out value) || value == null)
		{
			return null;
		}

		string name = value as string;
		if (name != null)
		{
			return UIRender.GetStyle(name);
		}

		Dictionary<string, object> json = value as Dictionary<string, object>;
		if (json == null)
		{
			return null;
		}

		string baseName = json.GetJson<string>("Base", null);
		UIStyle style = new UIStyle(string.IsNullOrEmpty(baseName) ? null : UIRender.GetStyle(baseName));
		style.Name = json.GetJson<string>("Name", style.Name);
		style.FontSize = json.GetJson<int>("FontSize", style.FontSize);
		style.FontSizeMinimum = json.GetJson<int>("FontSizeMinimum", style.FontSizeMinimum);
		style.FontColor = json.GetJsonColor("FontColor", style.FontColor);
		style.Alignment = json.GetJsonEnum<TextAnchor>("Alignment", style.Alignment);
		style.WrapStyle = json.GetJsonEnum<UIStyle.WrapStyles>("WrapStyle", style.WrapStyle);
		style.HideStyle = json.GetJsonEnum<UIStyle.HideStyles>("HideStyle", style.HideStyle);
		style.FitText = json.GetJson<bool>("FitText", style.FitText);
		style.PixelPerfect = json.GetJson<bool>("PixelPerfect", style.PixelPerfect);
		style.Border = GetRectOffset(json, "Border", style.Border);
		style.Padding = GetRectOffset(json, "Padding", style.Padding);
		style.Overflow = GetRectOffset(json, "Overflow", style.Overflow);

		ReadState(json, "Normal", style.StateNormal, _BaseUrl);
		ReadState(json, "Hover", style.StateHover, _BaseUrl);
		ReadState(json, "Active", style.StateActive, _BaseUrl);
		ReadState(json, "Focused", style.StateFocused, _BaseUrl);

		return style;
	}

	private static void ReadState(Dictionary<string, object> _Json, string _Key, UIStyleState _State, string _BaseUrl)
	{
		object value;
		if (!_Json.TryGetValue(_Key, out value) || value == null)
		{
			return;
		}

		Dictionary<string, object> json = value as Dictionary<string, object>;
		string image = json == null ? value as string : json.GetJson<string>("Image", null);
		if (json != null)
		{
			_State.ScaleMode = json.GetJsonEnum<UIScaleMode>("ScaleMode", _State.ScaleMode);
			_State.ReflectType = json.GetJsonEnum<UIReflectType>("ReflectType", _State.ReflectType);
			_State.ColorMask = json.GetJsonColor("Color", _State.ColorMask);
		}

		if (string.IsNullOrEmpty(image))
		{
			return;
		}

		if (image.Contains("{0}"))
		{
			image = string.Format(image, _BaseUrl);
		}

		if (image.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || image.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
		{
			_State.SpriteRequest = new ImageRequest(image, WebImageScale.NONE);
		}
		else
		{
			_State.ImageName = image;
		}
	}

	private static RectOffset GetRectOffset(Dictionary<string, object> _Json, string _Key, RectOffset _Default)
	{
		float[] values = GetNumbers(_Json, _Key, new[] { "left", "right", "top", "bottom" });
		return values != null ? new RectOffset((int)values[0], (int)values[1], (int)values[2], (int)values[3]) : _Default;
	}

	#endregion

	#region Helpers

	private static float[] GetNumbers(Dictionary<string, object> _Json, string _Key, string[] _Names)
	{
		object value;
		if (_Json == null || !_Json.TryGetValue(_Key, out value) || value == null)
		{
			return null;
		}

		float[] result = new float[_Names.Length];

		List<object> list = value as List<object>;
		if (list != null)
		{
			if (list.Count < _Names.Length)
			{
				return null;
			}
			for (int i = 0; i < _Names.Length; i++)
			{
				result[i] = ToFloat(list[i]);
			}
			return result;
		}

		Dictionary<string, object> dict = value as Dictionary<string, object>;
		if (dict != null)
		{
			for (int i = 0; i < _Names.Length; i++)
			{
				object item;
				if (!dict.TryGetValue(_Names[i], out item) && !dict.TryGetValue(char.ToUpperInvariant(_Names[i][0]) + _Names[i].Substring(1), out item))
				{
					return null;
				}
				result[i] = ToFloat(item);
			}
			return result;
		}

		return null;
	}

	private static float ToFloat(object _Value)
	{
		if (_Value == null)
		{
			return 0f;
		}
		return Convert.ToSingle(_Value, CultureInfo.InvariantCulture);
	}

	private static object ToEnum(Type _Type, object _Value)
	{
		string text = _Value as string;
		if (text != null)
		{
			try
			{
				return Enum.Parse(_Type, text, true);
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		if (_Value is IConvertible)
		{
			return Enum.ToObject(_Type, Convert.ToInt64(_Value, CultureInfo.InvariantCulture));
		}

		return null;
	}

	private static bool TryParseHexColor(string _Text, out Color _Color)
	{
		_Color = Color.white;
		string hex = _Text.TrimStart('#');
		uint value;
		if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
		{
			return false;
		}

		if (hex.Length == 6)
		{
			value = (value << 8) | 0xFF;
		}

		_Color = new Color(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
		return true;
	}

	#endregion
}
