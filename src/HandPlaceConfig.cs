/*
 * Wraps one root transform given at construction; it cannot be changed afterwards.
 */
using UnityEngine;

public class HandPlaceConfig  
{
    public Transform HandRoot { get; private set; }

    public HandPlaceConfig(Transform _HandRoot)
    {
        HandRoot = _HandRoot;
    }

}
