/*
 * Wraps the client endpoints: each call builds a JSON body and posts it through ServerJsonAPI. New
 * returns the ClientId that the server assigns for a user and token. Login sends all three values
 * and returns an empty result, so its only signal is whether the observable completes or errors.
 */
using System;
using Boomlagoon.JSON;
using UniRx;

namespace Online.API
{
    public static class Client
    {
        public struct NewResponse
        {
            public string ClientId;
        }

        public static IObservable<NewResponse> New(string UserId, string AuthToken)
        {
            JSONObject request = new JSONObject();
            request.Add("UserId", UserId);
            request.Add("AuthToken", AuthToken);

            return ServerJsonAPI.POST<NewResponse>("/API/Client/New", (JSONObject json) =>
            {
                return new NewResponse() {ClientId = json.GetString("ClientId")};
            }, request);
        }

        /// <summary>
        /// Carries no data; a value means the login succeeded.
        /// </summary>
        public struct LoginResponse 
        {
        }

        public static IObservable<LoginResponse> Login(string UserId, string AuthToken, string ClientId)
        {
            JSONObject request = new JSONObject();
            request.Add("UserId", UserId);
            request.Add("AuthToken", AuthToken);
            request.Add("ClientId", ClientId);

            return ServerJsonAPI.POST<LoginResponse>("/API/Client/Login", (JSONObject json) =>
            {
                return new LoginResponse() {};
            }, request);
        }
    }
}
