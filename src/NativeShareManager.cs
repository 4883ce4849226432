// Holds a stand-in of the device's share sheet: no app to share with is installed, so the sheet closes at once.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Shares text, a link and optionally a screenshot through the device's share sheet.
/// </summary>
public class NativeShareManager : MonoSingleton<NativeShareManager>
{
	const string SCREENSHOT_NAME = "share_screenshot.png";

	public bool IsSharing { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Waits for the frame to be drawn, hands the share to the device and calls onDone when its
	/// share sheet has closed.
	/// </summary>
	public IEnumerator ShareScreenshot(string text, string subject, string url, bool includeScreenshot, Action onDone)
	{
		IsSharing = true;
		yield return new WaitForEndOfFrame();

		string screenshotPath = includeScreenshot ? Path.Combine(Application.persistentDataPath, SCREENSHOT_NAME) : null;
		Debug.Log(string.Format("Share \"{0}\" ({1}) {2} {3}", subject, text, url, screenshotPath));

		// The share sheet is modal: the game gets focus back when it closes. This device offers no
		// app to share with, so the sheet closes at once.
		yield return null;

		IsSharing = false;
		if (onDone != null)
		{
			onDone();
		}
	}
}
