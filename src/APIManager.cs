/*
 * Sends form posts to the game backend as coroutines, parses each non-empty reply as JSON and
 * routes it by the API value the caller passed in. A reply whose code is "1000" is decoded into
 * ModelUser objects and written into the static GameState fields, and then the matching static
 * event is raised so listeners can read GameState. The login reply also stores the session token
 * and sets isLogin. The leaderboard and friend handlers check isLogin before they update
 * GameState.Player.
 */
using System.Collections.Generic;
using UnityEngine;

public class APIManager : MonoBehaviour
{
    /// <summary>
    /// Assigned only while no live instance is held, so a later instance that wakes does not
    /// replace it.
    /// </summary>
    public static APIManager Instance;

    public string game_id;

    public delegate void APIEvent();
    public static event APIEvent OnLogin;
    public static event APIEvent OnGetListFriend;
    public static event APIEvent OnGetLeaderboard;  
    public static event APIEvent OnGetListTopPlayer;
    
    #region API PARAMETER
    /// <summary>
    /// LoginHandler fills token and sets isLogin; the leaderboard and friend handlers read isLogin.
    /// </summary>
    public static bool isLogin = false;
    
    public static string token = string.Empty;
    #endregion

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Returns at once and the reply is handled on a later frame, so callers learn results only
    /// through GameState and the events.
    /// </summary>
    public void CallAPI(string url,WWWForm form,API api)
    {
        StartCoroutine(CallAPIService(url, form, api));
    }

    System.Collections.IEnumerator CallAPIService(string url,WWWForm form,API api)
    {
        WWW www = new WWW(url, form);
        yield return www;
        // A transport error is only logged, and no event fires on this path.
        if (www.error != null)
        {
            Debug.Log("Error " + api.ToString() + " " + www.error);
        }
        else if (www.text != string.Empty)
        {
            JSONObject json = new JSONObject(www.text);

            APIHandler(api, json);
        }

        // Runs on both paths, after any handler and its event have finished.
        www.Dispose();
    }

    private void APIHandler(API api, JSONObject json)
    {
        if (json == null)
        {
            return;
        }

        // Example: with api LOGIN_FB, code "1000" goes to LoginHandler with data, while code
        // "2999" goes to LoginErrorHandler.
        string code = json.GetField("code").str;
        JSONObject data = json.GetField("data");

        switch (api)
        {
            case API.LOGIN_FB:

                if (code == "1000")
                {
                    LoginHandler(data);
                }
                else
                {
                    LoginErrorHandler(code);
                }
                break;
            case API.SYNC_DATA:

                if (code == "1000")
                {
                    SyncDataHandler();
                }
                break;
            // LOGOUT and SET_SCORE replies are parsed but not acted on, and any API value without
            // a case here has no effect.
            case API.LOGOUT:
                break;
            case API.SET_SCORE:
                break;
            case API.GET_LEADERBOARD:

                if (code == "1000")
                {
                    GetLeaderboardHandler(data);
                }
                break;
            case API.GET_LIST_FRIEND:

                if (code == "1000")
                {
                    GetListFriendHandler(data);
                }
                break;
            case API.GET_LIST_TOP_PLAYER:

                if (code == "1000")
                {
                    GetListTopPlayerHandler(data);
                }

                break;

        }
    }

    private void LoginHandler(JSONObject data)
    {
        // Stored before OnLogin fires, so listeners can pass the token straight into further
        // APIService calls.
        token = data.GetField("token").str;

        JSONObject userdata_jsonobj = data.GetField("UserData");

        ModelUser user = new ModelUser();
        user.ParseData(userdata_jsonobj);

        // Replaces the whole player; later leaderboard and friend replies only overwrite its rank
        // and score.
        GameState.Player = user;

        isLogin = true;

        if (OnLogin != null)
        {
            OnLogin();
        }
    }

    private void SyncDataHandler()
    {
        PlayerPrefs.SetInt("SyncData", 1);
        PlayerPrefs.Save();
    }

    private void GetLeaderboardHandler(JSONObject data)
    {
        // Each reply builds a new list, so the results of earlier calls are not kept.
        GameState.ListDataLeaderboard = new List<ModelUser>();

        if (isLogin)
        {
            ModelUser userdata = new ModelUser();
            // UserData is a single object here, while the friend reply wraps it in an array and
            // reads element [0].
            userdata.ParseData(data.GetField("UserData"));

            GameState.Player.user_rank = userdata.user_rank;
            GameState.Player.user_score = userdata.user_score;
        }

        JSONObject list_data = data.GetField("LeaderboardData");

        // With zero entries the list stays empty, but OnGetLeaderboard still fires.
        int count = list_data.Count;
        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                ModelUser user = new ModelUser();
                user.ParseData(list_data[i]);

                GameState.ListDataLeaderboard.Add(user);
            }
        }

        if (OnGetLeaderboard != null)
        {
            OnGetLeaderboard();
        }
    }

    private void GetListFriendHandler(JSONObject data)
    {
        GameState.ListDataFriend = new List<ModelUser>();

        if(isLogin)
        {
            ModelUser userdata = new ModelUser();
            userdata.ParseData(data.GetField("UserData")[0]);

            GameState.Player.user_score = userdata.user_score;
            GameState.Player.user_rank = userdata.user_rank;
        }

        JSONObject list_data_json = data.GetField("ListFriend");

        int count = list_data_json.Count;
        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                ModelUser user = new ModelUser();
                user.ParseData(list_data_json[i]);

                GameState.ListDataFriend.Add(user);
            }
        }

        if (OnGetListFriend != null)
        {
            OnGetListFriend();
        }
    }

    private void GetListTopPlayerHandler(JSONObject data)
    {
        // Dictionary.Add throws on a repeated leaderboard_id, which would stop the loop before
        // OnGetListTopPlayer fires.
        GameState.DictDataTopPlayer = new Dictionary<string, ModelUser>();

        JSONObject list_data_json = data.GetField("ListTopPlayer");
        int count = list_data_json.Count;
        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                ModelUser user = new ModelUser();
                user.ParseData(list_data_json[i]);

                GameState.DictDataTopPlayer.Add(user.leaderboard_id, user);
            }
        }

        if (OnGetListTopPlayer != null)
        {
            OnGetListTopPlayer();
        }
    }

    private void LoginErrorHandler(string code)
    {
        switch (code) {
            // Code "2999" signs the player out of Facebook, and any other failure code is ignored.
            case "2999":
                FacebookHandler.Instance.FacebookLogout();
                break;
        }
    }
}
