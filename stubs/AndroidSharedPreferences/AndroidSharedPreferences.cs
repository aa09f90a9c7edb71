// Stand-in for the Android plug-in wrapper over a SharedPreferences file of the sibling apps.
// This machine has no Android settings files, so every file reads as empty: no key is there and
// each read returns its default.
public class AndroidSharedPreferences
{
	public string Name { get; private set; }

	public AndroidSharedPreferences(string _Name)
	{
		Name = _Name;
	}

	public bool ContainsKey(string _Key)
	{
		return false;
	}

	public string GetString(string _Key, string _Default)
	{
		return _Default;
	}

	public int GetInt(string _Key, int _Default)
	{
		return _Default;
	}

	public bool GetBoolean(string _Key, bool _Default)
	{
		return _Default;
	}
}
