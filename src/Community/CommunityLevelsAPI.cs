using System;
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
            JSONObject request = new JSONObject();
            request.Add("UserId", UserId);
            request.Add("AuthToken", AuthToken);
            request.Add("Name", LevelName);
            request.Add("Level", LevelJSON);
            request.Add("Solution", SolutionJSON);
            request.Add("LevelInfoJson", Metadata);

            return ServerJsonAPI.POST<string>("/API/CommunityLevels/AddNew", (JSONObject json) =>
            {
                return json.GetString("LevelId");
            }, request);
        }
    }
}
