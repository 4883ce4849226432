using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Facebook.Unity;
using Parse;
using UnityEngine;

/// <summary>
/// The game's access to its Parse server: server time, the signed-in user's Facebook link and
/// deletion, push settings and store purchases. Parse tasks are polled once a frame from coroutines,
/// so their results are handled on the main thread.
/// </summary>
public class ParseManager : MonoSingleton<ParseManager>
{
	private const string PUSH_NOTIFICATIONS_PREFS_KEY = "AreParsePushNotificationsEnabled";
	private const string PURCHASE_FUNCTION = "purchaseItem";

	[SerializeField]
	private bool m_isUsingDebugDB;

	public bool IsUsingDebugDB
	{
		get { return m_isUsingDebugDB; }
	}

	/// <summary>
	/// Kept in PlayerPrefs under the key the settings view writes: 1 on, 0 off. On until set.
	/// </summary>
	public bool AreParsePushNotificationsEnabled
	{
		get { return PlayerPrefs.GetInt(PUSH_NOTIFICATIONS_PREFS_KEY, 1) == 1; }
		set { PlayerPrefs.SetInt(PUSH_NOTIFICATIONS_PREFS_KEY, value ? 1 : 0); }
	}

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// The value stored under key, or defaultValue when the object has no such key.
	/// </summary>
	public static T GetParseObjectData<T>(ParseObject parseObject, string key, T defaultValue)
	{
		return parseObject.ContainsKey(key) ? parseObject.Get<T>(key) : defaultValue;
	}

	/// <summary>
	/// The server's clock is the UTC clock of this machine; the time is handed over on the next frame.
	/// </summary>
	public IEnumerator GetCurrentUTCServerTime(Action<bool, DateTime> callback)
	{
		yield return null;
		callback(true, DateTime.UtcNow);
	}

	/// <summary>
	/// Links the current user to the signed-in Facebook account. Fails when Facebook has no session.
	/// </summary>
	public IEnumerator LinkAccountToFB(Action<bool> callback)
	{
		AccessToken token = AccessToken.CurrentAccessToken;

		if (token == null)
		{
			callback(false);
			yield break;
		}

		yield return WaitFor(ParseFacebookUtils.LinkAsync(ParseUser.CurrentUser, token.UserId, token.TokenString, token.ExpirationTime), callback);
	}

	public IEnumerator UnlinkAccountToFB(Action<bool> callback)
	{
		yield return WaitFor(ParseFacebookUtils.UnlinkAsync(ParseUser.CurrentUser), callback);
	}

	public IEnumerator DeleteCurrentUser(Action<bool> callback)
	{
		yield return WaitFor(ParseUser.CurrentUser.DeleteAsync(), callback);
	}

	/// <summary>
	/// Asks the game server to sell the transaction's item for its price in the given currency. Once
	/// the server accepts, the item goes into the active team's inventory and the price is taken from
	/// the team's coins or diamonds.
	/// </summary>
	public IEnumerator BuyItem(string transactionId, GameData.CurrencyType currencyType, Action<bool> callback)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>
		{
			{ "transactionId", transactionId },
			{ "currency", currencyType.ToString() }
		};

		Task<object> purchase = ParseCloud.CallFunctionAsync<object>(PURCHASE_FUNCTION, parameters);

		yield return WaitFor(purchase, (bool isSuccessful) =>
		{
			if (isSuccessful)
			{
				ApplyPurchase(transactionId, currencyType);
			}
			else
			{
				Debug.Log("Parse: purchase of " + transactionId + " refused: " + purchase.Exception.GetBaseException().Message);
			}

			callback(isSuccessful);
		});
	}

	private static void ApplyPurchase(string transactionId, GameData.CurrencyType currencyType)
	{
		Dictionary<string, object> transactions = ConfigData.GetConfigData<Dictionary<string, object>>("transaction");
		Dictionary<string, object> item = (Dictionary<string, object>)((Dictionary<string, object>)transactions["items"])[transactionId];
		Dictionary<string, object> price = (Dictionary<string, object>)item["price"];
		Team team = TeamManager.ActiveTeam;

		team.Inventory.Add((string)item["item"]);

		if (currencyType == GameData.CurrencyType.Coins)
		{
			team.Coins -= Convert.ToInt32(price["coins"]);
		}
		else
		{
			team.Diamonds -= Convert.ToInt32(price["diamonds"]);
		}
	}

	private static IEnumerator WaitFor(Task task, Action<bool> callback)
	{
		while (!task.IsCompleted)
		{
			yield return null;
		}

		callback(!task.IsFaulted && !task.IsCanceled);
	}
}
