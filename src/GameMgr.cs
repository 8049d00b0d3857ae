using UnityEngine;

/// <summary>
/// The scene's manager: owns the audio and shows the title once the scene has started.
/// </summary>
public class GameMgr : MonoBehaviour
{
    public Audios Audios;

    void Start()
    {
        Scenes.instance.PopupScene<HomeScene>();
    }

    /// <summary>
    /// Progress is kept when the player leaves.
    /// </summary>
    void OnApplicationQuit()
    {
        TechMgr.Datastore.SaveGameDbToDisk();
    }
}

/// <summary>
/// Plays the game's sounds through one source for effects and one for music.
/// </summary>
public class Audios : MonoBehaviour
{
    public AudioSource sfxSource;
    public AudioSource bgmSource;

    public AudioClip BGM, Button, CoinGet, CoinSet, EatFruit, Fail, PhotoShot, Poke, Poke_Kiwi, Shot, Success, Unlock;

    public void PlaySfx(AudioClip clip)
    {
        sfxSource.PlayOneShot(clip);
    }

    public void PlayBgm(AudioClip clip, bool loop)
    {
        bgmSource.clip = clip;
        bgmSource.loop = loop;
        bgmSource.Play();
    }

    public void StopBgm()
    {
        bgmSource.Stop();
    }
}
