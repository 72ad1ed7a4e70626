/*
 * Builds one form post per backend action and hands it to APIManager.Instance, which sends it and
 * handles the reply. Each form names the action in its api field and carries the session token,
 * game_id or both. The API value passed alongside tells APIManager how to read the reply.
 * APIManager.Instance must already be set before any of these methods is called, because game_id
 * is read from it and it runs the request.
 */
using UnityEngine;

public class APIService
{
    /// <summary>
    /// All calls share this single endpoint; the API_URL setting replaces it when set.
    /// </summary>
    private static string base_url = System.Environment.GetEnvironmentVariable("API_URL") ?? "https://api.game-backend.example/api/";

    #region Set Params
    /// <summary>
    /// Takes a Facebook access token, and the success reply stores the session token that the other
    /// calls take as a parameter.
    /// </summary>
    public static void LoginFB(string fb_token)
    {
        WWWForm form = new WWWForm();
        form.AddField("api", "LoginFB");
        form.AddField("game_id", APIManager.Instance.game_id);
        form.AddField("fb_token", fb_token);

        APIManager.Instance.CallAPI(base_url, form, API.LOGIN_FB);
    }

    /// <summary>
    /// A success reply sets the SyncData flag in PlayerPrefs.
    /// </summary>
    public static void SyncData(string token, string data)
    {
        WWWForm form = new WWWForm();
        form.AddField("api", "SyncData");
        form.AddField("token", token);
        form.AddField("data", data);

        APIManager.Instance.CallAPI(base_url, form, API.SYNC_DATA);
    }

    /// <summary>
    /// Its reply is not acted on, so the token and isLogin held in APIManager stay set after this
    /// call.
    /// </summary>
    public static void Logout(string token)
    {
        WWWForm form = new WWWForm();
        form.AddField("api", "Logout");
        form.AddField("token", token);

        APIManager.Instance.CallAPI(base_url, form, API.LOGOUT);
    }

    /// <summary>
    /// The score travels as a string, and the reply is not handled, so callers get no confirmation.
    /// </summary>
    public static void SetScore(string token, string leaderboard_id, string score)
    {
        WWWForm form = new WWWForm();
        form.AddField("api", "SetScore");
        form.AddField("token", token);
        form.AddField("leaderboard_id", leaderboard_id);
        form.AddField("score", score);

        APIManager.Instance.CallAPI(base_url, form, API.SET_SCORE);
    }

    /// <summary>
    /// The reply rebuilds GameState.ListDataLeaderboard, updates the player's rank and score once
    /// logged in, and raises OnGetLeaderboard.
    /// </summary>
    public static void GetLeaderboard(string token, string leaderboard_id, string limit)
    {
        WWWForm form = new WWWForm();
        form.AddField("api", "GetLeaderboard");
        form.AddField("token", token);
        form.AddField("game_id", APIManager.Instance.game_id);
        form.AddField("leaderboard_id", leaderboard_id);
        form.AddField("limit", limit);

        APIManager.Instance.CallAPI(base_url, form, API.GET_LEADERBOARD);
    }

    /// <summary>
    /// Only the token is sent, so the backend identifies the player from the session.
    /// </summary>
    public static void GetListFriend(string token)
    {
        WWWForm form = new WWWForm();
        form.AddField("api", "GetListFriend");
        form.AddField("token", token);

        APIManager.Instance.CallAPI(base_url, form, API.GET_LIST_FRIEND);
    }

    public static void GetTopPlayer(string token, string leaderboard_id)
    {
        WWWForm form = new WWWForm();
        form.AddField("api", "GetTopPlayer");
        form.AddField("token", token);
        form.AddField("game_id", APIManager.Instance.game_id);
        form.AddField("leaderboard_id", leaderboard_id);

        APIManager.Instance.CallAPI(base_url, form, API.GET_TOP_PLAYER);
    }
    
    /// <summary>
    /// The reply fills GameState.DictDataTopPlayer keyed by leaderboard_id and raises
    /// OnGetListTopPlayer.
    /// </summary>
    public static void GetListTopPlayer(string token, string leaderboard_id)
    {
        WWWForm form = new WWWForm();
        form.AddField("api", "GetListTopPlayer");
        form.AddField("token", token);
        form.AddField("game_id", APIManager.Instance.game_id);
        form.AddField("leaderboard_id", leaderboard_id);

        APIManager.Instance.CallAPI(base_url, form, API.GET_LIST_TOP_PLAYER);
    }

    /// <summary>
    /// No token is sent. The type is sent as the enum member's name through ToString.
    /// </summary>
    public static void Tracking(string device_type,TRACKING type, string value)
    {
        WWWForm form = new WWWForm();
        form.AddField("api", "Tracking");
        form.AddField("game_id", APIManager.Instance.game_id);
        form.AddField("device_type", device_type);
        form.AddField("type", type.ToString());
        form.AddField("value", value);

        APIManager.Instance.CallAPI(base_url, form, API.TRACKING);
    }

    #endregion
}
