/*
 * Converts a Nullable reference to bool: true whenever it is non-null.
 */
using UnityEngine;

public class Nullable
{
    public static implicit operator bool(Nullable o)
    {
        return !(o == null);
    }
}
