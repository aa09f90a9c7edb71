using UnityEngine;

//This class store three constans: star key in animation, end an fall of ball.
public class TrackEdit  
{
    /// <summary>
    /// Three keys in the animation: the start, the end and where the ball falls.
    /// </summary>
    public int StartKey    = 0;
    public int EndKey      = 0;
    public int FallKey     = 0;

    public TrackEdit(int _StartKey, int _EndKey, int _FallKey)
    {
        StartKey   = _StartKey;
        EndKey     = _EndKey;
        FallKey    = _FallKey;
    }
}
