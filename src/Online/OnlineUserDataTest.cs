/*
 * Exercises the online user-data API by chaining requests. Each test first creates a new user,
 * then passes that user's id and auth token into the next request from inside the previous
 * subscription, so each step starts only after the one before has answered. CatchIgnore logs and
 * swallows errors, which ends the chain at the failing step. Any outcome other than the expected
 * one is reported with Debug.LogError. Together the tests cover client registration and login,
 * reading back stored data and friend data, and a write that reuses an old version.
 */
using UnityEngine;
using UniRx;
using Boomlagoon.JSON;
using System.Collections.Generic;

namespace Online
{
	public static class OnlineUserDataTest
	{
		public static void NewUserTest()
		{
			API.UserData.New()
				.CatchIgnore((System.Exception ex)=>Debug.LogException(ex))
				.Subscribe((resp) =>
			{
				API.Client.New(resp.UserId,resp.AuthToken)
					.CatchIgnore((System.Exception ex)=>Debug.LogException(ex))
					.Subscribe((resp2) =>
				{
					// Login needs the client id that Client.New returns, which is why it sits
					// inside that response.
					API.Client.Login(resp.UserId,resp.AuthToken,resp2.ClientId)
						.CatchIgnore((System.Exception ex)=>Debug.LogException(ex))
						.Subscribe((resp3) =>
					{
					});
				});
			});
		}
		
		public static void FriendDataTest()
		{
			API.UserData.New()
				.CatchIgnore((System.Exception ex)=>Debug.LogException(ex))
				.Subscribe((resp) =>
			{
				JSONObject friendData = new JSONObject();
				friendData.Add("test","test123");
				
				API.UserData.SetData(resp.UserId,resp.AuthToken,friendData)
					.CatchIgnore((System.Exception ex)=>Debug.LogException(ex))
					.Subscribe((resp2) =>
				{
					// Requesting friend data for the user's own id lets the test expect exactly
					// one entry, keyed by that id.
					List<string> userIds = new List<string>{resp.UserId};
					API.UserData.GetFriendData(resp.UserId,resp.AuthToken,userIds)
						.CatchIgnore((System.Exception ex)=>Debug.LogException(ex))
						.Subscribe((resp3) =>
					{
						if( resp3.UserData.Count != 1 )
						{
							Debug.LogError("resp3.UserData.Count != 1");
						}
						else
						{
							foreach( var user in resp3.UserData )
							{
								if( user.Key != resp.UserId )
								{
									Debug.LogError("user.Key != resp.UserId");
								}
							}
						}
					});
				});
			});
		}
		
		public static void SetDataTest()
		{
			API.UserData.New()
				.CatchIgnore((System.Exception ex)=>Debug.LogException(ex))
				.Subscribe((resp) =>
			{
				JSONObject userData = new JSONObject();
				userData.Add("test","test123");
				API.UserData.SetData(resp.UserId,resp.AuthToken,userData)
					.CatchIgnore((System.Exception ex)=>Debug.LogException(ex))
					.Subscribe((resp2) =>
				{
					API.UserData.GetData(resp.UserId,resp.AuthToken)
						.CatchIgnore((System.Exception ex)=>Debug.LogException(ex))
						.Subscribe((resp3) =>
					{
						// The version read just before is passed with this write, so the write
						// refers to the data as last read.
						API.UserData.SetData(resp.UserId,resp.AuthToken,userData,resp3.Version)
							.CatchIgnore((System.Exception ex)=>Debug.LogException(ex))
							.Subscribe((resp4) =>
						{
							API.UserData.GetData(resp.UserId,resp.AuthToken)
								.CatchIgnore((System.Exception ex)=>Debug.LogException(ex))
								.Subscribe((resp5) =>
							{
								if( resp5.UserData.GetString("test") != "test123" )
								{
									Debug.LogError("resp5.UserData.GetString(\"test\") != \"test123\"");
								}
							});
						});
					});
				});
			});
		}
		
		public static void ConflictTest()
		{
			API.UserData.New()
				.CatchIgnore((System.Exception ex)=>Debug.LogException(ex))
				.Subscribe((resp) =>
			{
				JSONObject userData = new JSONObject();
				userData.Add("test","test123");
				API.UserData.SetData(resp.UserId,resp.AuthToken,userData)
					.CatchIgnore((System.Exception ex)=>Debug.LogException(ex))
					.Subscribe((resp2) =>
				{
					API.UserData.SetData(resp.UserId,resp.AuthToken,userData,resp2.Version)
						.CatchIgnore((System.Exception ex)=>Debug.LogException(ex))
						.Subscribe((resp3) =>
					{
						// resp2.Version was already used by the previous write, so this write is
						// expected to fail with HTTP 409 Conflict. Any other status is logged as
						// an error, and reaching the success handler is also reported as an error.
						API.UserData.SetData(resp.UserId,resp.AuthToken,userData,resp2.Version)
							.CatchIgnore((API.ServerJsonException ex)=>{
							if( ex.StatusCode != System.Net.HttpStatusCode.Conflict )
							{
								Debug.LogErrorFormat("Failed with: {0}",ex.StatusCode);
							}
						})
							.Subscribe((resp4) =>
						{
							Debug.LogError("Online.API.UserData.SetData should have failed with conflict.");
						});
					});
				});
			});
		}
	}
}
