using UnityEngine;

/// <summary>
/// Background music and sound effects, with the music and effect switches from the settings.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    public AudioClip bgm_lobby;
    public AudioClip bgm_gacha;

    public int MusicOn
    {
        get { throw new System.NotImplementedException(); }
        set { throw new System.NotImplementedException(); }
    }

    public int SFxOn
    {
        get { throw new System.NotImplementedException(); }
        set { throw new System.NotImplementedException(); }
    }

    public void PlayBackgroundMusic(AudioClip clip, float fadeTime = 0f, float volume = 1f)
    {
        throw new System.NotImplementedException();
    }

    public void SwapAudio()
    {
        throw new System.NotImplementedException();
    }

    public void SwapBackAudio()
    {
        throw new System.NotImplementedException();
    }

    public void BombAudio()
    {
        throw new System.NotImplementedException();
    }

    public void SweepAudio()
    {
        throw new System.NotImplementedException();
    }

    public void RainbowAudio()
    {
        throw new System.NotImplementedException();
    }

    public void GemExplodeAudio()
    {
        throw new System.NotImplementedException();
    }

    public void BombExplodeAudio()
    {
        throw new System.NotImplementedException();
    }

    public void BombMergeExplodeAudio()
    {
        throw new System.NotImplementedException();
    }

    public void RainbowExplodeAudio()
    {
        throw new System.NotImplementedException();
    }

    public void RainbowMergeExplodeAudio()
    {
        throw new System.NotImplementedException();
    }

    public void SweepExplodeAudio()
    {
        throw new System.NotImplementedException();
    }

    public void SweepMergeExplodeAudio()
    {
        throw new System.NotImplementedException();
    }

    public void DropAudio()
    {
        throw new System.NotImplementedException();
    }

    public void OpenChestAudio()
    {
        throw new System.NotImplementedException();
    }

    public void ShowTrophyAudio()
    {
        throw new System.NotImplementedException();
    }

    public void PopupWinAudio()
    {
        throw new System.NotImplementedException();
    }

    public void PopupLoseAudio()
    {
        throw new System.NotImplementedException();
    }
}
