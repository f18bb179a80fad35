/*
 * Stand-in for the Facebook SDK for Unity's AccessToken: the local user's token while logged in
 * (CurrentAccessToken is null otherwise). The user comes from the settings FB_USER_ID and
 * FB_USER_NAME; the token string is "local-token-" followed by the base64 of "<user id>\n<name>",
 * which the game server stand-in (stubs/GameServer) reads as Facebook's answer for that token.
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
				TokenString = "local-token-" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(userId + "\n" + LocalUserName)),
				ExpirationTime = DateTime.UtcNow.AddDays(60),
				Permissions = permissions ?? new List<string> { "public_profile", "user_friends" },
				UserId = userId
			};
		}

		/// <summary>The setting FB_FRIENDS: "id[:first name]" entries separated by commas.</summary>
		internal static string LocalUserFriends
		{
			get { return setting("FB_FRIENDS", ""); }
		}

		static string setting(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}
	}
}
