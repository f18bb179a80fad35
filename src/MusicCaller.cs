/*
 * Registers GiveClip as the music manager singleton's clip source at start. Each frame it reads
 * keys to change the crossfade time, or to play one of two clips with that crossfade.
 */
using UnityEngine;

public class MusicCaller : MonoBehaviour
{
    public AudioClip Sound1;
    public AudioClip Sound2;

    float crossfadeTime = 2.0f;

	// Use this for initialization
	void Start ()
    {
        Garvetra.Unity.GarvetraBehaviourSingleton<MusicManager>.Instance.OnRequestClip = GiveClip;
	}

    AudioClip GiveClip()
    {
        return Sound1;
    }
	
	// Update is called once per frame
	void Update ()
    {
		if(Input.GetKeyDown(KeyCode.KeypadPlus))
        {
            // Each press moves the value by 0.33 from its 2.0 start with no bound, so three Minus
            // presses give 1.01.
            crossfadeTime += 0.33f;            
        }
        if (Input.GetKeyDown(KeyCode.KeypadMinus))
        {
            crossfadeTime -= 0.33f;
        }

        if(Input.GetKeyDown(KeyCode.N))
        {
            Garvetra.Unity.GarvetraBehaviourSingleton<MusicManager>.Instance.PlayMusic(Sound1, crossfadeTime);
        }

        if (Input.GetKeyDown(KeyCode.M))
        {
            Garvetra.Unity.GarvetraBehaviourSingleton<MusicManager>.Instance.PlayMusic(Sound2, crossfadeTime);
        }
    }
}
