using System;
using UnityEngine;

/// <summary>
/// Cycles the music tracks specified.
/// </summary>
[Serializable]
public class MusicManagerDJ
{

    #region Serialized
    [SerializeField]
    private AudioClip[] Musics;
    [SerializeField]
    private bool RandomizeFirstClip;
    #endregion

    private int nextMusic = 0;

    /// <summary>
    /// Gets the next music to be played.
    /// </summary>
    /// <returns>The next clip.</returns>
    private AudioClip GetNextClip()
    {
        if (this.Musics.Length == 0)
        {
            return null;
        }

        AudioClip currentClip = this.Musics[this.nextMusic % this.Musics.Length];
        this.nextMusic++;
        return currentClip;
    }

    /// <summary>
    /// Activate the music manager DJ.
    /// It will use the previously playing clip if it was choosen by this object.
    /// The first chosen clip can be random.
    /// </summary>
    public void Activate()
    {
        //No music manager or no music, no need to cycle
        if (MusicManager.Instance == null || this.Musics.Length == 0)
        {
            return;
        }

        //Setup the Music manager callback
        MusicManager.Instance.OnRequestClip = GetNextClip;

        //Map the current music
        AudioClip currentlyPlaying = MusicManager.Instance.GetCurrentClip();

        for (int i = 0; i < this.Musics.Length; i++)
        {
            //It is already playing our first clip, our queue should start by the next clip
            if (this.Musics[i] == currentlyPlaying && currentlyPlaying != null)
            {
                this.nextMusic = (i + 1) % this.Musics.Length;
                return;
            }
        }

        //It can be our first clip, let's randomize it if asked for it
        if (this.RandomizeFirstClip)
        {
            this.nextMusic = UnityEngine.Random.Range(0, this.Musics.Length);
        }

        //It is not playing our first music so play it
        MusicManager.Instance.PlayMusic(GetNextClip());
    }

    /// <summary>
    /// Deactivate this instance.
    /// </summary>
    public void Deactivate()
    {
        //No music manager, no need to cycle
        if (MusicManager.Instance == null)
        {
            return;
        }

        MusicManager.Instance.OnRequestClip = null;
    }
}
