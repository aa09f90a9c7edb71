/*
 * Exposes Unity's cache and persistent data paths and joins any number of segments with
 * Path.Combine.
 */
using UnityEngine;
using System.IO;

public static class HWPath
{
	public	static	string	TemporaryCachePath
	{
		get
		{
			return	Application.temporaryCachePath;
		}
	}

	public	static	string	PersistentDataPath
	{
		get
		{
			return	Application.persistentDataPath;
		}
	}

	public	static	string	Combine(string _Path1, string _Path2, params string[] _Pathes)
	{
		// Folds left: Combine("a","b","c") becomes Combine(Combine("a","b"),"c"), giving a/b/c.
		string	path	= Combine(_Path1, _Path2);
		foreach(string item in _Pathes)
		{
			path	= Combine(path, item);
		}
		return	path;
	}

	public	static	string	Combine(string _Path1, string _Path2)
	{
		return	Path.Combine(_Path1, _Path2);
	}
}
