/*
 * Plays the opening loading screen: fades the anchor in, fills the loading bar over one second,
 * fades out and loads the home scene, while sending an app-open tracking event with the device
 * model. The waits add up to 2.2 seconds after the first frame before the load starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingHandler : MonoBehaviour
{
    public GameObject Anchor;
    public GameObject LoadingBar;
    public GameObject Loading;

    // Use this for initialization
    void Start()
    {
        GameState.scene = ObjectTag.LOADING;
        StartCoroutine(OnLoading());
        APIService.Tracking(SystemInfo.deviceModel, TRACKING.OPEN_APP, string.Empty);
    }

    public IEnumerator OnLoading()
    {
        yield return new WaitForEndOfFrame();
        TweenAlpha.Begin(Anchor, 0.5f, 1.0f, 0.0f);
        yield return new WaitForSeconds(0.7f);
        TweenFill.Begin(LoadingBar, 1.0f, 1.0f);
        yield return new WaitForSeconds(1.0f);

        TweenAlpha.Begin(Anchor, 0.5f, 0.0f, 0.0f);
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadSceneAsync(ObjectTag.HOME);
    }
}
