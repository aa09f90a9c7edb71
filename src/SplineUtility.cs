/*
 * Turns a spline segment into a point list. It samples evenly spaced parameters, then repeatedly
 * removes interior points that lie almost in line with their neighbours, until a sweep removes
 * nothing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class SplineUtility
{
	public static List<Vector3> FromTo ( ISpline3 _Spline, float _Precision = 0.1f )
	{
		return FromTo ( _Spline, 0.0f, 1.0f, _Precision );
	}
	
	public static List<Vector3> FromTo ( ISpline3 _Spline, float _From, float _To, float _Precision = 0.1f )
	{
		// Reversed or nearly equal bounds give an empty list; clamping comes after this check, so
		// bounds outside 0 to 1 are pulled in rather than rejected.
		if ( _From > _To )
		{
			return new List<Vector3> ();
		}
		else if ( Mathf.Approximately ( _From, _To ) )
		{
			return new List<Vector3> ();
		}

		_From = Mathf.Clamp01 ( _From );
		_To = Mathf.Clamp01 ( _To );

		SortedDictionary<float, Vector3> Dict = new SortedDictionary<float, Vector3> ();

		Dict [ _From ] = _Spline.Get ( _From );
		Dict [ _To ] = _Spline.Get ( _To );

		// Each pass adds the odd fractions of I, whose neighbours come from earlier passes: I = 2
		// adds the midpoint, I = 4 adds the quarter points, and so on up to 129 samples.
		for ( int I = 2; I <= 128; I *= 2 )
		{
			for ( int J = 1; J < I; J += 2 )
			{
				float TPrev = _From + ( ( J - 1 ) / ( float ) I ) * ( _To - _From );
				float TNext = _From + ( ( J + 1 ) / ( float ) I ) * ( _To - _From );

				Vector3 PPrev, PNext;

				if ( !Dict.TryGetValue ( TPrev, out PPrev ) || !Dict.TryGetValue ( TNext, out PNext ) )
				{
					continue;
				}

				float T = _From + ( J / ( float ) I ) * ( _To - _From );
				Vector3 P = _Spline.Get ( T );

				Dict [ T ] = P;
			}
		}

        KeyValuePair<float, Vector3>[] SortedArray = new KeyValuePair<float, Vector3> [ Dict.Count ];
        Dict.CopyTo ( SortedArray, 0 );

		bool IsRemoved = true;

		while ( IsRemoved )
		{
			IsRemoved = false;

            SortedArray = new KeyValuePair<float, Vector3> [ Dict.Count ];
			Dict.CopyTo ( SortedArray, 0 );

            // Only odd positions are tested in a sweep, so no point is judged against a neighbour
            // removed in the same sweep; the cross product's magnitude grows with the area spanned
            // by the three points.
            for ( int I = 1; I < SortedArray.Length - 1; I += 2 )
            {
                Vector3 PPrev = SortedArray [ I - 1 ].Value;
                Vector3 PNext = SortedArray [ I + 1 ].Value;
                Vector3 P = SortedArray [ I ].Value;

                if ( Vector3.Cross ( PNext - P, PPrev - P ).magnitude < _Precision )
                {
                    Dict.Remove ( SortedArray [ I ].Key );
					IsRemoved = true;
                }
            }
		}

		return Dict.Values.ToList ();
    }
}
