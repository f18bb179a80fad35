/*
 * Holds a level's score record and converts it to and from a JSON object, with BestTime stored as
 * a number of seconds. Keys missing from the JSON leave the field defaults in place.
 */
using UnityEngine;
using Boomlagoon.JSON;
public class LevelScoreInfo
{
	public int MaxDiamonds = -1;
	public System.TimeSpan BestTime = System.TimeSpan.FromSeconds(10);
	public int BestMoveCount = 10;
	
	public static LevelScoreInfo DeserializeJSON( JSONObject obj )
	{
		LevelScoreInfo returnObj = new LevelScoreInfo();
		
		if( obj.ContainsKey("MaxDiamonds") )
		{
			// The number is cast to int, which truncates it toward zero, so 3.9 becomes 3.
			returnObj.MaxDiamonds = (int)obj.GetNumber("MaxDiamonds");
		}
		
		if( obj.ContainsKey("BestTime") )
		{
			returnObj.BestTime = System.TimeSpan.FromSeconds( obj.GetNumber("BestTime") );
		}
		
		if( obj.ContainsKey("BestMoveCount") )
		{
			returnObj.BestMoveCount = (int)obj.GetNumber("BestMoveCount");
		}
		return returnObj;
	}
	
	public JSONObject SerializeJSON()
	{
		JSONObject returnObj = new JSONObject();
		returnObj.Add("MaxDiamonds",MaxDiamonds);
		returnObj.Add("BestTime",BestTime.TotalSeconds);
		returnObj.Add("BestMoveCount",BestMoveCount);
		return returnObj;
	}
}
