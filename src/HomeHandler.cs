/*
 * Drives the home menu: it fades NGUI panels in and out with TweenAlpha, routes menu button clicks
 * to the store, purchase, Facebook, tracking and mode handlers, and handles the Escape key. On
 * start it reapplies the music and sound icons from their static flags, then fades the anchor in
 * and shows either the start screen or, if Facebook is already logged in, the home panel. A
 * first-run flag sends the first mode choice through the help panel, and closing help then opens
 * the remembered mode. The carousel's centered page drives the page dots.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using Facebook.Unity;

public class HomeHandler : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake only; a later instance leaves the existing reference in place.
    /// </summary>
    public static HomeHandler Instance;
    public GameObject Anchor;

    public GameObject UI_Start;              // Giao diện bắt đầu game
    public GameObject UI_Home;               // Giao diện chính của game
    public GameObject Obj_GameTitle;
    public GameObject btn_Mode;
    public GameObject Obj_Sound;
    public GameObject Obj_Social;
    public UISprite Sound_Icon;
    public GameObject Music_Icon;

    [Header("HELP")]
    public GameObject UI_Help;
    public GameObject Flash;

    public UICenterOnChild center;
    public UISprite[] ListSprite;

    /// <summary>
    /// -1 means no mode is pending, 0 is classic and 1 is arcade; btn_CloseHelp_Click reads it
    /// after the first-run help.
    /// </summary>
    private int chooseMode = -1;

    private void OnEnable()
    {
        // Paired with the removal in OnDisable so a disabled handler never receives login events.
        APIManager.OnLogin += OnLoginCallback;
    }

    private void OnDisable()
    {
        APIManager.OnLogin -= OnLoginCallback;
    }

    private void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        GameState.scene = ObjectTag.HOME;

        StartCoroutine(OnLoading());

        // Music_Icon is active when music is off, so it works as an off marker over the button.
        if (Music.isMusic == 1)
        {
            Music_Icon.SetActive(false);
            Music.Instance.MusicON();
        }
        else
        {
            Music_Icon.SetActive(true);
            Music.Instance.MusicOFF();
        }

        if (Sound.isSound == 1)
            Sound_Icon.spriteName = "sound_on";
        else
            Sound_Icon.spriteName = "sound_off";

        // Each centered carousel page updates the page dots through ShowPageNumber.
        center.onCenter += ShowPageNumber;
    }

    private void Update()
    {
        // Back closes the topmost layer first: the open store, then visible help (any alpha above
        // zero, even mid-fade), and only then quits.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (StoreHandler.Instance.isOpen)
                StoreHandler.Instance.OnCloseStore_Click();
            else if (UI_Help.GetComponent<UIPanel>().alpha > 0)
                btn_CloseHelp_Click();
            else Application.Quit();
        }
    }

    private void OnLoginCallback()
    {
        // A login fades the home panel in and the start panel out, the same result as
        // btn_Play_Click.
        TweenAlpha.Begin(UI_Home, 0.5f, 1.0f, 0.0f);
        TweenAlpha.Begin(UI_Start, 0.5f, 0f, 0f);
    }

    private System.Collections.IEnumerator OnLoading()
    {
        // Fades begin one frame after startup; Start has already applied the audio state by then.
        yield return new WaitForEndOfFrame();
        TweenAlpha.Begin(Anchor, 0.5f, 1.0f, 0.0f);
        yield return new WaitForSeconds(0.5f);
        // A logged-in player skips the start screen and lands on the home panel.
        if (FB.IsLoggedIn)
        {
            ShowHome();
        }
        else
        {
            TweenAlpha.Begin(UI_Start, 0.5f, 1.0f, 0.0f);
        }
    }

    public void ShowHome()
    {
        TweenAlpha.Begin(UI_Home, 0.5f, 1.0f, 0.0f);
        TweenAlpha.Begin(Obj_GameTitle, 0.5f, 1.0f, 0.0f);    
    }

    public void HideHome()
    {
        TweenAlpha.Begin(Obj_GameTitle, 0.5f, 0f, 0f);
        TweenAlpha.Begin(UI_Home, 0.5f, 0f, 0f);
    }

    public void HideAnchor()
    {
        TweenAlpha.Begin(Anchor, 0.5f, 0f, 0f);
    }

    public void btn_Play_Click()
    {
        Sound.Instance.click();
        // Disables the pressed button so repeated taps during the fade do nothing.
        UIButton.current.isEnabled = false;
        TweenAlpha.Begin(UI_Start, 0.5f, 0.0f, 0.0f);
        TweenAlpha.Begin(UI_Home, 0.5f, 1.0f, 0.0f);
    }

    public void btn_Classic_Click()
    {
        // TUTORIAL stays 0 until help is closed once, so the first pick of a mode opens help
        // instead and stores the mode.
        if (PlayerPrefs.GetInt("TUTORIAL", 0) == 0)
        {
            chooseMode = 0;
            btn_Help_Click();
        }
        else
        {
            Sound.Instance.click();
            APIService.Tracking(SystemInfo.deviceModel, TRACKING.MODE_1, string.Empty);
            LevelClassicHandler.Instance.ShowLevelInfo();
        }
    }

    public void btn_Arcade_Click()
    {
        if (PlayerPrefs.GetInt("TUTORIAL", 0) == 0)
        {
            chooseMode = 1;
            btn_Help_Click();
        }
        else
        {
            Sound.Instance.click();
            APIService.Tracking(SystemInfo.deviceModel, TRACKING.MODE_2, string.Empty);
            TweenAlpha.Begin(Anchor, 0.5f, 0f, 0f);
            // Stops OnLoading if it is still running, so its fades cannot play after the anchor
            // begins fading out, and clears any earlier scene load.
            StopAllCoroutines();
            StartCoroutine(LoadAcadeMode());
        }
    }

    public void btn_More_Click()
    {
        Sound.Instance.click();
        APIService.Tracking(SystemInfo.deviceModel, TRACKING.CLICK_MORE, string.Empty);
        Application.OpenURL("https://play.google.com/store/apps/dev?id=0000000000000000000");
    }

    public void btn_Music_Click()
    {
        Sound.Instance.click();

        if (Music.isMusic == 1)
        {
            Music_Icon.SetActive(true);
            Music.Instance.MusicOFF();
            // Only the static flag and the icon change here; the Music class keeps the state.
            Music.isMusic = 0;
        }
        else
        {
            Music_Icon.SetActive(false);
            Music.Instance.MusicON();
            Music.isMusic = 1;
        }
    }

    public void btn_Sound_Click()
    {
        Sound.Instance.click();

        if (Sound.isSound == 1)
        {
            Sound_Icon.spriteName = "sound_off";
            Sound.isSound = 0;
        }
        else
        {
            Sound_Icon.spriteName = "sound_on";
            Sound.isSound = 1;
        }
    }

    public void btn_Rank_Click()
    {
        Sound.Instance.click();
    }

    public void btn_Achievement_Click()
    {
        Sound.Instance.click();
    }

    public void btn_Facebook_Click()
    {
        Sound.Instance.click();
        FacebookHandler.Instance.FacebookLoginWithRead();
    }

    public void btn_Rate_Click()
    {
        Sound.Instance.click();
        Application.OpenURL("market://details?id=com.example.jewelgalaxy");
    }

    public void btn_Store_Click()
    {
        Sound.Instance.click();
        TweenAlpha.Begin(Obj_GameTitle, 0.5f, 0f, 0f);
        TweenAlpha.Begin(UI_Home, 0.5f, 0f, 0f);
        StoreHandler.Instance.OnOpenStore_Click();
    }

    public void OnCloseStore()
    {
        TweenAlpha.Begin(Obj_GameTitle, 0.5f, 1.0f, 0.0f);
        TweenAlpha.Begin(UI_Home, 0.5f, 1f, 0f);
    }

    public void btn_RemoveAds_Click()
    {
        Sound.Instance.click();
        APIService.Tracking(SystemInfo.deviceModel, TRACKING.CLICK_REMOVE_ADS, string.Empty);
        IAPHandler.Instance.OnRemoveAds();
    }

    public void btn_Help_Click()
    {
        Sound.Instance.click();
        // The menu items fade out while help fades in, and Flash is shown until help closes.
        TweenAlpha.Begin(Obj_Sound, 0.5f, 0f, 0f);
        TweenAlpha.Begin(Obj_Social, 0.5f, 0f, 0f);
        TweenAlpha.Begin(btn_Mode, 0.5f, 0f, 0f);
        TweenAlpha.Begin(Obj_GameTitle, 0.5f, 0f, 0f);
        TweenAlpha.Begin(UI_Help, 0.5f, 1f, 0f);
        Flash.SetActive(true);
        APIService.Tracking(SystemInfo.deviceModel, TRACKING.CLICK_HOW_TO_PLAY, string.Empty);
    }

    public void btn_CloseHelp_Click()
    {
        Sound.Instance.click();
        TweenAlpha.Begin(Obj_Sound, 0.5f, 1f, 0f);
        TweenAlpha.Begin(Obj_Social, 0.5f, 1f, 0f);
        TweenAlpha.Begin(btn_Mode, 0.5f, 1f, 0f);
        TweenAlpha.Begin(UI_Help, 0.5f, 0f, 0f);
        TweenAlpha.Begin(Obj_GameTitle, 0.5f, 1f, 0f);
        Flash.SetActive(false);

        // Only the first close saves the flag and continues into the mode chosen earlier; if help
        // was opened from its own button, chooseMode is -1 and no mode starts.
        if (PlayerPrefs.GetInt("TUTORIAL", 0) == 0)
        {
            PlayerPrefs.SetInt("TUTORIAL", 1);
            PlayerPrefs.Save();

            if (chooseMode == 0)
            {
                LevelClassicHandler.Instance.ShowLevelInfo();
            }
            else if (chooseMode == 1)
            {
                TweenAlpha.Begin(Anchor, 0.5f, 0f, 0f);
                StartCoroutine(LoadAcadeMode());
            }

        }
    }

    private void ShowPageNumber(GameObject obj)
    {
        // Page objects must be named with integers, or int.Parse throws. For a page named "2",
        // ListSprite[2] gets "cb2" and every other dot gets "cb1"; a number past the array marks
        // no dot.
        int currPage = int.Parse(obj.name);
        for (int i = 0; i < ListSprite.Length; i++)
        {
            if (i == currPage)
            {
                ListSprite[i].spriteName = "cb2";
            }
            else
            {
                ListSprite[i].spriteName = "cb1";
            }
        }
    }

    private System.Collections.IEnumerator LoadAcadeMode()
    {
        // The half-second wait matches the 0.5 second anchor fade before the world scene loads.
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadSceneAsync(ObjectTag.WORLD);
    }
}
