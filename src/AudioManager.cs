using UnityEngine;

/// <summary>
/// Background music and sound effects, with the music and effect switches from the settings
/// (kept in PlayerPrefs). There is no audio device here, so music and one-shots play nothing.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    public AudioClip bgm_lobby;
    public AudioClip bgm_gacha;

    public int MusicOn
    {
        get { return PlayerPrefs.GetInt("MusicOn", 1); }
        set { PlayerPrefs.SetInt("MusicOn", value); }
    }

    public int SFxOn
    {
        get { return PlayerPrefs.GetInt("SFxOn", 1); }
        set { PlayerPrefs.SetInt("SFxOn", value); }
    }

    public void PlayBackgroundMusic(AudioClip clip, float fadeTime = 0f, float volume = 1f)
    {
    }

    public void SwapAudio()
    {
    }

    public void SwapBackAudio()
    {
    }

    public void BombAudio()
    {
    }

    public void SweepAudio()
    {
    }

    public void RainbowAudio()
    {
    }

    public void GemExplodeAudio()
    {
    }

    public void BombExplodeAudio()
    {
    }

    public void BombMergeExplodeAudio()
    {
    }

    public void RainbowExplodeAudio()
    {
    }

    public void RainbowMergeExplodeAudio()
    {
    }

    public void SweepExplodeAudio()
    {
    }

    public void SweepMergeExplodeAudio()
    {
    }

    public void DropAudio()
    {
    }

    public void OpenChestAudio()
    {
    }

    public void ShowTrophyAudio()
    {
    }

    public void PopupWinAudio()
    {
    }

    public void PopupLoseAudio()
    {
    }
}
