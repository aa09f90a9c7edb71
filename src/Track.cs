/*
 * Holds one recorded animation as two key lists, ball keys and wheel keys, read from a binary
 * stream in either a quantized layout or a full layout, and answers time queries against them.
 * Each query first shifts the caller's time by the StartKey key's time, so caller time zero lands
 * on the start key. It then either scans consecutive key pairs or, when Optimized is set, indexes
 * keys directly as floor(time × FPS). StartKey, EndKey and FallKey on TrackEdit index into both
 * lists, so both lists must hold at least that many keys.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class Track
{
	public Track()
	{
		BallKeys = new List<BallAnimKey>();
		WheelKeys = new List<WheelAnimKey>();
		TrackEdit = new TrackEdit(0, 0, 0);
	}
	
	public Track(int _Index, BinaryReader _Reader) 
		: this()
	{
		m_Index = _Index;
		// LoadFromFile replaces the empty lists that this() created and overwrites the key indices
		// on TrackEdit.
		LoadFromFile(_Reader);
	}

	public float FPS 
	{
		get 
		{
			// The compressed loader stamps key i with time i/60 and the optimized lookups recover
			// the index as floor(t × 60), so both rely on this one value.
			return 60f;
		}
	}
	public int WinZone 
	{
		get;
		set;
	}
	public List<BallAnimKey> BallKeys
	{
		get;
		set;
	}
	public List<WheelAnimKey> WheelKeys
	{
		get;
		set;
	}
	public float LastWheelSpeed
	{
		get;
		set;
	}
	public bool Optimized
	{
		get;
		private set;
	}
	public TrackEdit TrackEdit 
	{
		get;
		private set;
	}
	
	public int Index 
	{
		get
		{
			return m_Index;
		}
	}
	public float AnimationDuration 
	{
		get 
		{
			// Takes the later of the ball and wheel times at EndKey and at StartKey, then the gap
			// clamped at zero; e.g. ends 5.0/5.2 and starts 1.0/0.9 give 5.2 − 1.0 = 4.2.
			var endttime = Mathf.Max(BallKeys[TrackEdit.EndKey].Time, WheelKeys[TrackEdit.EndKey].Time);
			var startttime = Mathf.Max(BallKeys[TrackEdit.StartKey].Time, WheelKeys[TrackEdit.StartKey].Time);
			
			return Mathf.Max(0, endttime - startttime);
		}
	}
	public float FallDuration {
		get {
			// Same scheme as AnimationDuration but ending at FallKey, so it measures start-to-fall
			// time; TrackListStore filters and sorts on it.
			var fallttime = Mathf.Max(BallKeys[TrackEdit.FallKey].Time, WheelKeys[TrackEdit.FallKey].Time);
			var startttime = Mathf.Max(BallKeys[TrackEdit.StartKey].Time, WheelKeys[TrackEdit.StartKey].Time);
			
			return Mathf.Max(0, fallttime - startttime);
		}
	}
	public float OriginDuration 
	{
		get 
		{
			// Uses raw times of the last key in each list, not shifted by StartKey, and throws on
			// an empty list.
			return Mathf.Max(BallKeys[BallKeys.Count - 1].Time, WheelKeys[WheelKeys.Count - 1].Time);
		}
	}
	public int LastKeyIndex
	{
		get
		{
			// Is −1 when both lists are empty.
			return Mathf.Max(BallKeys.Count - 1, WheelKeys.Count - 1);
		}
	}
	
	public void LoadFromFile(BinaryReader _Reader)
	{
		// This leading flag only picks the layout; Optimized, which picks the lookup path, is read
		// separately inside either layout.
		var optimized = _Reader.ReadBoolean();
		if (optimized)
		{
			LoadFromFileCompressed(_Reader);
		}
		else
		{
			LoadFromFileFull(_Reader);
		}		
	}
	
	public void LoadFromFileCompressed(BinaryReader _Reader)
	{
		// Field order here must match the stream exactly: key indices, Optimized, WinZone,
		// bounding box, sound table, ball positions, wheel angles, final wheel speed.
		TrackEdit.StartKey = _Reader.ReadInt32();
		TrackEdit.EndKey = _Reader.ReadInt32();
		TrackEdit.FallKey = _Reader.ReadInt32();
		Optimized = _Reader.ReadBoolean();
		
		WinZone = _Reader.ReadInt32();
		
		// The box gives the per-axis range that each 16-bit ball coordinate is mapped back into.
		Vector3 mins = new Vector3(_Reader.ReadSingle(), _Reader.ReadSingle(), _Reader.ReadSingle());
		Vector3 maxs = new Vector3(_Reader.ReadSingle(), _Reader.ReadSingle(), _Reader.ReadSingle());
		
		int soundCount = _Reader.ReadInt32();
		Dictionary<int, BallSound> sounds = new Dictionary<int, BallSound>();
		
		// Each entry is a 16-bit key index, a byte sound type and a byte volume mapped to 0..1
		// (255 → 1, 128 → about 0.502); a repeated key index makes Dictionary.Add throw.
		for (int i = 0; i < soundCount; i++)
		{
			sounds.Add(_Reader.ReadInt16(), new BallSound((BallSoundType)_Reader.ReadByte(), ByteToFloat(0, 1, _Reader.ReadByte())));
		}
		
		int ballKeyCount = _Reader.ReadInt32();
		// The sound carries forward: each key takes the latest table entry at or before its index,
		// so with entries at 3 and 10, keys 3–9 use entry 3, and keys before the first entry get
		// NONE at volume 0.
		BallSound sound = new BallSound(BallSoundType.NONE, 0);
		
		BallKeys = new List<BallAnimKey>();
		
		for (int i = 0; i < ballKeyCount; i++)
		{
			if (sounds.ContainsKey(i))
			{
				sound = sounds[i];
			}
			
			// Each axis maps 0..65535 linearly onto mins..maxs; with range −1..1 the value 32768
			// gives about 0.00002.
			Vector3 position = new Vector3(UShortToFloat(mins.x, maxs.x, _Reader.ReadUInt16()), 
				UShortToFloat(mins.y, maxs.y, _Reader.ReadUInt16()), 
				UShortToFloat(mins.z, maxs.z, _Reader.ReadUInt16()));
			
			// Compressed data stores no rotation, so every key gets identity and
			// ApproximateBallRotation then always yields identity.
			BallKeys.Add(new BallAnimKey(1f * i / FPS, position, Quaternion.identity, sound.Sound, sound.Volume));
		}
		
		int wheelCount = _Reader.ReadInt32();
		WheelKeys = new List<WheelAnimKey>();
		
		for (int i = 0; i < wheelCount; i++)
		{
			// Angles map 0..65535 onto 0..360 degrees, e.g. 16384 → about 90.0.
			WheelKeys.Add(new WheelAnimKey(1f * i / FPS, UShortToFloat(0, 360, _Reader.ReadUInt16())));
		}
		
		LastWheelSpeed = _Reader.ReadSingle();	
	}
	
	public void LoadFromFileFull(BinaryReader _Reader)
	{		
		// The full layout has no bounding box or sound table; each ball key carries its own time,
		// position, xyzw rotation, sound as int32 and volume.
		TrackEdit.StartKey = _Reader.ReadInt32();
		TrackEdit.EndKey = _Reader.ReadInt32();
		TrackEdit.FallKey = _Reader.ReadInt32();
		
		Optimized = _Reader.ReadBoolean();	
		
		WinZone = _Reader.ReadInt32();
		
		int ballKeyCount = _Reader.ReadInt32();
		BallKeys = new List<BallAnimKey>();
	
		
		for (int i = 0; i < ballKeyCount; i++)
		{		
			BallKeys.Add(new BallAnimKey(
				_Reader.ReadSingle(), 
				new Vector3(_Reader.ReadSingle(), _Reader.ReadSingle(), _Reader.ReadSingle()),
				new Quaternion(_Reader.ReadSingle(), _Reader.ReadSingle(), _Reader.ReadSingle(), _Reader.ReadSingle()),
				(BallSoundType)_Reader.ReadInt32(),
				_Reader.ReadSingle()
				));
		}
		
		int wheelCount = _Reader.ReadInt32();
		WheelKeys = new List<WheelAnimKey>();
	
		
		for (int i = 0; i < wheelCount; i++)
		{
			WheelKeys.Add(new WheelAnimKey(_Reader.ReadSingle(), _Reader.ReadSingle()));
		}
		
		LastWheelSpeed = _Reader.ReadSingle();	
	}
	
	/// <summary>
	/// Complete once the shifted time reaches the EndKey time; the key list itself may run past
	/// EndKey.
	/// </summary>
	public bool IsCompleteBallAnim(float _Time)
	{		
		_Time = FixBallTime(_Time);
		return _Time >= BallKeys[TrackEdit.EndKey].Time;
	}
	/// <summary>
	/// Finite difference over the segment containing the time, in units per second: keys 1/60 s
	/// apart whose positions differ by (0.1, 0, 0) give (6, 0, 0). Past EndKey, or when no segment
	/// matches, it yields zero.
	/// </summary>
	public Vector3 ApproximateBallVelocity(float _Time)
	{	
		_Time = FixBallTime(_Time);
		
		if (_Time < BallKeys[TrackEdit.EndKey].Time)
		{	
			if (!Optimized)
			{
				// Finds the first pair with key1.Time ≤ t < key2.Time, which assumes key times
				// ascend; a time exactly at the last key matches no pair.
				for (int index = 1; index < BallKeys.Count; index++)
				{
					var key1 = BallKeys[index - 1];
					var key2 = BallKeys[index];
					
					if (key2.Time > _Time && _Time >= key1.Time)
					{
						float duration = key2.Time - key1.Time;
						
						// Keys sharing a time give zero instead of a division by zero.
						if (Mathf.Approximately(duration, 0))
						{
							return Vector3.zero;
						}
						
						return (key2.Position - key1.Position) * (1f / duration);
					}
				}
			}
			else
			{			
				// Direct indexing relies on keys sitting at i/FPS: t = 0.5 gives index 30 and uses
				// keys 30 and 31; the bound keeps index + 1 inside the list.
				int index = Mathf.FloorToInt(_Time * FPS);
				
				if (index >= 0 && index < BallKeys.Count - 1)
				{
					var key1 = BallKeys[index];
					var key2 = BallKeys[index + 1];				
				
					float duration = key2.Time - key1.Time;
					
					if (Mathf.Approximately(duration, 0))
					{
						return Vector3.zero;
					}
						
					return (key2.Position - key1.Position) * (1f / duration);					
				}
			}
		}
		
		return Vector3.zero;
	}
	/// <summary>
	/// Degrees per second between the two positions after ExtensionVector.SetY with 0, measured
	/// about the origin; Vector3.Angle is unsigned (0–180), so the result carries no turning
	/// direction.
	/// </summary>
	public float ApproximateBallAngularVelocity(float _Time)
	{	
		_Time = FixBallTime(_Time);
		
		if (_Time < BallKeys[TrackEdit.EndKey].Time)
		{	
			if (!Optimized)
			{
				for (int index = 1; index < BallKeys.Count; index++)
				{
					var key1 = BallKeys[index - 1];
					var key2 = BallKeys[index];
					
					if (key2.Time > _Time && _Time >= key1.Time)
					{
						float duration = key2.Time - key1.Time;
						
						if (Mathf.Approximately(duration, 0))
						{
							return 0f;
						}
						
						return Vector3.Angle(ExtensionVector.SetY(key1.Position, 0), ExtensionVector.SetY(key2.Position, 0)) * (1f / duration);
					}
				}
			}
			else
			{			
				int index = Mathf.FloorToInt(_Time * FPS);
				
				if (index >= 0 && index < BallKeys.Count - 1)
				{
					var key1 = BallKeys[index];
					var key2 = BallKeys[index + 1];				
				
					float duration = key2.Time - key1.Time;
					
					if (Mathf.Approximately(duration, 0))
					{
						return 0f;
					}
						
					return Vector3.Angle(ExtensionVector.SetY(key1.Position, 0), ExtensionVector.SetY(key2.Position, 0)) * (1f / duration);				
				}
			}
		}
		
		return 0f;
	}
	/// <summary>
	/// Past EndKey, or when no segment matches, it holds the EndKey rotation.
	/// </summary>
	public Quaternion ApproximateBallRotation(float _Time) 
	{	
		_Time = FixBallTime(_Time);
		
		if (_Time < BallKeys[TrackEdit.EndKey].Time)
		{	
			if (!Optimized)
			{
				for (int index = 1; index < BallKeys.Count; index++)
				{
					var key1 = BallKeys[index - 1];
					var key2 = BallKeys[index];
					
					if (key2.Time > _Time && _Time >= key1.Time)
					{
						// Fraction of the way through the segment: keys at 1.0 and 1.5 with t =
						// 1.2 give 0.4.
						float t = (_Time - key1.Time) / (key2.Time - key1.Time);
						
						return Quaternion.Lerp(key1.Rotation, key2.Rotation, t);
					}
				}
			}
			else
			{			
				int index = Mathf.FloorToInt(_Time * FPS);
				
				if (index >= 0 && index < BallKeys.Count - 1)
				{
					var key1 = BallKeys[index];
					var key2 = BallKeys[index + 1];				
				
					float t = (_Time - key1.Time) / (key2.Time - key1.Time);
						
					return Quaternion.Lerp(key1.Rotation, key2.Rotation, t);				
				}
			}
		}
		
		return BallKeys[TrackEdit.EndKey].Rotation;
	}
	/// <summary>
	/// Linear interpolation between the bracketing keys; once the shifted time reaches EndKey the
	/// ball holds the EndKey position.
	/// </summary>
	public Vector3 ApproximateBallPosition(float _Time)
	{
		_Time = FixBallTime(_Time);
		
		if (_Time < BallKeys[TrackEdit.EndKey].Time)
		{	
			if (!Optimized)
			{
				for (int index = 1; index < BallKeys.Count; index++)
				{
					var key1 = BallKeys[index - 1];
					var key2 = BallKeys[index];
					
					if (key2.Time > _Time && _Time >= key1.Time)
					{
						float t = (_Time - key1.Time) / (key2.Time - key1.Time);
						
						return Vector3.Lerp(key1.Position, key2.Position, t);
					}
				}
			}
			else
			{			
				int index = Mathf.FloorToInt(_Time * FPS);
				
				if (index >= 0 && index < BallKeys.Count - 1)
				{
					var key1 = BallKeys[index];
					var key2 = BallKeys[index + 1];				
				
					float t = (_Time - key1.Time) / (key2.Time - key1.Time);
						
					return Vector3.Lerp(key1.Position, key2.Position, t);				
				}
			}
		}
		
		return BallKeys[TrackEdit.EndKey].Position;
	}
	/// <summary>
	/// The full path returns the later key's volume for the segment. The optimized path returns a
	/// frame's volume only on the first query for that frame index, remembered in
	/// m_LastVolumeFrame; repeat queries and out-of-range indices give −1, and times past EndKey
	/// give 0.
	/// </summary>
	public float ApproximateBallVolume(float _Time)
	{
		_Time = FixBallTime(_Time);
		
		if (_Time < BallKeys[TrackEdit.EndKey].Time)
		{	
			if (!Optimized)
			{
				for (int index = 1; index < BallKeys.Count; index++)
				{
					var key1 = BallKeys[index - 1];
					var key2 = BallKeys[index];
					
					if (key2.Time > _Time && _Time >= key1.Time)
					{
						return key2.Volume;
					}
				}
			}
			else
			{			
				int index = Mathf.FloorToInt(_Time * FPS);
				
				if (index >= 0 && index < BallKeys.Count - 1 && index != m_LastVolumeFrame)
				{
					var key1 = BallKeys[index];
					
					m_LastVolumeFrame = index;					
					return key1.Volume;					
				}
				
				return -1;
			}
		}
		
		return 0;
	}
	/// <summary>
	/// Note the paths differ: the full path reports the segment's later key, the optimized path the
	/// key at floor(t × FPS).
	/// </summary>
	public BallSoundType GetBallSound(float _Time)
	{
		_Time = FixBallTime(_Time);
		
		if (_Time < BallKeys[TrackEdit.EndKey].Time)
		{	
			if (!Optimized)
			{
				for (int index = 1; index < BallKeys.Count; index++)
				{
					var key1 = BallKeys[index - 1];
					var key2 = BallKeys[index];
					
					if (key2.Time > _Time && _Time >= key1.Time)
					{
						return key2.Sound;
					}
				}
			}
			else
			{			
				int index = Mathf.FloorToInt(_Time * FPS);
				
				if (index >= 0 && index < BallKeys.Count - 1)
				{
					return BallKeys[index].Sound;
				}
			}
		}
		
		return BallSoundType.NONE;
	}
	
	/// <summary>
	/// Unlike the ball check, this compares against the last wheel key rather than the EndKey key.
	/// </summary>
	public bool IsCompleteWheelAnim(float _Time)
	{
		_Time = FixWheelTime(_Time);
		
		return _Time >= WheelKeys[WheelKeys.Count - 1].Time;
	}
	/// <summary>
	/// Inside the keys, a drop in angle is read as a forward wrap: 350 → 10 at t = 0.5 lerps 350 →
	/// 370 and gives 360, so results can exceed 360. Past EndKey, or when the optimized index is
	/// out of range, it extrapolates from the EndKey angle with LastWheelSpeed as radians per
	/// second: 100° plus 1 rad/s over 0.5 s gives about 128.65°.
	/// </summary>
	public float ApproximateWheelAngle(float _Time)
	{
		_Time = FixWheelTime(_Time);
		
		if (_Time < WheelKeys[TrackEdit.EndKey].Time)
		{			
			if (!Optimized)
			{
				for (int index = 1; index < WheelKeys.Count; index++)
				{
					var key1 = WheelKeys[index - 1];
					var key2 = WheelKeys[index];
					
					if (_Time >= key1.Time && key2.Time > _Time)
					{
						float t = (_Time - key1.Time) / (key2.Time - key1.Time);
						
						if (key2.Angle >= key1.Angle)
						{						
							return Mathf.Lerp(key1.Angle, key2.Angle, t);
						}
						else
						{
							return Mathf.Lerp(key1.Angle, key2.Angle + 360, t);
						}
					}
				}
			}
			else
			{			
				int index = Mathf.FloorToInt(_Time * FPS);
				
				if (index >= 0 && index < WheelKeys.Count - 1)
				{
					var key1 = WheelKeys[index];
					var key2 = WheelKeys[index + 1];				
				
					float t = (_Time - key1.Time) / (key2.Time - key1.Time);
					
					if (key2.Angle >= key1.Angle)
					{
						return Mathf.Lerp(key1.Angle, key2.Angle, t);
					}
					else
					{
						return Mathf.Lerp(key1.Angle, key2.Angle + 360, t);
					}
				}
			}
		}
		
		var lastKey = WheelKeys[TrackEdit.EndKey];
		return lastKey.Angle + Mathf.Rad2Deg * LastWheelSpeed * (_Time - lastKey.Time);
	}
	/// <summary>
	/// Mathf.DeltaAngle takes the shortest signed difference, so 350 → 10 over 1/60 s gives 20 × 60
	/// = 1200 degrees per second. Past EndKey this returns 0, not LastWheelSpeed.
	/// </summary>
	public float ApproximateWheelSpeed(float _Time)
	{
		_Time = FixWheelTime(_Time);
		
		if (_Time < WheelKeys[TrackEdit.EndKey].Time)
		{	
			if (!Optimized)
			{
				for (int index = 1; index < WheelKeys.Count; index++)
				{
					var key1 = WheelKeys[index - 1];
					var key2 = WheelKeys[index];
					
					if (_Time >= key1.Time && key2.Time > _Time)
					{
						float duration = key2.Time - key1.Time;
						
						if (Mathf.Approximately(duration, 0))
						{
							return 0f;
						}
						
						return Mathf.DeltaAngle(key1.Angle, key2.Angle) * (1f / duration);
					}
				}
			}
			else
			{			
				int index = Mathf.FloorToInt(_Time * FPS);
				
				if (index >= 0 && index < WheelKeys.Count - 1)
				{	
					var key1 = WheelKeys[index];
					var key2 = WheelKeys[index + 1];				
				
					float duration = key2.Time - key1.Time;
					
					if (Mathf.Approximately(duration, 0))
					{
						return 0f;
					}
						
					return Mathf.DeltaAngle(key1.Angle, key2.Angle) * (1f / duration);					
				}
			}
		}
		
		return 0f;
	}
	
	/// <summary>
	/// Maps caller time, where zero is the start key, onto key-list time; with the StartKey time at
	/// 2.0, a caller time of 0.5 becomes 2.5.
	/// </summary>
	private float FixBallTime(float _Time)
	{
		return _Time + BallKeys[TrackEdit.StartKey].Time;
	}
	private float FixWheelTime(float _Time)
	{
		// Uses the same StartKey index as the ball but applies it to the wheel list.
		return _Time + WheelKeys[TrackEdit.StartKey].Time;
	}
	
	public struct BallAnimKey
	{
		public float Time;
		public Vector3 Position;
		public Quaternion Rotation;
		public BallSoundType Sound;
		public float Volume;
		
		public BallAnimKey(float _Time, Vector3 _Position, Quaternion _Rotation, BallSoundType _Sound, float _Volume)
		{
			Time = _Time;
			Position = _Position;
			Rotation = _Rotation;
			Sound = _Sound;
			Volume = _Volume;
		}
	}
	
	public struct WheelAnimKey
	{
		public float Time;
		public float Angle;
		
		public WheelAnimKey(float _Time, float _Angle)
		{
			Time = _Time;
			Angle = _Angle;
		}
	}
	
	private struct BallSound
	{
		public BallSoundType Sound;
		public float Volume;
		
		public BallSound(BallSoundType _Sound, float _Volume)
		{
			Sound = _Sound;
			Volume = _Volume;
		}
	}
	
	/// <summary>
	/// The numeric values come from member order and are stored as int32 in the full layout and as
	/// a byte in the compressed one, so reordering members changes how existing data decodes.
	/// </summary>
	public enum BallSoundType
	{
		NONE,
		METAL_STRIKE,
		WOOD_STRIKE,
		FINAL_STRIKE,
		STRIKE_OUT,
		DOT,
		LOOP_WOOD,
		LOOP_PLASTIC,
		LOOP_OUT,
		IDLE,
		LAUNCH
	}
	
	private static ushort FloatToUShort(float _Min, float _Max, float _Value)
	{
		// The cast truncates: the midpoint of the range gives 32767.5 → 32767. Mathf.Lerp clamps,
		// so values outside the range saturate at 0 or 65535.
		return (ushort)Mathf.Lerp(0f, (float)ushort.MaxValue, (_Value - _Min) / (_Max - _Min));
	}
	private static float UShortToFloat(float _Min, float _Max, float _Value)
	{
		// 0 maps to _Min and 65535 to _Max.
		return Mathf.Lerp(_Min, _Max, _Value * 1f / ushort.MaxValue);
	}
	private static byte FloatToByte(float _Min, float _Max, float _Value)
	{
		return (byte)Mathf.Lerp(0f, (float)byte.MaxValue, (_Value - _Min) / (_Max - _Min));
	}
	private static float ByteToFloat(float _Min, float _Max, float _Value)
	{
		// 0 maps to _Min and 255 to _Max; the compressed loader uses it for volumes in 0..1.
		return Mathf.Lerp(_Min, _Max, _Value * 1f / byte.MaxValue);
	}
	
	private int m_Index;
	/// <summary>
	/// Starts at −1 so that an optimized volume query at frame 0 still returns a value the first
	/// time.
	/// </summary>
	private int m_LastVolumeFrame = -1;
}
