using System;
using UnityEngine;

/// <summary>
/// Device-level helpers: the support email and whether the device can record with Everyplay.
/// </summary>
public static class AppHandler
{
	private const string SUPPORT_EMAIL = "support@support.example";

	public static bool IsDeviceSupportedByEveryplay
	{
		get { return Everyplay.IsSupported(); }
	}

	/// <summary>
	/// Opens the device's mail app on a new message to support, with the device name in the body.
	/// </summary>
	public static void ComposeSupportEmail()
	{
		string body = "\n\n----\nDevice: " + SystemInfo.deviceName;
		Application.OpenURL("mailto:" + SUPPORT_EMAIL + "?subject=" + Uri.EscapeDataString("Support Request") + "&body=" + Uri.EscapeDataString(body));
	}
}
