/*
 * Wraps each community level call as a JSON request body posted through ServerJsonAPI.POST,
 * together with a parser that turns the answer's JSON object into a typed result, returned as an
 * observable. The three list calls share parseLevels, so every list comes back as LevelInfo
 * values. Maps and solutions travel as JSON text inside string fields: AddNew sends them that way,
 * and GetLevelData returns them unparsed for LevelLoaderJSON and CommandSerializerToJSON to read.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using Online.API;
using UniRx;

namespace Community
{
    /// <summary>
    /// The game server's community level calls, on ServerJsonAPI.POST like Online.API.Client.
    /// </summary>
    public static class CommunityLevelsAPI
    {
        /// <summary>
        /// Uploads a level made in the editor; answers the new level's id.
        /// </summary>
        public static IObservable<string> AddNew(string UserId, string AuthToken, string LevelName, string LevelJSON, string SolutionJSON, JSONObject Metadata)
        {
            // Level and Solution are already-serialized JSON strings, so they are nested as text.
            // Metadata, by contrast, goes in as a real nested object under "LevelInfoJson".
            JSONObject request = new JSONObject();
            request.Add("UserId", UserId);
            request.Add("AuthToken", AuthToken);
            request.Add("Name", LevelName);
            request.Add("Level", LevelJSON);
            request.Add("Solution", SolutionJSON);
            request.Add("LevelInfoJson", Metadata);

            return ServerJsonAPI.POST<string>("/API/CommunityLevels/AddNew", (JSONObject json) =>
            {
                // Only the new id is read from the answer.
                return json.GetString("LevelId");
            }, request);
        }

        public struct LevelsResponse
        {
            public List<LevelInfo> Levels;
        }

        public static IObservable<LevelsResponse> GetLevels(ListType ListType)
        {
            JSONObject request = new JSONObject();
            // The enum's member name is sent, for example "TOP_RATED".
            request.Add("ListType", ListType.ToString());

            return ServerJsonAPI.POST<LevelsResponse>("/API/CommunityLevels/GetLevels", parseLevels, request);
        }

        public static IObservable<LevelsResponse> GetLevelsRandom(int Count)
        {
            JSONObject request = new JSONObject();
            request.Add("Count", Count);

            return ServerJsonAPI.POST<LevelsResponse>("/API/CommunityLevels/GetLevelsRandom", parseLevels, request);
        }

        /// <summary>
        /// The player's own uploads, with their approval status.
        /// </summary>
        public static IObservable<LevelsResponse> GetLevelsSelf(string UserId, string AuthToken)
        {
            JSONObject request = new JSONObject();
            request.Add("UserId", UserId);
            request.Add("AuthToken", AuthToken);

            return ServerJsonAPI.POST<LevelsResponse>("/API/CommunityLevels/GetLevelsSelf", parseLevels, request);
        }

        public struct LevelDataResponse
        {
            public string Level;
            public string Solution;
        }

        /// <summary>
        /// A level's map (LevelLoaderJSON) and solution (CommandSerializerToJSON), as uploaded;
        /// the server counts it as a play.
        /// </summary>
        public static IObservable<LevelDataResponse> GetLevelData(string LevelId)
        {
            JSONObject request = new JSONObject();
            request.Add("LevelId", LevelId);

            return ServerJsonAPI.POST<LevelDataResponse>("/API/CommunityLevels/GetLevelData", (JSONObject json) =>
            {
                // Both strings are returned as they are, and parsing is left to the caller.
                // CommunityLevelPopup treats a parse failure as a corrupted level.
                return new LevelDataResponse() {Level = json.GetString("Level"), Solution = json.GetString("Solution")};
            }, request);
        }

        static LevelsResponse parseLevels(JSONObject json)
        {
            // The list starts empty, so an empty "Levels" array yields an empty list rather than
            // null.
            LevelsResponse response = new LevelsResponse() {Levels = new List<LevelInfo>()};
            foreach (JSONValue value in json.GetArray("Levels"))
            {
                JSONObject level = value.Obj;
                LevelInfo info = new LevelInfo();
                info.LevelId = level.GetString("LevelId");
                info.Name = level.GetString("Name");
                info.CreatorDisplayName = level.GetString("CreatorDisplayName");
                info.CreatorPictureURL = level.GetString("CreatorPictureURL");
                // JSON numbers are cast down, and the int cast truncates: 12.9 becomes 12.
                info.Stats_PlayCount = (int)level.GetNumber("Stats_PlayCount");
                info.AvgRating = (float)level.GetNumber("AvgRating");
                info.AvgDifficulty = (float)level.GetNumber("AvgDifficulty");
                // A status name that does not match an enum member leaves ApprovalStatus null.
                // Only the player's own levels carry one.
                LevelApprovalStatus status;
                if (Enum.TryParse(level.GetString("ApprovalStatus"), out status))
                {
                    info.ApprovalStatus = status;
                }
                // The metadata stays a raw JSON object, for its readers to pick fields from.
                info.LevelInfoJson = level.GetObject("LevelInfoJson");
                response.Levels.Add(info);
            }
            return response;
        }
    }
}
