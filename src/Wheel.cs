/*
 * Sets the wheel's Y angle from a time value and measures its world angular velocity every frame.
 * Init must supply the Roulette before Play, because Play reads it to choose the timeline. Without
 * a track the wheel turns at the start speed. With a track it turns at that speed, may speed up
 * over a set time, and after the ball drop follows the track's wheel curve. While playing, time
 * comes from Sample; after Stop, Update takes it from the real clock.
 */
using UnityEngine;

public class Wheel : MonoBehaviour, ISample
{
	public float WorldAngularVelocity { get; private set; }

	/// <summary>
	/// Constant acceleration in degrees per second squared; it is zero when there is no
	/// acceleration phase, which also avoids dividing by zero.
	/// </summary>
	private float WheelAcceleration
	{
		get
		{
			if (Mathf.Approximately(this.m_AccelerationTime, 0f))
			{
				return 0f;
			}
			// Difference between the target speed and the start speed in degrees per second,
			// spread over the acceleration time; Mathf.Rad2Deg converts radians to degrees.
			return (this.m_FinishWheelSpeed - this.m_Roulette.CurrentTrackDesc.WheelStartSpeed * Mathf.Rad2Deg) / this.m_AccelerationTime;
		}
	}

	/// <summary>
	/// Angle covered during the acceleration phase, v0·t + a·t²/2: with a start speed of 57.3°/s, a
	/// finish speed of 114.6°/s and 2 seconds, the acceleration is 28.65°/s² and the path is 114.6
	/// + 57.3 = 171.9 degrees.
	/// </summary>
	private float AcceleratedWheelPath
	{
		get
		{
			if (Mathf.Approximately(this.m_AccelerationTime, 0f))
			{
				return 0f;
			}
			return this.m_Roulette.CurrentTrackDesc.WheelStartSpeed * Mathf.Rad2Deg * this.m_AccelerationTime + this.WheelAcceleration * this.m_AccelerationTime * this.m_AccelerationTime / 2f;
		}
	}

	/// <summary>
	/// Linear search that returns the first index of the cell in the array, or -1 when the cell is
	/// absent.
	/// </summary>
	public static int GetNumberIndexByCellType(CellType[] _WhellCells, CellType _Cell)
	{
		for (int i = 0; i < _WhellCells.Length; i++)
		{
			if (_WhellCells[i] == _Cell)
			{
				return i;
			}
		}
		return -1;
	}

	public static CellType[] GetCells(RouletteType _Type)
	{
		switch (_Type)
		{
		case RouletteType.European:
		case RouletteType.French:
			return Wheel.WHEEL_TYPE_37;
		case RouletteType.American:
			return Wheel.WHEEL_TYPE_38;
		default:
			return null;
		}
	}

	public void Init(Roulette _Roulette)
	{
		this.m_Roulette = _Roulette;
	}

	public void Play(float _BeginTime, TrackListStore.TrackDesc _Track = null, float _FinishTime = -1f)
	{
		this.m_FinishTime = _FinishTime;
		this.m_FinishWheelSpeed = this.m_Roulette.CurrentTrackDesc.WheelStartSpeed * Mathf.Rad2Deg;
		this.m_AccelerationTime = 0f;
		// With no previous track, the time elapsed since the drop is carried over. A new track
		// puts its loop start that far before _BeginTime, while no track shifts the drop time so
		// the wheel keeps its phase.
		if (this.m_Track == null)
		{
			float timeSinceDrop = this.m_CurrTime - this.m_DropTime;
			if (_Track != null)
			{
				this.m_LoopTime = _BeginTime - timeSinceDrop;
				this.m_DropTime = this.m_Roulette.Ball.DropTime;
				// A finish time adds an acceleration phase that ends at _FinishTime and whose
				// target is the track's wheel speed at its start.
				if (this.m_FinishTime >= 0f)
				{
					this.m_AccelerationTime = _FinishTime - _BeginTime;
					this.m_FinishWheelSpeed = _Track.Track.ApproximateWheelSpeed(0f);
				}
			}
			else
			{
				this.m_DropTime = _BeginTime - timeSinceDrop;
			}
		}
		else
		{
			this.m_DropTime = _BeginTime;
		}
		this.m_Free = false;
		this.m_Track = _Track;
		this.m_CurrTime = _BeginTime;
		// Resets the pose to a -90 degree turn about X before sampling sets the Y angle.
		base.transform.rotation = Quaternion.identity;
		base.transform.Rotate(-90f, 0f, 0f);
	}

	public void Stop(float _EndTime)
	{
		// Stores the offset between the real clock and _EndTime, so Update later samples at
		// _EndTime plus the real time passed since Stop.
		this.m_CurrTime = Time.time - _EndTime;
		this.m_Free = true;
		if (this.m_Track != null)
		{
			this.InnerSample(_EndTime);
		}
	}

	public void Sample(float _Time)
	{
		// While the wheel is free, Update drives the time, so external samples are ignored.
		if (this.m_Free)
		{
			return;
		}
		this.m_CurrTime = _Time;
		this.InnerSample(_Time);
	}

	private void Update()
	{
		this.UpdateW();
		if (this.m_Free && this.m_Track != null)
		{
			this.InnerSample(Time.time - this.m_CurrTime);
		}
	}

	private void UpdateW()
	{
		float y = base.transform.eulerAngles.y;
		float y2 = y - this.m_PrevRotationY;
		this.m_PrevRotationY = base.transform.eulerAngles.y;
		this.WorldAngularVelocity = y2 / Time.deltaTime;
	}

