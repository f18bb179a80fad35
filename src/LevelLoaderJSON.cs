/*
 * Converts levels to and from a JSON object holding MapSizeX, MapSizeY and an Entities array whose
 * items carry an integer Type, X and Y plus an optional Extras object. Load and Save use the same
 * keys, so a saved level loads back with the same size and entities. Extras are read and written
 * through LevelData.EntityExtras according to the entity's type.
 */
using System;

using Boomlagoon.JSON;

using UnityEngine;

public class LevelLoaderException : Exception {

    public LevelLoaderException()
    {
    }

}

public static class LevelLoaderJSON
{
    public static LevelData.Level Load(string data)
    {
        JSONObject json = null;
        try
        {
            json = JSONObject.Parse(data);
            // Any parse failure, including a null result, reaches callers only as
            // LevelLoaderException.
            if (json == null) throw new Exception();
        }
        catch (Exception e)
        {
            throw new LevelLoaderException();
        }

        LevelData.Level res; 

        // Only MapSizeX is checked; when it is absent the size defaults to 8 by 12 and MapSizeY is
        // not read.
        if(json.ContainsKey("MapSizeX"))
        {
            res = new LevelData.Level((int)json.GetNumber("MapSizeX"), (int)json.GetNumber("MapSizeY"));
        } else {
            res = new LevelData.Level (8, 12);
        }

        JSONArray entities = json.GetArray("Entities");

        foreach (var t in entities)
        {
            JSONObject entityJson = t.Obj;
            LevelData.Entity levelEntity = new LevelData.Entity();

            // Numbers are cast to int, so a stored 3.7 becomes 3; Type holds the enum's integer
            // value.
            levelEntity.X = (int) entityJson.GetNumber("X");
            levelEntity.Y = (int) entityJson.GetNumber("Y");
            levelEntity.Type = (LevelData.EntityType) (int) entityJson.GetNumber("Type");

            // Extras stays unset when the key is missing or its value is not an object.
            if (entityJson.ContainsKey("Extras")) {
                JSONObject val = entityJson.GetObject("Extras");
                
                if (val != null) {
                    levelEntity.Extras = LevelData.EntityExtras.LoadFromJSON(levelEntity.Type, val);
                }
            }

            res.Entities.Add(levelEntity);
        }
        
        return res;
    }

    public static string Save(LevelData.Level levelData)
    {
        JSONObject json = new JSONObject();
        JSONArray entitiesJsonArray = new JSONArray();

        json.Add("Entities", entitiesJsonArray);
        json.Add("MapSizeX", levelData.MapSizeX);
        json.Add("MapSizeY", levelData.MapSizeY);

        foreach (var levelEntity in levelData.Entities)
        {
            JSONObject entityJson = new JSONObject();

            // The enum is written as its integer so Load can cast it back.
            entityJson.Add("Type", Convert.ToInt32(levelEntity.Type));
            entityJson.Add("X", levelEntity.X);
            entityJson.Add("Y", levelEntity.Y);

            // Extras is only written when present, which Load treats as absent.
            if(levelEntity.Extras != null)
            {
                entityJson.Add("Extras", levelEntity.Extras.SerializeToJSON());
            }

            entitiesJsonArray.Add(entityJson);
        }
     
        return json.ToString();
    }
};
