// Stand-in for the MobileAppTracker (MAT) install and event tracking plug-in: nothing is measured
// or sent anywhere; the calls only note what they were given.
public static class MobileAppTracker
{
	public static bool IsInitialized { get; private set; }

	public static ulong UserID { get; private set; }

	public static void init(string _AdvertiserID, string _ConversionKey, bool _Debug)
	{
		IsInitialized = true;
	}

	public static void login(ulong _UserID)
	{
		UserID = _UserID;
	}

	public static void action(ulong _UserID, string _EventName)
	{
	}

	public static void didBecomeActive()
	{
	}

	public static void purchase(ulong _UserID, Purchase _Purchase, double _RealAmount)
	{
	}
}
