using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The one door to the engine's PlayerPrefs. Adds the types PlayerPrefs lacks: bools are stored as
/// 0/1 ints and longs as invariant strings. Every write is saved at once, so a crash loses nothing.
/// </summary>
public static class PlayerPrefsController
{
	public static bool HasKey(string _Key)
	{
		return PlayerPrefs.HasKey(_Key);
	}

	public static void DeleteKey(string _Key)
	{
		PlayerPrefs.DeleteKey(_Key);
		PlayerPrefs.Save();
	}

	public static int GetInt(string _Key, int _Default = 0)
	{
		return PlayerPrefs.GetInt(_Key, _Default);
	}

	public static void SetInt(string _Key, int _Value)
	{
		PlayerPrefs.SetInt(_Key, _Value);
		PlayerPrefs.Save();
	}

	public static float GetFloat(string _Key, float _Default = 0f)
	{
		return PlayerPrefs.GetFloat(_Key, _Default);
	}

	public static void SetFloat(string _Key, float _Value)
	{
		PlayerPrefs.SetFloat(_Key, _Value);
		PlayerPrefs.Save();
	}

	public static string GetString(string _Key, string _Default = "")
	{
		return PlayerPrefs.GetString(_Key, _Default);
	}

	public static void SetString(string _Key, string _Value)
	{
		PlayerPrefs.SetString(_Key, _Value);
		PlayerPrefs.Save();
	}

	public static bool GetBool(string _Key, bool _Default = false)
	{
		return PlayerPrefs.GetInt(_Key, _Default ? 1 : 0) != 0;
	}

	public static void SetBool(string _Key, bool _Value)
	{
		SetInt(_Key, _Value ? 1 : 0);
	}

	/// <summary>
	/// A stored value that does not parse as a long reads as the default.
	/// </summary>
	public static long GetLong(string _Key, long _Default = 0L)
	{
		long value;
		return PlayerPrefs.HasKey(_Key) && long.TryParse(PlayerPrefs.GetString(_Key, string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : _Default;
	}

	public static void SetLong(string _Key, long _Value)
	{
		SetString(_Key, _Value.ToString(CultureInfo.InvariantCulture));
	}
}
