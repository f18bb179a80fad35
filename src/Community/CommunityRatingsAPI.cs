/*
 * Posts the player's star ratings of a community level through ServerJsonAPI.POST and reads them
 * back. The overall rating and the difficulty go as two separate calls to their own endpoints.
 * Both answer an empty RateResponse, so a subscriber learns only whether the post succeeded. Get
 * reads both earlier ratings at once, and a missing value comes back as null.
 */
using System;
using Boomlagoon.JSON;
using Online.API;
using UniRx;

namespace Community
{
    /// <summary>
    /// The game server's community level ratings: the player's own rating (how good) and
    /// difficulty, 0..5 stars each, on ServerJsonAPI.POST like Online.API.Client.
    /// </summary>
    public static class CommunityRatingsAPI
    {
        /// <summary>
        /// It carries no data and only marks completion.
        /// </summary>
        public struct RateResponse
        {
        }

        public static IObservable<RateResponse> Rate(string UserId, string AuthToken, string LevelId, float Rating)
        {
            JSONObject request = new JSONObject();
            request.Add("UserId", UserId);
            request.Add("AuthToken", AuthToken);
            request.Add("LevelId", LevelId);
            // The value is sent as given. Keeping it within 0..5 is left to the caller, such as
            // CommunityLevelRatingClick's clamp.
            request.Add("Rating", Rating);

            return ServerJsonAPI.POST<RateResponse>("/API/CommunityRatings/Rate", (JSONObject json) =>
            {
                // The answer's body is not read.
                return new RateResponse() {};
            }, request);
        }

        public static IObservable<RateResponse> RateDifficulty(string UserId, string AuthToken, string LevelId, float Difficulty)
        {
            JSONObject request = new JSONObject();
            request.Add("UserId", UserId);
            request.Add("AuthToken", AuthToken);
            request.Add("LevelId", LevelId);
            request.Add("Difficulty", Difficulty);

            return ServerJsonAPI.POST<RateResponse>("/API/CommunityRatings/RateDifficulty", (JSONObject json) =>
            {
                return new RateResponse() {};
            }, request);
        }

        /// <summary>
        /// The player's earlier ratings of the level; null where none was given.
        /// </summary>
        public struct RatingInfo
        {
            public float? Rating;
            public float? Difficulty;
        }

        /// <summary>
        /// Unlike the two rate calls, this one sends no AuthToken.
        /// </summary>
        public static IObservable<RatingInfo> Get(string UserId, string LevelId)
        {
            JSONObject request = new JSONObject();
            request.Add("UserId", UserId);
            request.Add("LevelId", LevelId);

            return ServerJsonAPI.POST<RatingInfo>("/API/CommunityRatings/Get", (JSONObject json) =>
            {
                RatingInfo info = new RatingInfo();
                // Each key is read only if present. A player who rated the level but not its
                // difficulty gets Rating set and Difficulty null.
                if (json.ContainsKey("Rating"))
                {
                    info.Rating = (float)json.GetNumber("Rating");
                }
                if (json.ContainsKey("Difficulty"))
                {
                    info.Difficulty = (float)json.GetNumber("Difficulty");
                }
                return info;
            }, request);
        }
    }
}
