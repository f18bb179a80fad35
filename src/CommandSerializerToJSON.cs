/*
 * The solution format: a JSON array of the commands' own serialized objects, e.g.
 * [{"Time": 0.7, "Type": "RollCommand", "Direction": "left"}, ...].
 */
using System.Collections.Generic;
using Boomlagoon.JSON;

public static class CommandSerializerToJSON
{
	public static string SaveToJSON(List<CharacterMovementQueue.Command> commands)
	{
		JSONArray array = new JSONArray();
		for (int i = 0; i < commands.Count; i++)
		{
			JSONObject obj = new JSONObject();
			commands[i].Serialize(obj);
			array.Add(obj);
		}
		return array.ToString();
	}

	/// <summary>
	/// Throws LevelLoaderException when the text is not a JSON array.
	/// </summary>
	public static List<CharacterMovementQueue.Command> LoadFromJSON(string json)
	{
		JSONArray array = JSONArray.Parse(json);
		if (array == null)
		{
			throw new LevelLoaderException();
		}
		var commands = new List<CharacterMovementQueue.Command>(array.Length);
		foreach (JSONValue value in array)
		{
			commands.Add(CharacterMovementQueue.Command.Deserialize(value.Obj));
		}
		return commands;
	}
}
