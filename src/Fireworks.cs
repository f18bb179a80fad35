/*
 * Plays a fireworks burst that keeps itself going: each Play starts all child particle systems and
 * audio sources, then after a random 0.5 to 2 seconds spawns and plays a fresh copy of the prefab,
 * and destroys its own object two seconds after that.
 */
using UnityEngine;
using Garvetra.Unity;

public class Fireworks : GarvetraBehaviour
{
	private ParticleSystem[] particleSystems;
	private AudioSource[] audioSources;

	void Awake() {
		particleSystems = GetComponentsInChildren<ParticleSystem>();
		audioSources = GetComponentsInChildren<AudioSource>();
	}

	public void Play(GameObject fireworkPrefab, Vector3 pos )
	{
		for (int i = 0; i < particleSystems.Length; i++) {
			if(particleSystems[i] != null)
			{
				particleSystems[i].Play();
			}
		}

		for (int i = 0; i < audioSources.Length; i++) {
			if(audioSources[i] != null)
			{
				audioSources[i].Play();
			}
		}

		RunAfter(Random.Range(0.5f, 2f), () => {
			// The copy is offset randomly around the original pos, not its own position, so the
			// bursts stay centred.
			GameObject o = Instantiate(fireworkPrefab, pos + new Vector3(Random.Range(-2f, 2f), Random.Range(-1f, 6f), 0f), Quaternion.identity);
			o.GetComponent<Fireworks>().Play(fireworkPrefab, pos);
			Destroy(gameObject, 2f);
		});
	}
}
