/*
 * Wraps the Facebook endpoints: each method puts its arguments into a JSON body, posts it through
 * ServerJsonAPI and maps the reply into a small response struct. Login exchanges Facebook
 * credentials for the game's own UserId and AuthToken, which Register and GetUserIdList then send
 * back. Empty response structs only report success.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using UniRx;

namespace Online.API
{
    public static class Facebook
    {
        /// <summary>
        /// Carries no data; a value means the server accepted the registration.
        /// </summary>
        public struct RegisterResponse
        {
        }

        public static IObservable<RegisterResponse> Register(string UserId, string AuthToken, string FacebookId, string FacebookAccessToken)
        {
            JSONObject request = new JSONObject();
            request.Add("UserId", UserId);
            request.Add("AuthToken", AuthToken);
            request.Add("FacebookId", FacebookId);
            request.Add("FacebookAccessToken", FacebookAccessToken);

            return ServerJsonAPI.POST<RegisterResponse>("/API/Facebook/Register", (JSONObject json) =>
            {
                return new RegisterResponse() {};
            }, request);
        }

        public struct LoginResponse
        {
            public string UserId;
            public string AuthToken;
        }
        /// <summary>
        /// Needs no prior game credentials; the returned pair is what the other authenticated calls
        /// send.
        /// </summary>
        public static IObservable<LoginResponse> Login(string FacebookId, string FacebookAccessToken)
        {
            JSONObject request = new JSONObject();
            request.Add("FacebookId", FacebookId);
            request.Add("FacebookAccessToken", FacebookAccessToken);

            return ServerJsonAPI.POST<LoginResponse>("/API/Facebook/Login", (JSONObject json) =>
            {
                return new LoginResponse() {UserId = json.GetString("UserId"), AuthToken = json.GetString("AuthToken")};
            }, request);
        }

        public struct GetUserIdResponse
        {
            public string UserId;
        }

        public static IObservable<GetUserIdResponse> GetUserId(string FacebookId)
        {
            JSONObject request = new JSONObject();
            request.Add("FacebookId", FacebookId);

            return ServerJsonAPI.POST<GetUserIdResponse>("/API/Facebook/GetUserId", (JSONObject json) =>
            {
                return new GetUserIdResponse() {UserId = json.GetString("UserId")}; 
            }, request);
        }

        public struct GetUserIdListResponse
        {
            public Dictionary<string, string> UserIds;
        }

        /// <summary>
        /// Sends the whole FacebookIds list in one request; an empty list sends an empty array.
        /// </summary>
        public static IObservable<GetUserIdListResponse> GetUserIdList(string UserId, string AuthToken, IList<string> FacebookIds)
        {
            JSONObject request = new JSONObject();
            request.Add("UserId", UserId);
            request.Add("AuthToken", AuthToken);
            JSONArray facebookIdsJson = new JSONArray();
            request.Add("FacebookIds", facebookIdsJson);
            for (int i = 0; i < FacebookIds.Count; i++) {
                facebookIdsJson.Add(FacebookIds[i]);
            }

            return ServerJsonAPI.POST<GetUserIdListResponse>("/API/Facebook/GetUserIdList", (JSONObject json) =>
            {
                // The dictionary is created before parsing so an empty UserIds object still yields
                // an empty, non-null map.
                GetUserIdListResponse response = new GetUserIdListResponse() {UserIds = new Dictionary<string, string>()};
                JSONObject userIds = json.GetObject("UserIds");
                System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<string, JSONValue>> enumerator = userIds.GetEnumerator();
                while (enumerator.MoveNext()) {
                    // The indexer assignment means a repeated key keeps the last value rather than
                    // throwing.
                    response.UserIds[enumerator.Current.Key] = enumerator.Current.Value.Str;
                }
                return response;
            }, request);
        }
    }
}
