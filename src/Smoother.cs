/*
 * Moves Phase toward 1 while enabled and toward 0 while disabled, at Speed per second, and
 * Evaluate eases between two values by that phase.
 */
using UnityEngine;

public class Smoother
{
	public Smoother ( float _Speed, bool _Enable )
	{
		Speed = _Speed;
		Enable = _Enable;
		Phase = _Enable ? 1.0f : 0.0f;
	}

    public Smoother ( float _Speed )
    {
        Speed = _Speed;
    }

    public Smoother ()
    {
        Speed = 1;
    }

	public float Phase { get; set; }
	public bool Enable { get; set; }
	public float Speed { get; set; }

	public void Update ()
	{
		if ( Enable && Phase != 1 )
		{
			// At Speed 2 a full swing takes half a second; clamping lands exactly on 1, so the
			// check above then stops further updates.
			Phase = Mathf.Clamp01 ( Phase + Time.deltaTime * Speed );
		}
		else if ( !Enable && Phase != 0 )
		{
			Phase = Mathf.Clamp01 ( Phase - Time.deltaTime * Speed );
		}
    }

	public float Evaluate ( float _Min, float _Max ) { return Mathf.SmoothStep ( _Min, _Max, Phase ); }
}
