/*
 * Empty PropertyAttribute subclass that adds no data or behavior of its own.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute
{
}
