// Stand-in for the Tapjoy SDK's static event surface (namespace TapjoyUnity): the offerwall and
// rewarded-video service is not here, so no video ever starts, fails or completes.
using System;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static event Action OnVideoStart;

		public static event Action<string> OnVideoError;

		public static event Action OnVideoComplete;
	}
}
