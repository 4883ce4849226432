// Holds a stand-in of the referral-link service: no link service is reachable, so the link is written to the log.
using UnityEngine;

/// <summary>
/// Referral links: a link to the game that carries the sharing user, so that an install through it
/// can be credited to them.
/// </summary>
public class BranchManager : MonoSingleton<BranchManager>
{
	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Builds the user's referral link on url. No link service or share sheet is reachable here, so the
	/// link is written to the log.
	/// </summary>
	public void ShareReferralLink(string title, string description, string imageUrl, string url)
	{
		string referrer = Parse.ParseUser.CurrentUser != null ? Parse.ParseUser.CurrentUser.ObjectId : string.Empty;
		string link = url + "?referrer=" + System.Uri.EscapeDataString(referrer);
		Debug.Log(string.Format("Branch: sharing \"{0}\" ({1}) {2} {3}", title, description, imageUrl, link));
	}
}
