// Working replacement of the Parse client's queries over the in-memory game-server stand-in, with stand-ins of the server's own functions (ParseCloud) and of the Facebook link (ParseFacebookUtils).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseQuery<T> where T : ParseObject
	{
		readonly string m_className;

		public ParseQuery(string className) { m_className = className; }

		// The first stored object of the class; the task faults when there is none.
		public Task<T> FirstAsync()
		{
			ParseObject found = ParseObject.Stored.Find(o => o.ClassName == m_className);
			T result;
			if (found == null || !ParseObject.Convert(found, out result))
				return Task.FromException<T>(new ParseException("No results matched the query."));
			return Task.FromResult(result);
		}
	}

	// The game server's own functions are not rebuilt: every call asks for a purchase, which is refused unless a test's own call sets AcceptPurchases.
	public static class ParseCloud
	{
		public static bool AcceptPurchases;

		// An accepted call answers with the parameters it was given (when T can hold them), else default(T).
		public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
		{
			if (!AcceptPurchases)
				return Task.FromException<T>(new ParseException("The game server refused " + name + "."));
			object answer = new Dictionary<string, object>(parameters ?? new Dictionary<string, object>());
			return Task.FromResult(answer is T ? (T)answer : default(T));
		}
	}

	// Facebook sign-in is a stand-in that never grants: the server accepts no Facebook token, so no user is ever linked.
	public static class ParseFacebookUtils
	{
		public static bool IsLinked(ParseUser user)
		{
			return false;
		}

		public static Task LinkAsync(ParseUser user, string facebookId, string accessToken, DateTime tokenExpiration)
		{
			return Task.FromException(new ParseException("Facebook did not accept the access token."));
		}

		// Nothing is ever linked, so unlinking has nothing to remove.
		public static Task UnlinkAsync(ParseUser user)
		{
			return Task.CompletedTask;
		}
	}

	static class ParseStandIn
	{
		internal static void Reset()
		{
			ParseObject.ResetServer();
			ParseUser.ResetCurrent();
			ParseCloud.AcceptPurchases = false;
		}
	}
}
