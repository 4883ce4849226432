// Stand-in of the Facebook sign-in service (Facebook.Unity): is never logged in; a login or an invite reports cancelled.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		bool Cancelled { get; }
		string Error { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IAppInviteResult : IResult
	{
	}

	public class AccessToken
	{
		public string UserId { get; private set; }
		public string TokenString { get; private set; }
		public DateTime ExpirationTime { get; private set; }

		// No one ever signs in, so there is no token.
		public static AccessToken CurrentAccessToken { get { return null; } }
	}

	class CancelledResult : ILoginResult, IAppInviteResult
	{
		public bool Cancelled { get { return true; } }
		public string Error { get { return null; } }
		public string RawResult { get { return "{\"cancelled\":true}"; } }
		public AccessToken AccessToken { get { return null; } }
	}

	public static class FB
	{
		public static bool IsLoggedIn { get { return false; } }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			if (callback != null) callback(new CancelledResult());
		}

		// No one is ever logged in, so there is no session to end.
		public static void LogOut()
		{
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
			{
				if (callback != null) callback(new CancelledResult());
			}
		}
	}
}
