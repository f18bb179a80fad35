/*
 * Parses a plain-text level. The first line gives the map size, the next MapSizeY lines are a
 * character grid with one letter per entity, and any lines after that attach JSON extras to an
 * entity by position. Grid rows are read top-down but Y counts from the bottom, so the first row
 * gets the highest Y. Blank lines are dropped before counting, so they never count as grid rows.
 */
using System;

using Boomlagoon.JSON;

using UnityEngine;

public static class LevelLoaderTXT
{
    public static LevelData.Level Load(string mapString)
	{
        // Because of RemoveEmptyEntries, the empty pieces between CR and LF are discarded, so
        // every line-ending style yields the same lines.
        string[] stringSeparators = new string[] { "\r\n", "\n\r", "\n", "\r" };
        string[] lines = mapString.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
        
        // A header such as "8x12" or "8,12" splits into "8" and "12", giving width 8 and height
        // 12; anything after the second value is ignored.
        string[] values = lines[0].Split(new char[] {'x', 'X', ',', ' '});

        LevelData.Level res = new LevelData.Level(Convert.ToInt32(values[0]), Convert.ToInt32(values[1]));

        int row = 0;
        for(int i = 1; i < lines.Length; ++i)
		{
            int column = 0;
		    // The first MapSizeY non-empty lines after the header are grid rows; every later line
		    // is read as an extras line.
		    if(row < res.MapSizeY)
            {

                string str = lines[i];

                for(int j = 0; j < str.Length; ++j)
                {
                    char c = str[j];

                    LevelData.Entity levelEntity = new LevelData.Entity();

                    levelEntity.X = column;
                    // For a map 12 high, row 0 gets Y 11 and row 11 gets Y 0.
                    levelEntity.Y = res.MapSizeY - 1 - row;

                    if(c == 'B')
                    {
                        levelEntity.Type = LevelData.EntityType.BLOCK;
                    }
                    else if (c == 'F')
                    {
                        levelEntity.Type = LevelData.EntityType.FIRE;
                    }
                    else if (c == 'C')
                    {
                        levelEntity.Type = LevelData.EntityType.CHARACTER;
                    }
                    else if (c == 'R')
                    {
                        levelEntity.Type = LevelData.EntityType.BARREL;
                    }
                    else if (c == 'D')
                    {
                        levelEntity.Type = LevelData.EntityType.DIAMOND;
                    }
                    else if (c == 'P')
                    {
                        levelEntity.Type = LevelData.EntityType.DIAMOND_CRAPPER;
                    }
                    else if (c == 'J')
                    {
                        levelEntity.Type = LevelData.EntityType.JELLYFISH;
                    }
                    else if (c == 'T')
                    {
                        levelEntity.Type = LevelData.EntityType.TARGET;
                    }
                    else if (c == 'I')
                    {
                        levelEntity.Type = LevelData.EntityType.TELEPORTER_INSTANT;
                    }
                    else if (c == 'O')
                    {
                        levelEntity.Type = LevelData.EntityType.TELEPORTER;
                    }
                    else if (c == 'L')
                    {
                        levelEntity.Type = LevelData.EntityType.TUNNEL;
                    }
                    else if (c == 'S')
                    {
                        levelEntity.Type = LevelData.EntityType.STICKY;
                    }
                    else if (c == 'Q')
                    {
                        levelEntity.Type = LevelData.EntityType.STAR;
                    }
                    else
                    {
                        // An unmapped character, such as a dot or a space, leaves the cell empty
                        // but still advances the column.
                        column++;
                        continue;
                    }
                    
                    column++;
                    res.Entities.Add(levelEntity);
                }
            }
            else
            {
                // An extras line is a position token, one space, then a JSON object; a line with
                // no space is skipped.
                string[] vals = lines[i].Split(new char[] {' '}, 2); 
			    if(vals.Length == 2)
                {
                    MapPosition pos = MapPosition.Parse(vals[0]);

                    JSONObject json = null;
                    try
                    {
                        json = JSONObject.Parse(vals[1]);
                        if (json == null) throw new Exception();
                    }
                    catch (Exception e)
                    {
                        throw new LevelLoaderException();
                    }

                    LevelData.Entity entity = null;
                    // The loop does not stop at the first match, so when several entities share a
                    // position the last one gets the extras. With no match the extras are dropped.
                    for(int j = 0; j < res.Entities.Count; j++)
                    {
                        if(res.Entities[j].X == pos.x && res.Entities[j].Y == pos.y)
                        {
                            entity = res.Entities[j];
                        }
                    }

                    if(entity != null)
                    {
                        entity.Extras = LevelData.EntityExtras.LoadFromJSON(entity.Type, json);
                    }
                }
            }
            row++;
        }
        
        return res;
    }
};
