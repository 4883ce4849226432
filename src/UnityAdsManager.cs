using System;
using System.Collections;
using UnityEngine.Advertisements;

/// <summary>
/// Shows a rewarded ad and reports how it ended.
/// </summary>
public static class UnityAdsManager
{
	public static IEnumerator ShowAd(Action<ShowResult> callback)
	{
		while (!Advertisement.IsReady())
		{
			yield return null;
		}

		bool finished = false;
		ShowResult result = ShowResult.Failed;
		Advertisement.Show(new ShowOptions
		{
			resultCallback = showResult =>
			{
				result = showResult;
				finished = true;
			}
		});

		// The ad plays over the game; its result comes when it closes.
		while (!finished)
		{
			yield return null;
		}
		callback(result);
	}
}
