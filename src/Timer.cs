/// <summary>
/// Init stores a duration and zeroes Timeout; each Sample call overwrites Timeout with the given
/// time.
/// </summary>
public class Timer : ISample
{
	public float Timeout { get; set; }
	public float Duration { get; set; }


	//##############################################################################
	public void Init( float _Duration)
	{
		Duration = _Duration;
		Timeout = 0f;
	}

	//----------------------------------------------------------------------------
	public void Sample(float _Time)
	{
		Timeout = _Time;
	}
}
