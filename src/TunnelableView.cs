/*
 * Hides the entity's mesh renderers while it passes through a tunnel and shows them again on exit,
 * playing a sound at each end. The TunnelableComponent drives this through assigned callbacks
 * carrying an onDone action, and each coroutine calls it once its delay ends. OnTunnelEnter fires
 * before hiding; OnTunnelExit fires after onDone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EntityTypes;
using System;
using Garvetra.Unity.Audio;

class TunnelableView : EntityViewBehaviour {
    private MeshRenderer[] meshRenderers;

    public AudioUnit AudioOnEnter;
    public AudioUnit AudioOnExit;

    public event Action OnTunnelEnter = delegate { };
    public event Action OnTunnelExit = delegate { };

    void Start () {
        meshRenderers = GetComponentsInChildren<MeshRenderer>();

        var tunnelableComp = entity.GetComponent<TunnelableComponent>();
        tunnelableComp.OnTunnelEnter = tunnel_OnEnter;
        tunnelableComp.OnTunnelExit = tunnel_OnExit;
    }

    void tunnel_OnEnter (Action onDone) {
        OnTunnelEnter();
        PlayAudioUnit(AudioOnEnter);
        StartCoroutine(tunnelEnter(onDone));
    }

    void tunnel_OnExit (Action onDone) {
        PlayAudioUnit(AudioOnExit);
        StartCoroutine(tunnelExit(onDone));
    }

    IEnumerator tunnelEnter (Action onDone) {
        for (var i = 0; i < meshRenderers.Length; i++) {
            meshRenderers[i].enabled = false;
        }
        // Renderers stay hidden for one second before the component is told the entry is done.
        yield return new WaitForSeconds(1f);
        onDone();
    }

    IEnumerator tunnelExit (Action onDone) {
        yield return new WaitForSeconds(0.1f);
        for (var i = 0; i < meshRenderers.Length; i++) {
            meshRenderers[i].enabled = true;
        }
        onDone();
        OnTunnelExit();
    }
}
