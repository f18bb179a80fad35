/*
 * Holds the game's mixer groups, snapshots and mixers as an asset that is loaded lazily from
 * Resources, and moves all three mixers together to the snapshot with a given name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;


[CreateAssetMenu]
public class GameAudioMixerGroupsData : ScriptableObject {
    public AudioMixerGroup GroupMaster;
    public AudioMixerGroup GroupMusic;
    public AudioMixerGroup GroupLevelSelectionEnvironment;
    public AudioMixerGroup GroupGame;
    public AudioMixerGroup GroupUI;

    public AudioMixerSnapshot SnapshotMainmenu;
    public AudioMixerSnapshot SnapshotMinigame;
    public AudioMixerSnapshot SnapshotLevelSelection;
    public AudioMixerSnapshot SnapshotLevelSelectionDialog;
    public AudioMixerSnapshot SnapshotGame;

    public AudioMixer MasterMixer;
    public AudioMixer MusicMixer;
    public AudioMixer SFXMixer;
    public float DefaultTransitionTime = 1.0f;
    private static GameAudioMixerGroupsData loadedData;

    public static GameAudioMixerGroupsData Instance {
        get {
            if (loadedData == null) {
                // The result is cached in the static field, but if no asset named "Mixer" is
                // found, null stays cached and the load is retried on the next access.
                loadedData = Resources.Load<GameAudioMixerGroupsData>("Mixer");
            }
            return loadedData;
        }
    }

    /// <summary>
    /// The given snapshot supplies only its name, and each mixer is searched for its own snapshot
    /// with that name.
    /// </summary>
    public static void Transition(AudioMixerSnapshot snapshot) {
        Transition(snapshot, Instance.DefaultTransitionTime);
    }

    public static void Transition(AudioMixerSnapshot snapshot, float time) {
        AudioMixerSnapshot mixerSnapshot = null;
        mixerSnapshot = Instance.MasterMixer.FindSnapshot(snapshot.name);
        _transition(mixerSnapshot, time);
        mixerSnapshot = Instance.MusicMixer.FindSnapshot(snapshot.name);
        _transition(mixerSnapshot, time);
        mixerSnapshot = Instance.SFXMixer.FindSnapshot(snapshot.name);
        _transition(mixerSnapshot, time);
    }

    private static void _transition(AudioMixerSnapshot snapshot, float time) {
        // A mixer with no snapshot of that name yields null here and is left unchanged.
        if (snapshot != null) {
            snapshot.TransitionTo(time);
            snapshot = null;
        }
    }
}
