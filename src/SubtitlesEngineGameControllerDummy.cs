using UnityEngine;

/// <summary>
/// Holds a subtitles reference for the scene; it does nothing.
/// </summary>
public class SubtitlesEngineGameControllerDummy : MonoBehaviour
{
    public SubtitleEngineController subtitles;
    
    // Use this for initialization
    void Start ()
    {
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
