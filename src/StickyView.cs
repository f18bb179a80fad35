/*
 * Plays the got-stuck sound each time this entity's StickyComponent raises OnGotStuck, subscribing
 * once in Start.
 */
using UnityEngine;
using EntityTypes;
using Garvetra.Unity.Audio;

class StickyView : EntityViewBehaviour {
    public AudioUnit AudioGotStuck;

    void Start () {
        var stickyComp = entity.GetComponent<StickyComponent>();
        stickyComp.OnGotStuck += stickyComp_OnGotStuck;
    }

    void stickyComp_OnGotStuck (Entity obj) {
        PlayAudioUnit(AudioGotStuck);
    }
}