	private void InnerSample(float _Time)
	{
		if (this == null || base.transform == null)
		{
			return;
		}
		float timeSinceDrop = _Time - this.m_DropTime;
		Vector3 eulerAngles = base.transform.eulerAngles;
		// Without a track, the angle grows linearly from StartWheelAngle at the start speed.
		if (this.m_Track == null)
		{
			eulerAngles.y = this.m_Roulette.CurrentTrackDesc.WheelStartSpeed * Mathf.Rad2Deg * timeSinceDrop + this.m_Roulette.CurrentTrackDesc.StartWheelAngle;
		}
		else if (timeSinceDrop >= 0f)
		{
			// After the drop the angle is the spin up to the drop plus the track's own wheel
			// curve, so both parts join at timeSinceDrop = 0.
			eulerAngles.y = this.m_Roulette.CurrentTrackDesc.WheelStartSpeed * Mathf.Rad2Deg * (this.m_DropTime - this.m_AccelerationTime - this.m_LoopTime) + this.AcceleratedWheelPath + this.m_Track.Track.ApproximateWheelAngle(timeSinceDrop);
		}
		else
		{
			// Before the drop, time up to the drop minus the acceleration time runs at constant
			// speed and the rest accelerates. For example, loop 0, drop 10, acceleration 2 and
			// _Time 9 give 8 constant seconds and 1 accelerated second.
			float accelerationElapsed = _Time - (this.m_DropTime - this.m_AccelerationTime);
			float acceleratedTime = Mathf.Clamp(accelerationElapsed, 0f, this.m_AccelerationTime);
			float constantSpeedTime = UnityEngine.Mathf.Clamp(_Time, this.m_LoopTime, this.m_DropTime - this.m_AccelerationTime);
			eulerAngles.y = this.m_Roulette.CurrentTrackDesc.StartWheelAngle + this.m_Roulette.CurrentTrackDesc.WheelStartSpeed * Mathf.Rad2Deg * (constantSpeedTime - this.m_LoopTime + acceleratedTime) + this.WheelAcceleration * acceleratedTime * acceleratedTime / 2f;
		}
		// Reversed tracks negate the angle, so the wheel turns the other way.
		if (this.m_Roulette.TrackReverse)
		{
			eulerAngles.y = -eulerAngles.y;
		}
		base.transform.eulerAngles = eulerAngles;
	}

	/// <summary>
	/// Time of the ball drop on the sampling timeline; InnerSample handles the times before and
	/// after it differently.
	/// </summary>
	private float m_DropTime;

	private float m_LoopTime;

	/// <summary>
	/// The last sampled time, or after Stop the offset between Time.time and the stop time.
	/// </summary>
	private float m_CurrTime;

	private float m_FinishTime;

	private float m_AccelerationTime;

	private float m_FinishWheelSpeed;

	/// <summary>
	/// True after Stop, when Update instead of Sample advances the wheel.
	/// </summary>
	private bool m_Free;

	private float m_PrevRotationY;

	private TrackListStore.TrackDesc m_Track;

	private Roulette m_Roulette;

	/// <summary>
	/// Cell order for the 38-cell wheel; positions returned by GetNumberIndexByCellType are indexes
	/// into it.
	/// </summary>
	private static readonly CellType[] WHEEL_TYPE_38 = new CellType[]
	{
		CellType.Number1,
		CellType.Number13,
		CellType.Number36,
		CellType.Number24,
		CellType.Number3,
		CellType.Number15,
		CellType.Number34,
		CellType.Number22,
		CellType.Number5,
		CellType.Number17,
		CellType.Number32,
		CellType.Number20,
		CellType.Number7,
		CellType.Number11,
		CellType.Number30,
		CellType.Number26,
		CellType.Number9,
		CellType.Number28,
		CellType.Number0,
		CellType.Number2,
		CellType.Number14,
		CellType.Number35,
		CellType.Number23,
		CellType.Number4,
		CellType.Number16,
		CellType.Number33,
		CellType.Number21,
		CellType.Number6,
		CellType.Number18,
		CellType.Number31,
		CellType.Number19,
		CellType.Number8,
		CellType.Number12,
		CellType.Number29,
		CellType.Number25,
		CellType.Number10,
		CellType.Number27,
		CellType.Number00
	};

	public static readonly CellType[] WHEEL_TYPE_37 = new CellType[]
	{
		CellType.Number23,
		CellType.Number8,
		CellType.Number30,
		CellType.Number11,
		CellType.Number36,
		CellType.Number13,
		CellType.Number27,
		CellType.Number6,
		CellType.Number34,
		CellType.Number17,
		CellType.Number25,
		CellType.Number2,
		CellType.Number21,
		CellType.Number4,
		CellType.Number19,
		CellType.Number15,
		CellType.Number32,
		CellType.Number0,
		CellType.Number26,
		CellType.Number3,
		CellType.Number35,
		CellType.Number12,
		CellType.Number28,
		CellType.Number7,
		CellType.Number29,
		CellType.Number18,
		CellType.Number22,
		CellType.Number9,
		CellType.Number31,
		CellType.Number14,
		CellType.Number20,
		CellType.Number1,
		CellType.Number33,
		CellType.Number16,
		CellType.Number24,
		CellType.Number5,
		CellType.Number10
	};
}
