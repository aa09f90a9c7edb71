/*
 * Parses version strings into up to four integer parts and compares them part by part, treating
 * any missing part as -1.
 */
using System;
using System.Linq;

using UnityEngine;


public class Version
{
	/// <summary>
	/// 'b' splits like a dot, so 1.2b3 gives the parts 1, 2 and 3.
	/// </summary>
	private static readonly char[] SEPARATOR = { '.', 'b' };

	private int[] m_VersionArray;

	//----------------------------------------------------------------------------
	public int Major
	{
		get { return m_VersionArray != null && m_VersionArray.Length > 0 ? m_VersionArray[0] : -1; }
	}

	//----------------------------------------------------------------------------
	public int Minor
	{
		get { return m_VersionArray != null && m_VersionArray.Length > 1 ? m_VersionArray[1] : -1; }
	}

	//----------------------------------------------------------------------------
	public int Revision
	{
		get { return m_VersionArray != null && m_VersionArray.Length > 2 ? m_VersionArray[2] : -1; }
	}

	//----------------------------------------------------------------------------
	public int Build
	{
		get { return m_VersionArray != null && m_VersionArray.Length > 3 ? m_VersionArray[3] : -1; }
	}

	//----------------------------------------------------------------------------
	public static bool TryParse(string _Input, out Version _Result)
	{
		// On failure _Result is still a new instance whose parts all read -1.
		_Result = new Version();

		try {
			// A non-integer part, such as the empty one in 1..2, makes Convert throw, as does a
			// null input, and either case returns false.
			_Result.m_VersionArray = _Input.Split(SEPARATOR).Select(s => Convert.ToInt32(s)).ToArray();
			return true;
		} catch (Exception) {
			return false;
		}
	}

	//----------------------------------------------------------------------------
	public bool NewerThan(Version _OtherVersion)
	{
		// Missing parts count as -1, so 1.2.0 is newer than 1.2, and equal versions return false.
		if (Major != _OtherVersion.Major) return Major > _OtherVersion.Major;
		if (Minor != _OtherVersion.Minor) return Minor > _OtherVersion.Minor;
		if (Revision != _OtherVersion.Revision) return Revision > _OtherVersion.Revision;
		return Build > _OtherVersion.Build;
	}
}
