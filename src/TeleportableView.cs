/*
 * Shows teleport entry and exit: the entity's TeleportableComponent calls back with an onDone
 * action. This view swaps each child renderer onto its own teleport-shader material and tweens
 * alpha and effect values. It then restores the original materials and calls onDone. The effect
 * materials are built lazily in the first LateUpdate, indexed in step with meshRenderers and
 * orig_materials.
 */
using UnityEngine;
using EntityTypes;
using System;
using Garvetra.Unity.Audio;
using DG.Tweening;

class TeleportableView : EntityViewBehaviour {
    private Renderer[] meshRenderers;
    private Material[] materials;
    private Material[] orig_materials;
    private Shader teleportShader;
    /// <summary>
    /// Set while a flash runs; LateUpdate then reapplies the effect materials every frame to active
    /// renderers.
    /// </summary>
    private bool teleporting;

    /// <summary>
    /// Pending delayed restore, cleared when it runs; OnDestroy aborts it if it is still set.
    /// </summary>
    private Run materialRestoreRun;

    public AudioUnit AudioOnEnter;
    public AudioUnit AudioOnExit;

    /// <summary>
    /// Durations in seconds; the restore waits the full time, while the effect tween uses half of
    /// it.
    /// </summary>
    private float teleportEnterTime = 1f;
    private float teleportExitTime = 0.6f;

    void Start () {
        teleportShader = Shader.Find("Garvetra/tk2d/TeleportEffect");
        meshRenderers = GetComponentsInChildren<Renderer>();

        var teleComp = entity.GetComponent<TeleportableComponent>();
        // Assigned rather than added, so these replace any callbacks already set on the component.
        teleComp.OnTeleportEnter = teleportable_OnEnter;
        teleComp.OnTeleportExit = teleportable_OnExit;
    }

    void OnDestroy () {
        if (materialRestoreRun != null) {
            materialRestoreRun.Abort();
        }
        if (materials != null) {
            for (int i = 0; i < materials.Length; i++)
                Destroy(materials[i]);
        }
    }

    void teleportable_OnEnter (Action onDone) {
        FlashSprite(false, onDone);
        PlayAudioUnit(AudioOnEnter);
    }

    void teleportable_OnExit (Action onDone) {
        FlashSprite(true, onDone);
        PlayAudioUnit(AudioOnExit);
    }

    void FlashSprite (bool reverse, Action onDone) {
        // Materials are built in the first LateUpdate; a teleport before that skips the effect and
        // calls onDone at once.
        if (materials == null) {
            onDone();
            return;
        }

        for (int i = 0; i < meshRenderers.Length; i++)
        {
            meshRenderers[i].sharedMaterial = materials[i];
            teleporting = true;
            // Enter fades alpha from 1 to 0 over 1 s with InCubic while the effect rises from 0 to
            // 1 in 0.5 s. Exit raises alpha from 0 to 1 over 0.6 s and lowers the effect from 1 to
            // 0 over 0.3 s after a 0.5 s delay.
            if(!reverse){
                materials[i].SetFloat("_AlphaScale", 1f);
                materials[i].SetFloat("_EffectScale", 0f);
                materials[i].DOFloat(1f, "_EffectScale", teleportEnterTime/2);
                materials[i].DOFloat(0f, "_AlphaScale", teleportEnterTime).SetEase(Ease.InCubic);
            }else{
                materials[i].SetFloat("_AlphaScale", 0f);
                materials[i].SetFloat("_EffectScale", 1f);
                materials[i].DOFloat(0f, "_EffectScale", teleportExitTime/2).SetDelay(.5f);
                materials[i].DOFloat(1f, "_AlphaScale", teleportExitTime).SetEase(Ease.OutCubic);
            }

        }

        // onDone is called only after the original materials are back, so the caller's next step
        // waits for the flash.
        materialRestoreRun = Run.After(reverse ? teleportExitTime : teleportEnterTime,
            () => {
                materialRestoreRun = null;
                teleporting = false;
                for (int i = 0; i < meshRenderers.Length; i++)
                {
                    meshRenderers[i].sharedMaterial = orig_materials[i];
                }
                onDone();
        });
    }

    void LateUpdate () {
        if (materials == null) {
            materials = new Material[meshRenderers.Length];
            orig_materials = new Material[meshRenderers.Length];
            for (int i = 0; i < meshRenderers.Length; i++)
            {
                // Falls back to the renderer's material when no shared material is set; only its
                // main texture is carried onto the new material.
                if (meshRenderers[i].sharedMaterial != null) {
                    orig_materials[i] = meshRenderers[i].sharedMaterial;
                }
                else {
                    orig_materials[i] = meshRenderers[i].material;
                }
                Material m = new Material(teleportShader);
                m.mainTexture = orig_materials[i].mainTexture;
                materials[i] = m;
            }
        }
        if(teleporting){
            for (int i = 0; i < meshRenderers.Length; i++) {
                if(meshRenderers[i].gameObject.activeSelf)
                    meshRenderers[i].sharedMaterial = materials[i];
            }
        }
    }
}
