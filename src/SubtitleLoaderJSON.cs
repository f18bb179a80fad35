/*
 * Turns a JSON object whose "Subtitles" array holds StartTime, EndTime and Text entries into
 * engine subtitle records, in file order. The times are compared against accumulated deltaTime,
 * and sorting is left to Process.
 */
using Boomlagoon.JSON;
using System.Collections.Generic;
using UnityEngine;

public static class SubtitleLoaderJSON
{
    public static List<SubtitleEngine.Subtitle> Load(JSONObject jsonObj)
    {
        var returnData = new List<SubtitleEngine.Subtitle>();

        var jsonData = jsonObj.GetArray("Subtitles");
        foreach(var entry in jsonData)
        {
            JSONObject entryObj = entry.Obj;
            float startTime = (float)entryObj.GetNumber("StartTime");
            float endTime = (float)entryObj.GetNumber("EndTime");
            string text = entryObj.GetString("Text");
            returnData.Add(new SubtitleEngine.Subtitle(startTime, endTime, text));
        }

        return returnData;
    }
}
