// Stand-in for NGUI (Tasharen's UI plug-in): NGUITools.PlaySound.
using UnityEngine;

public static class NGUITools
{
    static AudioSource mSource;

    // Plays the clip once through one AudioSource, on an object made the first time (and again if it was destroyed).
    public static AudioSource PlaySound(AudioClip clip, float volume = 1f, float pitch = 1f)
    {
        if (clip == null || volume <= 0.01f) return null;
        if (mSource == null)
        {
            GameObject go = new GameObject("NGUI Sound");
            Object.DontDestroyOnLoad(go);
            mSource = go.AddComponent<AudioSource>();
        }
        mSource.pitch = pitch;
        mSource.PlayOneShot(clip, volume);
        return mSource;
    }
}
