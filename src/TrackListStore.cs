/*
 * Merges the FAST and SLOW track lists for one table and ball into a single pool sorted by
 * AnimationDuration, tagging each track with its speed and its list's start wheel speed. GetTrack
 * either picks from the pool by number modulo its size, or, given a millisecond window, picks
 * among tracks whose FallDuration falls inside it. In that case it sets FreeSpinDuration to the
 * time left until the window's upper end. Returned descriptors are shared objects, so each pick
 * overwrites FreeSpinDuration on the one it returns.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class TrackListStore
{
	public class TrackDesc
	{
		public TrackDesc()
		{
		}
		
		public WheelSpeed WheelSpeed
		{
			get;
			set;
		}
		public float WheelStartSpeed
		{
			get;
			set;
		}
		public Track Track
		{
			get;
			set;
		}
		public Vector3 StartBallPoint 
		{
			get
			{
				return Track.BallKeys[Track.TrackEdit.StartKey].Position;
			}
		}
		public float StartWheelAngle 
		{
			get
			{
				return Track.WheelKeys[Track.TrackEdit.StartKey].Angle;
			}
		}
		
		public float FreeSpinDuration 
		{
			get;
			set;
		}
	}
	
	public TrackListStore(RouletteType _Type, BallType _Ball)
	{
		// Create tracks lists
		var fastTrackList = new TrackList(_Type, _Ball, WheelSpeed.FAST);
		var slowTrackList = new TrackList(_Type, _Ball, WheelSpeed.SLOW);

		m_Fast = fastTrackList;
		m_Slow = slowTrackList;

		// Merge tracks to get one sorted list
		foreach (var track in m_Fast.Tracks)
		{
			m_Tracks.Add(new TrackDesc() { WheelSpeed = WheelSpeed.FAST, Track = track, WheelStartSpeed = m_Fast.StartWheelSpeed});
		}
		
		foreach (var track in m_Slow.Tracks)
		{
			m_Tracks.Add(new TrackDesc() { WheelSpeed = WheelSpeed.SLOW, Track = track, WheelStartSpeed = m_Slow.StartWheelSpeed});
		}
		
		m_Tracks.Sort(CompareTracks);
	}
	
	public TrackDesc GetTrack(int _Magic, float _Min = -1, float _Max = -1)
    {		
		// Converts milliseconds to seconds; the −1 defaults become −0.001, which triggers the
		// no-window branch below.
		_Min /= 1000;
		_Max /= 1000;
		
		int minIndex = -1;
		int maxIndex = -1;
		
		int index = 0;
		bool targetDurationIsNotSet = (_Min < 0) || (_Max <= 0);
		
		if (targetDurationIsNotSet)
		{
			var resultTrack = m_Tracks.Count == 0 ? null : m_Tracks[_Magic % m_Tracks.Count];
			if (resultTrack != null)
			{
				resultTrack.FreeSpinDuration = 0;
			}
			return resultTrack;
		}
		
		var tracksByFall = new List<TrackDesc>(m_Tracks);
		// A sorted copy is used so that m_Tracks keeps its AnimationDuration order for the modulo
		// picks.
		tracksByFall.Sort((_A, _B) => _A.Track.FallDuration.CompareTo(_B.Track.FallDuration));
		
		foreach(var track in tracksByFall)
		{
			// minIndex is the first track whose fall time lies in range; maxIndex the last before
			// one reaches _Max. The break relies on tracksByFall being ordered by FallDuration.
			if (minIndex == -1 && track.Track.FallDuration >= _Min && track.Track.FallDuration < _Max)
			{
				minIndex = index;
			}
			
			if (track.Track.FallDuration < _Max)
			{
				maxIndex = index;
			}
			else
			{
				break;
			}
			
			index++;
		}
		
		// With no fall time inside the window, it logs and falls back to the plain modulo pick
		// with no free spin.
		if (minIndex == -1 || maxIndex == -1)
		{
			Print.LogError(string.Format("Couldn't find track, magic: {0}, min: {1}, max: {2}", _Magic, _Min, _Max));
			
			var resultTrack = m_Tracks.Count == 0 ? null : m_Tracks[_Magic % m_Tracks.Count];
			if (resultTrack != null)
			{
				resultTrack.FreeSpinDuration = 0;
			}
			return resultTrack;
		}
		
		// With a window of 2–5 s and sorted falls 1, 2.5, 3, 4.8, 6, minIndex is 1 and maxIndex is
		// 3; magic 7 gives 7 % 3 = 1, so index 2 (fall 3) is chosen with free spin 5 − 3 = 2.
		var selectedTrack = tracksByFall[minIndex + (_Magic % (maxIndex - minIndex + 1))];		
		selectedTrack.FreeSpinDuration = _Max - selectedTrack.Track.FallDuration;
		return selectedTrack;
	}
	
	/// <summary>
	/// Durations that are approximately equal compare as equal; List.Sort is unstable, so their
	/// relative order is not fixed.
	/// </summary>
	private static int CompareTracks(TrackDesc _Track1, TrackDesc _Track2)
	{	
		var track1Len = _Track1.Track.AnimationDuration;
		var track2Len = _Track2.Track.AnimationDuration;
		
		if (Mathf.Approximately(track1Len, track2Len))
		{
			return 0;
		}
		
		return track1Len < track2Len ? -1 : 1;
	}
	
	private TrackList m_Fast;
	private TrackList m_Slow;
	private List<TrackListStore.TrackDesc> m_Tracks = new List<TrackListStore.TrackDesc>();
}
