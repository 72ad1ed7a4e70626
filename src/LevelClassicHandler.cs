/*
 * Drives the classic-mode leaderboard panel and the start of a classic game. ShowLevelInfo
 * requests the "C_L" leaderboard and plays the panel animations forward; when
 * APIManager.OnGetLeaderboard fires, the callback puts the first entry of
 * GameState.ListDataLeaderboard into TopPlayer, adds one row per remaining entry, then raises
 * OnUpdateLeaderboard. Closing destroys those rows, and playing fills GameState for mode 0 before
 * loading the play scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelClassicHandler : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later instances leave it unchanged.
    /// </summary>
    public static LevelClassicHandler Instance;
    public UIAnimation[] UI_Animation;
    [Header("LEVEL_INFO")]
    public GameObject UI_Level_Info;
    public GameObject Prb_User;
    public UIGrid GridLevelInfo_Root;
    public UIScrollView ScrollView_Root;
    [Header("TOP_PLAYER")]
    public UserHandler TopPlayer;

    public delegate void LevelClassicHandlerEvent();
    public static event LevelClassicHandlerEvent OnUpdateLeaderboard;

    /// <summary>
    /// Subscribed only while enabled, so a disabled panel never builds rows.
    /// </summary>
    void OnEnable()
    {
        APIManager.OnGetLeaderboard += OnGetLeaderboardCallback;
    }

    void OnDisable()
    {
        APIManager.OnGetLeaderboard -= OnGetLeaderboardCallback;
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void ShowLevelInfo()
    {
        APIService.GetLeaderboard(APIManager.token, "C_L", "10");
        for (int i = 0; i < UI_Animation.Length; i++)
        {
            UI_Animation[i].PlayForward();
        }
        TopPlayer.ResetData();

    }

    public void HideLevelInfo()
    {
        for (int i = 0; i < UI_Animation.Length; i++)
        {
            UI_Animation[i].PlayReverse();
        }
    }

    /// <summary>
    /// With five entries, entry 0 goes to TopPlayer and entries 1 to 4 become four rows; a single
    /// entry fills only TopPlayer and skips the grid layout. The event fires whenever at least one
    /// entry exists.
    /// </summary>
    public void OnGetLeaderboardCallback()
    {
        int count = GameState.ListDataLeaderboard.Count;
        if (count == 0)
        {
            return;
        }
        else
        {
            if (count > 0)
            {
                TopPlayer.mu = GameState.ListDataLeaderboard[0];
            }

            if (count > 1)
            {
                for (int i = 1; i < count; i++)
                {
                    GameObject clone = Instantiate(Prb_User, GridLevelInfo_Root.transform);
                    clone.transform.localScale = Vector3.one;
                    clone.transform.localPosition = Vector3.zero;
                    UserHandler user = clone.GetComponent<UserHandler>();
                    user.mu = GameState.ListDataLeaderboard[i];
                }
                // Every row is spawned at the origin, so Reposition lays them out and
                // ResetPosition scrolls back to the start.
                GridLevelInfo_Root.Reposition();
                ScrollView_Root.ResetPosition();
            }

            if (OnUpdateLeaderboard != null)
            {
                OnUpdateLeaderboard();
            }
        }



    }

    public void btn_CloseLevelInfo_Click()
    {
        Sound.Instance.click();
        TweenAlpha.Begin(UI_Level_Info, 0.2f, 0.0f);
        StopAllCoroutines();
        // Destroying the rows keeps the next leaderboard response from adding rows beside stale
        // ones.
        UserHandler[] users = GridLevelInfo_Root.transform.GetComponentsInChildren<UserHandler>();
        foreach (var item in users)
        {
            Destroy(item.gameObject);
        }
    }



    public void btn_PlayClassic_Click()
    {
        Sound.Instance.click();
        HideLevelInfo();
        StopAllCoroutines();
        StartCoroutine(RoutinePlayClassic());
    }

    IEnumerator RoutinePlayClassic()
    {

        Player player = new Player();
        // With no saved key this reads "0", giving 0; long.Parse throws on text that is not an
        // integer.
        player.HightScore = long.Parse(PlayerPrefs.GetString("ClassicHightScore","0"));
        player.Level = 0;
        player.Name = 1;
        player.Stars = 0;
        player.Locked = false;
        GameState.currentPlayer = player;
        GameState.Mode = 0;
        GameState.score = 0;

        HomeHandler.Instance.HideAnchor();
        // Waits half a second after HideAnchor before the play scene starts loading.
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadSceneAsync(ObjectTag.PLAY);

    }
}
