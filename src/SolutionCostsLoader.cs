/*
 * Reads diamond prices for level solutions once from a bundled JSON object and serves them by
 * level name, with default and community entries as fallbacks.
 */
using System;
using Boomlagoon.JSON;
using UnityEngine;
using System.Collections.Generic;

public class SolutionCostsLoader
{
    static Dictionary <string, int> costs;

    public static int GetLevel(string levelName)
    {
        load();
        int ret = 0;
        if (!costs.TryGetValue(levelName, out ret))
        {
            ret = GetDefault();
        }
        return ret;
    }

    public static int GetDefault()
    {
        load();
        // Throws KeyNotFoundException if there is no default entry, including after a failed load.
        return costs["default"];
    }

    public static int GetCommunity()
    {
        load();
        return costs["community"];
    }

    static void load()
    {
        if (costs != null)
        {
            return;
        }
        // Assigned before parsing, so a failed parse is logged once and never retried; later
        // lookups see whatever entries were added.
        costs = new Dictionary<string, int>(100);

        try
        {
            var json = JSONObject.Parse(Resources.Load<TextAsset>("SolutionCosts").text);
            var it = json.GetEnumerator();
            while (it.MoveNext())
            {
                // Numbers are truncated to int, so 2.9 becomes 2.
                costs.Add(it.Current.Key, (int)it.Current.Value.Number);
            }
        }
        catch(Exception ex)
        {
            Debug.LogException(ex);
        }
    }
}
