/*
 * Loads every Track for one combination of table type, ball and wheel speed from a resource whose
 * name is built from those three, then hands tracks out by number. The stream holds a start ball
 * point, a start wheel speed, a count, and then that many tracks read back to back. Tracks whose
 * LastWheelSpeed is about zero are logged and dropped. Any exception while reading discards all
 * tracks and leaves the list empty.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

public class TrackList
{
	public TrackList(RouletteType _Type, BallType _Ball, WheelSpeed _WheelSpeed)
    {
		Type = _Type;
		Ball = _Ball;
		WheelSpeed = _WheelSpeed;
		
		Tracks = new List<Track>();
		
		try
		{
			// A missing resource yields a null reader; the first read then throws, and the catch
			// below leaves Tracks empty.
			using (var reader = GetReader(_Type, _Ball, _WheelSpeed))
			{
				StartBallPoint = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());	
				StartWheelSpeed = reader.ReadSingle();
								
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					// Tracks must be read in sequence because each one consumes its own bytes; the
					// index is the file position, so after a dropped track Index no longer matches
					// list position.
					var track = new Track(i, reader);
					
					if (Mathf.Approximately(0, track.LastWheelSpeed))
					{
						Print.LogError("Invalid animation " + i + " (type: " + _Type + ", ball: " + _Ball + ", speed:" + _WheelSpeed + ")");
						continue;
					}
					
					Tracks.Add(track);
				}
			}
		}
		catch (Exception exc)
		{
			Print.LogError(exc.ToString());
			
			Tracks = new List<Track>();			
		}
    }
	
	public List<Track> Tracks
	{
		get;
		private set;
	}
	public Vector3 StartBallPoint
	{
		get;
		set;
	}
	public float StartWheelSpeed 
	{
		get;
		set;
	}
	private RouletteType Type
	{
		get;
		set;
	}
	private BallType Ball 
	{
		get;
		set;
	}
	private WheelSpeed WheelSpeed
	{
		get;
		set;
	}
	
	public Track GetTrack(int _Magic)
	{	
		if (Tracks.Count == 0)
		{
			return null;
		}

		// Picks by remainder, e.g. 10 with 4 tracks gives index 2; this expects a non-negative
		// number.
		return Tracks[_Magic % Tracks.Count];
	}
	
	public void Add(Track _Track)
	{
		Tracks.Add(_Track);
	}
	
	private BinaryReader GetReader(RouletteType _Type, BallType _Ball, WheelSpeed _WheelSpeed)
	{
		string resourceName = GetListFileName(_Type, _Ball, _WheelSpeed);
		var res = Resources.Load<TextAsset>(resourceName);
		
		if (res != null)
		{
			return new BinaryReader(new MemoryStream(res.bytes));
		}
		
		Print.LogError("Couldn't load reader: " + resourceName);
		return null;
	}	
	
	public static string GetListFileName(RouletteType _Type, BallType _Ball, WheelSpeed _WheelSpeed)
	{
		// American, B18, FAST gives "RouletteR38B18FAST"; any value without a case contributes an
		// empty part.
		return string.Format("Roulette{0}{1}{2}", GetPartNameByRoulette(_Type), GetPartNameByBall(_Ball), GetPartNameByWheelSpeed(_WheelSpeed));
	}
	
	public static string GetPartNameByRoulette(RouletteType _Type)
	{
		switch (_Type)
		{
		case RouletteType.American:
			return "R38";
		case RouletteType.French:
		case RouletteType.European:
			return "R37";		
		}
		
		return string.Empty;
	}
	
	public static string GetPartNameByBall(BallType _Ball)
	{
		switch (_Ball)
		{
		case BallType.B18:
			return "B18";
		case BallType.B21:
			return "B21";		
		default:
			return string.Empty;
		}
	}
	
	public static string GetPartNameByWheelSpeed(WheelSpeed _Wheel)
	{
		switch (_Wheel)
		{
		case WheelSpeed.FAST:
			return "FAST";
		case WheelSpeed.SLOW:
			return "SLOW";		
		default:
			return string.Empty;
		}
	}
}
