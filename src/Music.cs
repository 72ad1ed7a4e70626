/*
 * Keeps the first Music as Instance and starts or stops the background track through the
 * AudioSource wired into music; isMusic is not checked here.
 */
using UnityEngine;

public class Music : MonoBehaviour
{
    public static Music Instance;
    /// <summary>
    /// 1 when the music is on.
    /// </summary>
    public static int isMusic = 1;
    public AudioSource music;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void MusicON()
    {
        music.Play();
    }

    public void MusicOFF()
    {
        music.Stop();
    }
}
