/*
 * Wraps four server user-data endpoints. New posts an empty body and reads back a UserId and
 * AuthToken, which SetData, GetData and GetFriendData send with every request. Each method builds
 * a JSONObject body, posts it to its own path through ServerJsonAPI.POST, and passes a lambda that
 * turns the answer's JSON into a small response struct, which is delivered through the returned
 * observable. A Version string goes out with SetData and comes back from SetData and GetData,
 * alongside the stored data.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using UniRx;

namespace Online.API
{
    public static class UserData
    {
        public struct NewResponse
        {
            public string UserId;
            public string AuthToken;
        }

        public static IObservable<NewResponse> New()
        {
            JSONObject request = new JSONObject();

            return ServerJsonAPI.POST<NewResponse>("/API/UserData/New", (JSONObject json) =>
            {
                return new NewResponse() {UserId = json.GetString("UserId"), AuthToken = json.GetString("AuthToken")};
            }, request);
        }

        public struct SetDataResponse
        {
            public string Version;
        }

        public static IObservable<SetDataResponse> SetData(string UserId, string AuthToken, JSONObject UserData, string Version = null)
        {
            JSONObject request = new JSONObject();
            request.Add("UserId", UserId);
            request.Add("AuthToken", AuthToken);
            request.Add("UserData", UserData);
            // Version is added to the request even when the caller leaves it at its null default.
            request.Add("Version", Version);

            return ServerJsonAPI.POST<SetDataResponse>("/API/UserData/SetData", (JSONObject json) =>
            {
                return new SetDataResponse() {Version = json.GetString("Version")};
            }, request);
        }

        public struct GetDataResponse
        {
            public JSONObject UserData;
            public string Version;
        }

        public static IObservable<GetDataResponse> GetData(string UserId, string AuthToken)
        {
            JSONObject request = new JSONObject();
            request.Add("UserId", UserId);
            request.Add("AuthToken", AuthToken);

            return ServerJsonAPI.POST<GetDataResponse>("/API/UserData/GetData", (JSONObject json) =>
            {
                // UserData is handed back as the raw JSONObject, left for the caller to
                // deserialize.
                return new GetDataResponse() {UserData = json.GetObject("UserData"), Version = json.GetString("Version")};
            }, request);
        }

        public struct GetFriendDataResponse
        {
            public Dictionary<string, JSONObject> UserData;
        }

        public static IObservable<GetFriendDataResponse> GetFriendData(string UserId, string AuthToken, IList<string> UserIds)
        {
            JSONObject request = new JSONObject();
            request.Add("UserId", UserId);
            request.Add("AuthToken", AuthToken);
            JSONArray userIdsJson = new JSONArray();
            request.Add("UserIds", userIdsJson);
            // Ids are appended in list order; UserIds must not be null, since its Count is read.
            for (int i = 0; i < UserIds.Count; i++) {
                userIdsJson.Add(UserIds[i]);
            }

            return ServerJsonAPI.POST<GetFriendDataResponse>("/API/UserData/GetFriendData", (JSONObject json) =>
            {
                GetFriendDataResponse response = new GetFriendDataResponse() {UserData = new Dictionary<string, JSONObject>()};
                JSONObject userData = json.GetObject("UserData");
                // Every key of the answer's UserData object becomes a dictionary key holding that
                // value's Obj, so {"u1":{..},"u2":{..}} maps u1 and u2 to their objects.
                System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<string, JSONValue>> enumerator = userData.GetEnumerator();
                while (enumerator.MoveNext()) {
                    response.UserData[enumerator.Current.Key] = enumerator.Current.Value.Obj;
                }
                return response;
            }, request);
        }
    }
}
