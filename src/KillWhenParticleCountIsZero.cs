using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class KillWhenParticleCountIsZero : MonoBehaviour {

	/// <summary>
	/// Stays null if the lookup fails; Update then returns before any destroy.
	/// </summary>
	ParticleSystem system;
	int checkTime;

	// Use this for initialization
	void Start () {

		// Random offset in 0..58 spreads the once-a-second checks of many effects across different
		// frames.
		checkTime = (int)(Random.value*59);
		system = GetComponent<ParticleSystem>();

	}
	
	// Update is called once per frame
	void Update () {

		// Runs once every 60 frames, not every frame.
		if(Time.frameCount%60 == checkTime%60){

			if(system==null) return;

			if(system.IsAlive() && system.particleCount > 0){
				return;
			}

			Destroy(gameObject);
		}

	}

}
