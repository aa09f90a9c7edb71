using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using UnityEngine;

/// <summary>
/// The device's facts and services. What the running machine can tell is computed here; what
/// only the phone's native plug-in knows (content providers, review dialog, battery, clipboard,
/// SDK ids from the package) stands in stubs/HWUtils.
/// </summary>
public static partial class HWUtils
{
	/// <summary>
	/// Raised when the system warns that memory runs low.
	/// </summary>
	public static event Action MemoryWarning;

	internal static void RaiseMemoryWarning()
	{
		if (MemoryWarning != null)
			MemoryWarning();
	}

	#region Application
	public static string getBundleIdentifier()
	{
		return Application.identifier;
	}

	public static string getBundleDisplayName()
	{
		return Application.productName;
	}

	/// <summary>
	/// A link may be opened when it is an absolute URI of a scheme the machine handles.
	/// </summary>
	public static bool canOpenUrl(string _Url)
	{
		Uri uri;
		return Uri.TryCreate(_Url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeMailto);
	}

	/// <summary>
	/// The log file's bytes to attach to a support request; null when it cannot be read.
	/// </summary>
	public static byte[] SaveLogToFile(string _Path)
	{
		try
		{
			if (!File.Exists(_Path))
				return null;
			using (var stream = new FileStream(_Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (var memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				return memory.ToArray();
			}
		}
		catch (Exception e)
		{
			Print.LogWarning("[HWUtils] Can't read log " + _Path + ": " + e.Message);
			return null;
		}
	}
	#endregion

	#region System
	public static string getOSVersion()
	{
		return Environment.OSVersion.VersionString;
	}

	public static string getDeviceType()
	{
		return SystemInfo.deviceModel;
	}

	/// <summary>
	/// The user interface language as a lower-case code ("en", "pt-br"); English when the system
	/// names none.
	/// </summary>
	public static string getCurrentLanguage()
	{
		CultureInfo culture = CultureInfo.CurrentUICulture;
		return string.IsNullOrEmpty(culture.Name) ? "en" : culture.Name.ToLowerInvariant();
	}

	public static string getLanguageCode()
	{
		CultureInfo culture = CultureInfo.CurrentUICulture;
		return string.IsNullOrEmpty(culture.Name) ? "en" : culture.TwoLetterISOLanguageName;
	}

	public static string getCountryCode()
	{
		try
		{
			return new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName;
		}
		catch (ArgumentException)
		{
			return string.Empty;
		}
	}

	public static string getTimeZone()
	{
		return TimeZoneInfo.Local.Id;
	}
	#endregion

	#region Identifiers
	/// <summary>
	/// The device's identifiers the server may know the player by, joined by commas.
	/// </summary>
	public static string getUDIDList(string _Magic)
	{
		return string.Join(",", new[] { SystemInfo.deviceUniqueIdentifier, _Magic, getMacAddr() }.Where(_Id => !string.IsNullOrEmpty(_Id)).ToArray());
	}

	public static string getOpenUDID()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	/// <summary>
	/// The hardware address of the first working network adapter, as hex digits; empty when
	/// there is none.
	/// </summary>
	public static string getMacAddr()
	{
		try
		{
			NetworkInterface adapter = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(_Adapter =>
				_Adapter.OperationalStatus == OperationalStatus.Up && _Adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback
				&& _Adapter.GetPhysicalAddress().GetAddressBytes().Length > 0);
			return adapter == null ? string.Empty : adapter.GetPhysicalAddress().ToString();
		}
		catch (NetworkInformationException)
		{
			return string.Empty;
		}
	}
	#endregion

	#region Memory and disk
	/// <summary>
	/// The machine's memory, in megabytes.
	/// </summary>
	public static long GetTotalRAM()
	{
		return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024);
	}

	/// <summary>
	/// The memory not in use, in kilobytes.
	/// </summary>
	public static long GetAvailableMemory()
	{
		GCMemoryInfo info = GC.GetGCMemoryInfo();
		return Math.Max(0L, info.TotalAvailableMemoryBytes - info.MemoryLoadBytes) / 1024;
	}

	public static bool GetLowMemoryFlag()
	{
		GCMemoryInfo info = GC.GetGCMemoryInfo();
		return info.MemoryLoadBytes >= info.HighMemoryLoadThresholdBytes;
	}

	/// <summary>
	/// Free bytes on the disk holding the path.
	/// </summary>
	public static long getFreeDiskSpace(string _Path)
	{
		try
		{
			string root = Path.GetPathRoot(Path.GetFullPath(string.IsNullOrEmpty(_Path) ? "." : _Path));
			return new DriveInfo(root).AvailableFreeSpace;
		}
		catch (Exception e)
		{
			Print.LogWarning("[HWUtils] Can't read free space of " + _Path + ": " + e.Message);
			return 0L;
		}
	}
	#endregion
}
