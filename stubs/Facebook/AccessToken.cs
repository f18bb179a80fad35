/*
 * Stand-in for the Facebook SDK for Unity's AccessToken: the local user's token while logged in
 * (CurrentAccessToken is null otherwise). The user comes from the settings FB_USER_ID and
 * FB_USER_NAME; the token string is "local-token-" followed by the user id.
 */
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
		public DateTime ExpirationTime { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
		public string UserId { get; private set; }

		internal static string LocalUserId
		{
			get { return setting("FB_USER_ID", "local-user"); }
		}

		internal static string LocalUserName
		{
			get { return setting("FB_USER_NAME", "Local Player"); }
		}

		internal static AccessToken ForLocalUser(IEnumerable<string> permissions)
		{
			string userId = LocalUserId;
			return new AccessToken {
				TokenString = "local-token-" + userId,
				ExpirationTime = DateTime.UtcNow.AddDays(60),
				Permissions = permissions ?? new List<string> { "public_profile", "user_friends" },
				UserId = userId
			};
		}

		static string setting(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}
	}
}
