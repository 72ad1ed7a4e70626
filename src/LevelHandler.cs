/*
 * Builds and runs the level-select screen for the world in the static world field. Awake lays out
 * that world's levels as pages of twelve buttons, requests top players for all of them, and
 * restores the page saved for that world. Tapping a level stores its player data in
 * GameState.currentPlayer, shows the info panel and requests that level's leaderboard, which
 * UpdateLevelInfo renders when APIManager.OnGetLeaderboard fires. Play saves the page offset and
 * loads the play scene in mode 1; back or Escape fades out and loads the world scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelHandler : MonoBehaviour
{
    public static LevelHandler Instance;
    public GameObject Anchor;
    public UIPanel panel;
    /// <summary>
    /// Set once leaving starts, so repeated Escape presses start only one scene load.
    /// </summary>
    bool isBack = false;
    public UIScrollView ScrollView_Root;
    public UIGrid GridRoot;
    List<UIGrid> ListGrid;
    public GameObject Prb_Grid;
    /// <summary>
    /// Static, so it keeps its value across scene loads; it picks the level range in
    /// WorldMapDataLoader and names the PlayerPrefs key for the saved page.
    /// </summary>
    public static int world;
    public GameObject Prb_Level;
    public UICenterOnChild center;
    /// <summary>
    /// Keyed by leaderboard id such as "A_L_1", so a clicked button's name can be mapped back to
    /// its handler.
    /// </summary>
    Dictionary<string, ButtonLevelHandler> DictButtonLevelHandler;
    [Header("LEVEL_INFO")]
    public GameObject UI_Level_Info;
    public UserHandler TopPlayer;
    public GameObject Prb_User;
    public UIGrid GridLevelInfo_Root;
    public UIPanel Panel_LevelInfo;

    public delegate void LevelHandlerEvent();
    public static event LevelHandlerEvent OnUpdateLeaderboard;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        // Levels are built before the saved offset is applied, so the centering component has
        // pages to snap to.
        WorldMapDataLoader();
        SetPanelPositionOnStart();
    }

    void Start()
    {
        GameState.scene = ObjectTag.LEVEL;
        StartCoroutine(OnLoading());
    }

    void OnEnable()
    {
        APIManager.OnGetLeaderboard += UpdateLevelInfo;
    }

    void OnDisable()
    {
        APIManager.OnGetLeaderboard -= UpdateLevelInfo;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !isBack)
        {
            isBack = true;
            StartCoroutine(OnLoadingWorld());
        }
    }

    public void FadeOut()
    {
        TweenAlpha.Begin(Anchor, 0.5f, 0.0f);
        TweenAlpha.Begin(UI_Level_Info, 0.2f, 0.0f);
    }

    IEnumerator OnLoading()
    {
        yield return new WaitForEndOfFrame();
        TweenAlpha.Begin(Anchor, 0.5f, 1.0f, 0.0f);
    }

    IEnumerator OnLoadingWorld()
    {
        TweenAlpha.Begin(Anchor, 0.5f, 0.0f, 0.0f);
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadSceneAsync(ObjectTag.WORLD);
    }

    /// <summary>
    /// Each world covers a half-open range of zero-based level indices, so world 2 is 60 to 104, 45
    /// levels; any other value builds no buttons.
    /// </summary>
    private void WorldMapDataLoader()
    {
        switch (world)
        {
            case 0:
                InitMap(0, 30, 30);
                break;
            case 1:
                InitMap(30, 60, 30);
                break;
            case 2:
                InitMap(60, 105, 45);
                break;
            case 3:
                InitMap(105, 150, 45);
                break;
            case 4:
                InitMap(150, 210, 60);
                break;
            case 5:
                InitMap(210, 297, 87);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Each button is named by its zero-based index, while its level_id and leaderboard id use
    /// index + 1. A key built from each level's player data Level is collected into one JSON list,
    /// so a single GetListTopPlayer request covers the whole world.
    /// </summary>
    void InitMap(int min, int max, int count)
    {
        DictButtonLevelHandler = new Dictionary<string, ButtonLevelHandler>();
        ListGrid = new List<UIGrid>();
        int j = 0;
        UIGrid GridLevel = null;
        JSONObject JSON_ObjectKey = new JSONObject();
        for (int i = min; i < max; i++)
        {
            // j counts from zero within this call, so paging starts fresh whatever min is: world
            // 0, indices 0 to 29, gives pages of 12, 12 and 6.
            if (j % 12 == 0)
            {
                GameObject sclone = Instantiate(Prb_Grid, GridRoot.transform);
                UIGrid sgrid = sclone.GetComponent<UIGrid>();
                ListGrid.Add(sgrid);
                sgrid.transform.localScale = Vector3.one;
                sgrid.transform.localPosition = Vector3.zero;
                GridLevel = sgrid;
            }
            GameObject clone = Instantiate(Prb_Level, GridLevel.transform);
            clone.transform.localScale = Vector3.one;
            clone.transform.localPosition = Vector3.zero;
            clone.name = i.ToString();
            ButtonLevelHandler levelButton = clone.GetComponent<ButtonLevelHandler>();
            levelButton.level_id = i + 1;
            levelButton.leaderboard_id = "A_L_" + (i + 1);
            levelButton.map_player = GameState.DataPlayer[i];
            levelButton.Initialize();
            JSON_ObjectKey.Add("A_L_" + GameState.DataPlayer[i].Level.ToString());
            DictButtonLevelHandler.Add(levelButton.leaderboard_id, levelButton);
            j++;
        }
        // The outer grid positions the pages first, then each page lays out its own buttons.
        GridRoot.Reposition();
        foreach (UIGrid grid in ListGrid)
        {
            grid.Reposition();
        }
        APIService.GetListTopPlayer(APIManager.token, JSON_ObjectKey.ToString());
    }

    void SetPanelPositionOnStart()
    {
        // With no saved key this reads 0, which is the first page. The panel moves by -offset while
        // the clip offset moves by +offset, so a saved 600 gives x -600 and clip offset 600.
        float offset = PlayerPrefs.GetFloat("LEVEL_" + world.ToString());
        panel.transform.localPosition = new Vector3(-offset, 0, 0);
        panel.clipOffset = new Vector3(offset, 0, 0);
        center.Recenter();
    }

    public void SetPanelPosition()
    {
        // Stores the current clip offset under the same key SetPanelPositionOnStart reads, so
        // returning to this world lands on this page.
        PlayerPrefs.SetFloat("LEVEL_" + world.ToString(), panel.clipOffset.x);
        PlayerPrefs.Save();
    }

    #region BUTTON_HANDLER
    public void btn_Back_Click()
    {
        Sound.Instance.click();
        isBack = true;
        StopAllCoroutines();
        StartCoroutine(OnLoadingWorld());
    }

    public void btn_Level_Click()
    {
        Sound.Instance.click();
        // The clicked button's name is its zero-based index, so "4" maps to key "A_L_5".
        string click = UIButton.current.name;
        ButtonLevelHandler button = DictButtonLevelHandler["A_L_" + (int.Parse(click) + 1)];
        GameState.currentPlayer = button.map_player;
        ShowLevelInfo();
        APIService.GetLeaderboard(APIManager.token, button.leaderboard_id, "10");
    }


    public void btn_Play_Click()
    {
        Sound.Instance.click();
        StopAllCoroutines();
        StartCoroutine(OnLoadLevel());
    }

    IEnumerator OnLoadLevel()
    {
        // Saved before the fade, so the page is kept even though the scene changes half a second
        // later.
        SetPanelPosition();
        FadeOut();
        GameState.Mode = 1;
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadSceneAsync(ObjectTag.PLAY);
    }

    
    #endregion

    #region LEVEL_INFO

    public void ShowLevelInfo()
    {
        TopPlayer.ResetData();
        TweenAlpha.Begin(UI_Level_Info, 0.2f, 1.0f);
    }

    /// <summary>
    /// Entry 0 fills TopPlayer and the rest become rows; an empty list returns early without
    /// raising OnUpdateLeaderboard.
    /// </summary>
    public void UpdateLevelInfo()
    {
        int count = GameState.ListDataLeaderboard.Count;
        if (count > 0)
        {
            TopPlayer.mu = GameState.ListDataLeaderboard[0];
        }
        else
        {
            return;
        }


        if (count > 1)
        {
            // Puts the grid back at a fixed local position before new rows are added and laid out.
            GridLevelInfo_Root.transform.localPosition = new Vector3(0.0f, 246.0f, 0.0f);
            for (int i = 1; i < count; i++)
            {
                GameObject clone = Instantiate(Prb_User, GridLevelInfo_Root.transform);
                clone.transform.localScale = Vector3.one;
                clone.transform.localPosition = Vector3.zero;
                UserHandler user = clone.GetComponent<UserHandler>();
                user.mu = GameState.ListDataLeaderboard[i];
            }
            GridLevelInfo_Root.Reposition();
        }

        if (OnUpdateLeaderboard != null)
        {
            OnUpdateLeaderboard();
        }
    }

    public void btn_CloseLevelInfo_Click()
    {
        Sound.Instance.click();
        TweenAlpha.Begin(UI_Level_Info, 0.2f, 0.0f);
        StopAllCoroutines();
        // Clears the rows so the next level's leaderboard is not added to the previous one's.
        UserHandler[] users = GridLevelInfo_Root.transform.GetComponentsInChildren<UserHandler>();
        foreach (var item in users)
        {
            Destroy(item.gameObject);
        }
    }
    #endregion
}
