using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// The game's Facebook session: sign-in, friend invites and spend logging.
/// </summary>
public class FacebookManager : MonoSingleton<FacebookManager>
{
	private static readonly List<string> READ_PERMISSIONS = new List<string> { "public_profile", "user_friends" };

	[SerializeField]
	private string m_appLinkUrl = "https://fb.me/example";

	/// <summary>
	/// The signed-in Facebook user's id; null until a login succeeds.
	/// </summary>
	public string UserID { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Logs the spend of coins or diamonds on a store transaction.
	/// </summary>
	public static void LogCreditSpend(int cost, string transactionId)
	{
		Debug.Log("Facebook: spent " + cost + " credits on " + transactionId);
	}

	/// <summary>
	/// Signs in with the read permissions and reports whether a session was granted.
	/// </summary>
	public IEnumerator Login(Action<bool> callback)
	{
		ILoginResult loginResult = null;
		FB.LogInWithReadPermissions(READ_PERMISSIONS, (ILoginResult result) => loginResult = result);

		while (loginResult == null)
		{
			yield return null;
		}

		bool isLoggedIn = FB.IsLoggedIn && !loginResult.Cancelled && string.IsNullOrEmpty(loginResult.Error);
		UserID = isLoggedIn ? AccessToken.CurrentAccessToken.UserId : null;
		callback(isLoggedIn);
	}

	public void InviteFriend(Action<IAppInviteResult> callback)
	{
		FB.Mobile.AppInvite(new Uri(m_appLinkUrl), null, (IAppInviteResult result) => callback(result));
	}
}
