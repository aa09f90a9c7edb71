// Stand-in for the Prime31 plug-ins' AbstractManager: the MonoBehaviour base of the native
// plug-in event managers. The native side is not here, so no events ever arrive.
using UnityEngine;

namespace Prime31
{
	public abstract class AbstractManager : MonoBehaviour
	{
	}
}
