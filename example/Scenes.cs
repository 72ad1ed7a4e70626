/*
 * Start hooks Build into SceneManager as its builder, and Build picks Loading, Home or Level by
 * scene name. Each of those creates that scene's objects and wires their handler fields. Make,
 * Panel, Child and User nest new named objects under a parent, so each scene is a few trees of
 * objects. Templates held in Prb_ fields hang under a "Prefabs" object set inactive.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does the engine's part: builds each scene the game loads, with its fields set as the inspector
/// would, and starts the game.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Null until Start opens a GameServer. Start writes the server's url into API_URL for the
    /// whole process, so a later Start finds the variable set and keeps the first server instead of
    /// opening another listener.
    /// </summary>
    public static GameServer server;

    /// <summary>
    /// Starts the game-server stand-in unless API_URL is set, then (re)starts the app at Loading;
    /// Loading is built at the end of the first frame.
    /// </summary>
    public static void Start()
    {
        if (Environment.GetEnvironmentVariable("API_URL") == null)
        {
            server = new GameServer();
            Environment.SetEnvironmentVariable("API_URL", server.url);
            Console.WriteLine("Game server stand-in at " + server.url);
        }
        Engine.Reset();
        // Loading is built only through this callback, so the callback is installed before the
        // load is requested and before the frame that carries the load out.
        SceneManager.builder = Build;
        SceneManager.LoadSceneAsync(ObjectTag.LOADING);
        Engine.Frame();
    }

    static void Build(string scene)
    {
        // Any other scene name builds nothing here, so such a scene loads with no objects.
        switch (scene)
        {
            case ObjectTag.LOADING:
                Loading();
                break;
            case ObjectTag.HOME:
                Home();
                break;
            case ObjectTag.LEVEL:
                Level();
                break;
        }
    }

    static GameObject Make(string name, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>
    /// An object with a panel, at the given alpha (0: hidden until faded in).
    /// </summary>
    static GameObject Panel(string name, GameObject parent, float alpha)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<UIPanel>().alpha = alpha;
        return go;
    }

    /// <summary>
    /// Returns the new component rather than its object, so a caller can wire it into a field in
    /// one expression, as User does.
    /// </summary>
    static T Child<T>(string name, GameObject parent) where T : Component, new()
    {
        return Make(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// Builds a leaderboard row: two children, named after the row plus " rank" and " score", carry
    /// the labels that UserHandler's mu setter fills and ResetData clears.
    /// </summary>
    static UserHandler User(string name, GameObject parent)
    {
        UserHandler user = Child<UserHandler>(name, parent);
        user.Rank = Child<UILabel>(name + " rank", user.gameObject);
        user.Score = Child<UILabel>(name + " score", user.gameObject);
        return user;
    }

    /// <summary>
    /// All service components share one root "Manager" object, and each gets its inspector values
    /// here; all three ad types are switched on, each with an Android unit id.
    /// </summary>
    static void Loading()
    {
        GameObject manager = Make("Manager");
        manager.AddComponent<APIManager>().game_id = "1";
        FacebookHandler facebook = manager.AddComponent<FacebookHandler>();
        facebook.URL_Android = "https://play.google.com/store/apps/details?id=com.example.jewelgalaxy";
        facebook.Hashtag = new[] { "puzzle", "jewel" };
        AdMobHandler ads = manager.AddComponent<AdMobHandler>();
        ads.Enable_Banner = ads.Enable_Interstitial = ads.Enable_RewardVideo = true;
        ads.Android_Banner = "banner";
        ads.Android_Interstitial = "interstitial";
        ads.Android_RewardVideo = "reward";
        manager.AddComponent<IAPHandler>();
        // Music and Sound each get an AudioSource on its own child object, the one that MusicON,
        // MusicOFF and click play or stop.
        manager.AddComponent<Music>().music = Child<AudioSource>("Music", manager);
        manager.AddComponent<Sound>().clickSound = Child<AudioSource>("Click", manager);

        LoadingHandler loading = Make("Loading").AddComponent<LoadingHandler>();
        // The anchor starts at alpha 0, so it stays hidden until faded in, and it holds both the
        // bar and the text.
        loading.Anchor = Panel("Loading anchor", null, 0);
        loading.LoadingBar = Child<UISprite>("Loading bar", loading.Anchor).gameObject;
        loading.Loading = Make("Loading text", loading.Anchor);
    }

    static void Home()
    {
        HomeHandler home = Make("Home").AddComponent<HomeHandler>();
        home.Anchor = Panel("Home anchor", null, 0);
        home.UI_Start = Panel("Start screen", home.Anchor, 0);
        // The button is named after its handler method, so a tap "HomeHandler.btn_Play_Click"
        // given without an index finds it by GameObject.Find and honours its isEnabled.
        Child<UIButton>("btn_Play_Click", home.UI_Start);
        home.UI_Home = Panel("Home panel", home.Anchor, 0);
        home.Obj_GameTitle = Panel("Game title", home.Anchor, 0);
        home.btn_Mode = Panel("Mode buttons", home.UI_Home, 1);
        home.Obj_Sound = Panel("Sound buttons", home.UI_Home, 1);
        home.Obj_Social = Panel("Social buttons", home.UI_Home, 1);
        home.Sound_Icon = Child<UISprite>("Sound icon", home.Obj_Sound);
        home.Music_Icon = Make("Music off icon", home.Obj_Sound);
        home.UI_Help = Panel("Help", home.Anchor, 0);
        home.Flash = Make("Help flash", home.UI_Help);
        home.Flash.SetActive(false);
        GameObject pages = Panel("Pages", home.UI_Home, 1);
        home.center = Child<UICenterOnChild>("Page grid", pages);
        home.center.gameObject.AddComponent<UIGrid>().cellWidth = 600;
        // Child i of the page grid sits at x = 600·i (page 2 at 1200), one cellWidth apart; "swipe
        // n" centres child n, and ListSprite[i] is that page's dot.
        home.ListSprite = new UISprite[3];
        for (int i = 0; i < 3; i++)
        {
            Make(i.ToString(), home.center.gameObject).transform.localPosition = new Vector3(600 * i, 0, 0);
            home.ListSprite[i] = Child<UISprite>("Page dot " + i, home.UI_Home);
        }

        // The store's panel hangs under Home's anchor, and its Diamond_Label is the label that
        // StoreHandler's diamond setter writes.
        StoreHandler store = Make("Store").AddComponent<StoreHandler>();
        store.UI_Store = Panel("Store panel", home.Anchor, 0);
        store.btn_WatchAds = Make("Watch video button", store.UI_Store);
        store.Diamond_Label = Child<UILabel>("Diamonds", store.UI_Store);

        LevelClassicHandler classic = Make("Classic").AddComponent<LevelClassicHandler>();
        classic.UI_Level_Info = Panel("Classic level info", home.Anchor, 0);
        // The only animated part is the info panel itself, so PlayForward and PlayReverse fade the
        // whole panel.
        classic.UI_Animation = new[] { classic.UI_Level_Info.AddComponent<UIAnimation>() };
        classic.TopPlayer = User("Classic top player", classic.UI_Level_Info);
        GameObject scroll = Panel("Classic rows view", classic.UI_Level_Info, 1);
        classic.ScrollView_Root = scroll.AddComponent<UIScrollView>();
        classic.GridLevelInfo_Root = Child<UIGrid>("Classic rows", scroll);
        // With one entry per line, rows stack in a single column 60 units apart.
        classic.GridLevelInfo_Root.maxPerLine = 1;
        classic.GridLevelInfo_Root.cellHeight = 60;
        GameObject prefabs = Make("Prefabs");
        prefabs.SetActive(false);
        classic.Prb_User = User("Row", prefabs).gameObject;
    }

    static void Level()
    {
        LevelHandler level = Make("Level").AddComponent<LevelHandler>();
        level.Anchor = Panel("Level anchor", null, 0);
        // The scroll view shares the map panel's object. The page grid under it carries
        // UICenterOnChild, so centring acts on the grid's children, the map pages 600 units apart.
        level.panel = Panel("Map", level.Anchor, 1).GetComponent<UIPanel>();
        level.ScrollView_Root = level.panel.gameObject.AddComponent<UIScrollView>();
        level.GridRoot = Child<UIGrid>("Map pages", level.panel.gameObject);
        level.GridRoot.cellWidth = 600;
        level.center = level.GridRoot.gameObject.AddComponent<UICenterOnChild>();
        level.UI_Level_Info = Panel("Level info", level.Anchor, 0);
        level.TopPlayer = User("Level top player", level.UI_Level_Info);
        level.Panel_LevelInfo = Panel("Level rows view", level.UI_Level_Info, 1).GetComponent<UIPanel>();
        level.GridLevelInfo_Root = Child<UIGrid>("Level rows", level.Panel_LevelInfo.gameObject);
        level.GridLevelInfo_Root.maxPerLine = 1;
        level.GridLevelInfo_Root.cellHeight = 60;

        GameObject prefabs = Make("Prefabs");
        prefabs.SetActive(false);
        level.Prb_User = User("Row", prefabs).gameObject;
        // Page template: a grid of four buttons per line in 150-unit cells.
        UIGrid page = Child<UIGrid>("Page", prefabs);
        page.maxPerLine = 4;
        page.cellWidth = page.cellHeight = 150;
        level.Prb_Grid = page.gameObject;
        // The level button template holds ButtonLevelHandler, its Label and its Button on one
        // object. Initialize writes level_id into the label and disables the button while
        // map_player is locked.
        ButtonLevelHandler button = Child<ButtonLevelHandler>("Level button", prefabs);
        button.Label = button.gameObject.AddComponent<UILabel>();
        button.Button = button.gameObject.AddComponent<UIButton>();
        level.Prb_Level = button.gameObject;
    }
}
