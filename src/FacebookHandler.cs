/*
 * Wraps the Facebook SDK for login, screenshot sharing, invites and opening the game's page. Awake
 * starts SDK initialization. When it is ready, a session the SDK already holds is passed to
 * APIService.LoginFB, and each new login from AuthCallback is passed on the same way, so both
 * paths end in the backend login. Sharing first requires the publish_actions permission, then
 * captures the screen at frame end and posts it with a message built in Start. The isSharing flag
 * keeps a second share from starting while one is pending.
 */
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FacebookHandler : MonoBehaviour
{
    /// <summary>
    /// Assigned only while no live instance is held, but every instance still initializes or
    /// activates the SDK in Awake.
    /// </summary>
    public static FacebookHandler Instance;

    /// <summary>
    /// When true, no share message is built and screenshots are posted without one.
    /// </summary>
    public bool isTest;

    [Header("URL")]
    public string URL_iOs = string.Empty;
    public string URL_Android = string.Empty;

    [Header("HashTag")]
    public string[] Hashtag;

    [Header("Page")]
    public string facebookApp = "fb://profile/";
    public string facebookAddress = "https://www.facebook.com/";

    /// <summary>
    /// fb_id is kept across restarts through PlayerPrefs, while fb_token lives only in memory.
    /// </summary>
    public string fb_token = string.Empty;
    public string fb_id = string.Empty;

    private string shareMessage;
    /// <summary>
    /// True from the start of a share until APICallback runs, and cleared early when a share turns
    /// into a login request.
    /// </summary>
    private bool isSharing = false;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;

            fb_id = PlayerPrefs.GetString("fb_id", string.Empty);
        }

        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
        
    }

    void Start()
    {
        InitShareMessage();
    }

    private void InitShareMessage()
    {
        if (isTest)
        {
            return;
        }

        // Starts from null, and null concatenated with a string gives just the string, so the
        // first part needs no special case. Example: with only facebookAddress and hashtags {a,
        // b}, the message is "* Our Page : ...\n#a #b ". If every field is empty, it stays null.
        shareMessage = null;

        if (URL_iOs != string.Empty)
        {
            shareMessage = shareMessage + "* Play iOs : " + URL_iOs + "\n";
        }

        if (URL_Android != string.Empty)
        {
            shareMessage = shareMessage + "* Play Android : " + URL_Android + "\n";
        }

        if (facebookAddress != string.Empty)
        {
            shareMessage = shareMessage + "* Our Page : " + facebookAddress + "\n";
        }

        // Reading Length throws if the array is null, and each tag gets a leading # and a trailing
        // space.
        if (Hashtag.Length > 0)
        {
            for (int i = 0; i < Hashtag.Length; i++)
            {
                shareMessage = shareMessage + "#" + Hashtag[i] + " ";
            }
        }
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();

            if (FB.IsLoggedIn)
            {
                // A session the SDK restores at start-up logs in to the backend without any player
                // action.
                APIService.LoginFB(AccessToken.CurrentAccessToken.TokenString);
            }
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// The SDK calls this when its own UI covers or uncovers the game, and a timeScale of 0 freezes
    /// scaled-time updates meanwhile.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    public void FacebookLoginWithRead()
    {
        List<string> perms = new List<string>() { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(perms, AuthCallback);
    }
    
    public void FacebookLoginWithPublish()
    {
        // Success leads back into AuthCallback, which sends the backend login again.
        List<string> perms = new List<string>() { "publish_actions" };
        FB.LogInWithPublishPermissions(perms, AuthCallback);
    }

    public void FacebookLogout()
    {
        FB.LogOut();
    }

    private void AuthCallback(ILoginResult result)
    {
        // Decided by FB.IsLoggedIn rather than by the result, so any outcome that leaves a session
        // active counts as a login.
        if (FB.IsLoggedIn)
        {
            // AccessToken class will have session details
            AccessToken aToken = AccessToken.CurrentAccessToken;

            fb_token = aToken.TokenString;
            fb_id = aToken.UserId;

            PlayerPrefs.SetString("fb_id", fb_id);
            PlayerPrefs.Save();

            APIService.LoginFB(fb_token);
        }
        else
        {
            Debug.Log("User cancelled login");
        }
    }
        
    public void OnShareScreenShot()
    {
        if (isSharing)
        {
            return;
        }

        isSharing = true;

        Debug.Log("FB.IsLoggedIn " + FB.IsLoggedIn);

        // Without a session the share is dropped for a publish login, and the player must start
        // the share again afterwards.
        if (!FB.IsLoggedIn) // Not Login
        {
            isSharing = false;
            FacebookLoginWithPublish();
            return;
        }

        if (FB.IsLoggedIn)
        {
            AccessToken aToken = AccessToken.CurrentAccessToken;
            bool isPublic = false;
            // isPublic becomes true if any granted permission is publish_actions.
            foreach (string perm in aToken.Permissions)
            {
                if (perm.Equals("publish_actions"))
                {
                    isPublic = true;
                }
            }

            Debug.Log("IsPublic " + isPublic);

            if (!isPublic)
            {
                isSharing = false;
                FacebookLoginWithPublish();
                return;
            }
        }

        StartCoroutine(TakeScreenshot());
    }

    IEnumerator TakeScreenshot()
    {
        Debug.Log("TakeScreenshot");

        // Wait till the last possible moment before screen rendering to hide the UI
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        // Read screen contents into the texture
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();

        // Encode texture into JPG
        byte[] screenshot = tex.EncodeToJPG();
        // Only the JPG bytes are needed, so the screen-sized texture is destroyed right after
        // encoding to avoid leaking one per share.
        Destroy(tex);

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddBinaryData("image", screenshot, "Screenshot.jpg");
        if (!isTest)
        {
            wwwForm.AddField("message", shareMessage);
        }

        // Uploads to the logged-in user's photos, and APICallback runs when the request ends.
        FB.API("me/photos", HttpMethod.POST, APICallback, wwwForm);
    }

    private void APICallback(IResult result)
    {
        // Cleared first so that a cancelled or failed share still allows a new attempt.
        isSharing = false;

        if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("ShareFacebookFail");
            FB.LogAppEvent("ShareFacebookFail");
        }
        else
        {
            Debug.Log("ShareFacebookSuccess");
            FB.LogAppEvent("ShareFacebookSuccess");
        }
    }

    public void OnInviteFriend()
    {
        FB.Mobile.AppInvite(new System.Uri("https://fb.me/YOUR_APP_LINK_ID"), new System.Uri("http://i.imgur.com/zkYlB.jpg"), this.AppInviteCallback);
    }

    private void AppInviteCallback(IAppInviteResult result)
    {
        // The invite result is only logged.
        Debug.Log(result.RawResult);
    }

    public void OnOpenPage()
    {
        FB.LogAppEvent("OnOpenPage");

        // If the app link opens, focus leaves the game and its frames stop until the player comes
        // back; a real time delta of one second or less half a second later is taken as that not
        // having happened, so the web address opens as a fallback.
        float openTime = Time.realtimeSinceStartup;

        Application.OpenURL(facebookApp);
        StartCoroutine(OpenAddressUnlessAppOpened(openTime));
    }

    IEnumerator OpenAddressUnlessAppOpened(float openTime)
    {
        yield return new WaitForSeconds(0.5f);
        // Example: if the app opens and the player returns after 5 seconds, the delta is about 5
        // and nothing more opens. If focus never left, the delta is about 0.5 and the web address
        // opens.
        if (Time.realtimeSinceStartup - openTime <= 1.0f)
        {
            Application.OpenURL(facebookAddress);
        }
    }
}
