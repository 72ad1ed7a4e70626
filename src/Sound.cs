/*
 * Keeps the first Sound as Instance and plays the click AudioSource from click, but only while the
 * shared isSound flag is 1.
 */
using UnityEngine;

public class Sound : MonoBehaviour
{
    public static Sound Instance;
    /// <summary>
    /// 1 when the sounds are on.
    /// </summary>
    public static int isSound = 1;
    public AudioSource clickSound;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void click()
    {
        if (isSound == 1)
        {
            clickSound.Play();
        }
    }
}
