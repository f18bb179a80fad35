/*
 * Plays a one-time appear effect on a character. On the first LateUpdate it gives each child
 * renderer a copy of its material that uses a fade-in shader, tweens that copy's alpha and effect
 * values, and shrinks the object from 1.8 times its size back to its own scale. FadeIn must be
 * called before that first LateUpdate, or both timings stay zero. A timed Run puts the original
 * materials back after delay plus time and removes the component. Until then, LateUpdate puts the
 * fade materials back on active renderers every frame.
 */
using DG.Tweening;
using UnityEngine;

class CharacterFadeIn : EntityViewBehaviour
{
	Renderer[] meshRenderers;
	Material[] materials;
	Material[] orig_materials;
	Shader fadeInShader;
	bool fadingIn = false;
	float fadeInDelay;
	float fadeInTime;
	Run materialRestoreRun;

	void Start()
	{
		fadeInShader = Shader.Find("Garvetra/tk2d/CharacterFadeInEffect");;
		meshRenderers = GetComponentsInChildren<Renderer>();
	}

	void OnDestroy()
	{
		// If the component is destroyed before the restore runs, the pending Run is aborted so it
		// never touches this object. The created fade materials are destroyed in every case.
		if (materialRestoreRun != null)
			materialRestoreRun.Abort();
		if (materials != null)
			for (int i = 0; i < materials.Length; i++)
				Destroy(materials[i]);
	}


	public void FadeIn(float fadeInTime, float fadeInDelay)
	{
		this.fadeInDelay = fadeInDelay;
		this.fadeInTime = fadeInTime;
	}

	void LateUpdate()
	{
		// A null materials array marks the first LateUpdate, so the setup below runs only once.
		if (materials == null)
		{
			materials = new Material[meshRenderers.Length];
			orig_materials = new Material[meshRenderers.Length];

			for (int i = 0; i < meshRenderers.Length; i++)
			{
				// The original is kept so the restore step can put it back. The fade copy takes
				// only its main texture.
				if (meshRenderers [i].sharedMaterial != null)
					orig_materials [i] = meshRenderers [i].sharedMaterial;
				else
					orig_materials [i] = meshRenderers [i].material;

				Material material = new Material(fadeInShader);
				material.mainTexture = orig_materials[i].mainTexture;
				materials[i] = material;
			}

			// EntityScaler sets localScale every LateUpdate, so it is switched off while the scale
			// tween runs and switched back on when the tween completes.
			var entityScaler = GetComponent<EntityScaler>();
			if (entityScaler != null)
				entityScaler.enabled = false;

			var origScale = transform.localScale;
			transform.localScale = transform.localScale * 1.8f;
			// With fadeInTime 1 and fadeInDelay 0.5, the shrink starts at 0.7 s and lasts 0.8 s,
			// so it ends at 1.5 s together with the restore.
			transform.DOScale(origScale, fadeInTime - 0.2f).SetDelay (fadeInDelay + 0.2f).OnComplete (()=>
				{
					if (entityScaler != null)
						entityScaler.enabled = true;
				});

			for (int i = 0; i < meshRenderers.Length; i++)
			{
				meshRenderers[i].sharedMaterial = materials[i];
				fadingIn = true;

				materials[i].SetFloat ("_AlphaScale", 0f);
				materials[i].SetFloat ("_EffectScale", 1f);
				// Each tween takes 40% of fadeInTime. With time 1 and delay 0, alpha rises from 0
				// to 1 between 0 and 0.4 s, and the effect falls from 1 to 0 between 0.6 and 1.0
				// s.
				materials[i].DOFloat (0f, "_EffectScale", fadeInTime * 0.4f).SetDelay (fadeInDelay + fadeInTime * 0.6f);
				materials[i].DOFloat (1f, "_AlphaScale", fadeInTime * 0.4f).SetDelay(fadeInDelay).SetEase(Ease.OutSine);
			}

			// The handle is cleared first, so OnDestroy, which Destroy(this) triggers, does not
			// abort this Run while it is executing. OnDestroy still frees the fade materials.
			materialRestoreRun = Run.After(fadeInDelay + fadeInTime, () =>
			{
				materialRestoreRun = null;
				fadingIn = false;
				for (int i = 0; i < meshRenderers.Length; i++)
				{
					meshRenderers[i].sharedMaterial = orig_materials[i];
				}

				Destroy(this);
			});
		}

		if (fadingIn)
		{
			for (int i = 0; i < meshRenderers.Length; i++)
			{
				// Renderers on inactive objects are skipped. They get the fade material again once
				// they are active.
				if (meshRenderers[i].gameObject.activeSelf)
					meshRenderers[i].sharedMaterial = materials[i];
			}
		}
	}
}
