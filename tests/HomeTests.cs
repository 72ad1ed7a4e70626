/*
 * Exercises the Home screen from a fresh start by tapping buttons through Program.Tap by handler
 * and method name. It reads the effects from panel alpha, icons, saved preferences, the active
 * scene and printed lines. Panels fade, so a tap that opens or closes one is followed by at least
 * a second of game time before alpha is read. Scene loads are given 0.6 seconds. Some tests sign
 * in several new users and post scores to fill the leaderboard a panel shows.
 */
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class HomeTests
{
    /// <summary>
    /// Alpha 1 means a panel is fully shown and 0 means it is hidden, once its fade has run.
    /// </summary>
    static float Alpha(GameObject go)
    {
        return go.GetComponent<UIPanel>().alpha;
    }

    static HomeHandler Home
    {
        get { return HomeHandler.Instance; }
    }

    [Fact]
    public void HomeOpensOnStartScreenUntilSignedIn()
    {
        // With no Facebook session the start panel stays up and Home stays hidden. Music is on, so
        // Music_Icon is off (it shows only while music is off), and the sound icon reads sound_on.
        Game.Start();
        Assert.Equal(1, Alpha(Home.UI_Start));
        Assert.Equal(0, Alpha(Home.UI_Home));
        Assert.False(Home.Music_Icon.activeSelf);
        Assert.Equal("sound_on", Home.Sound_Icon.spriteName);
        Assert.Contains("Music plays", Game.Printed());
        // A Facebook session made before restarting skips the start screen. After four seconds
        // Home and the title are both fully shown, so their alphas multiply to 1.
        FB.LogInWithReadPermissions(new[] { "public_profile" }, r => { });
        Scenes.Start();
        Engine.Run(4);
        Assert.Equal(0, Alpha(Home.UI_Start));
        Assert.Equal(1, Alpha(Home.UI_Home) * Alpha(Home.Obj_GameTitle));
    }

    [Fact]
    public void PlayShowsHomeAndDisablesTheButton()
    {
        Game.Start();
        // Play fades the start panel out and Home in, and switches the Play button off.
        Program.Tap("HomeHandler.btn_Play_Click", null);
        Engine.Run(1);
        Assert.Equal(0, Alpha(Home.UI_Start));
        Assert.Equal(1, Alpha(Home.UI_Home));
        Assert.False(GameObject.Find("btn_Play_Click").GetComponent<UIButton>().isEnabled);
    }

    [Fact]
    public void MusicAndSoundSwitchFlagIconAndSound()
    {
        Game.Start();
        Game.Printed();
        // Each tap flips the flag between 1 and 0. Music off shows Music_Icon and stops the music,
        // and the second tap plays it again.
        Program.Tap("HomeHandler.btn_Music_Click", null);
        Assert.Equal(0, Music.isMusic);
        Assert.True(Home.Music_Icon.activeSelf);
        Assert.Contains("Music stops", Game.Printed());
        Program.Tap("HomeHandler.btn_Music_Click", null);
        Assert.Contains("Music plays", Game.Printed());
        Program.Tap("HomeHandler.btn_Sound_Click", null);
        Assert.Equal(0, Sound.isSound);
        Assert.Equal("sound_off", Home.Sound_Icon.spriteName);
        Game.Printed();
        // No "Click plays" line follows the tap that turns sound back on.
        Program.Tap("HomeHandler.btn_Sound_Click", null);
        Assert.DoesNotContain("Click plays", Game.Printed());
        Assert.Equal("sound_on", Home.Sound_Icon.spriteName);
    }

    [Fact]
    public void TutorialShowsOnceThenGoesOnToTheModeTapped()
    {
        // On a new install the first mode tap shows help instead. Closing help saves TUTORIAL as 1
        // and goes on to the Classic level info.
        Game.Start();
        Program.Tap("HomeHandler.btn_Classic_Click", null);
        Engine.Run(1);
        Assert.Equal(1, Alpha(Home.UI_Help));
        Program.Tap("HomeHandler.btn_CloseHelp_Click", null);
        Engine.Run(1);
        Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL"));
        Assert.Equal(1, Alpha(LevelClassicHandler.Instance.UI_Level_Info));

        // Help opened from its own button closes back to Home with no mode panel shown.
        Game.Start();
        Program.Tap("HomeHandler.btn_Help_Click", null);
        Program.Tap("HomeHandler.btn_CloseHelp_Click", null);
        Engine.Run(1);
        Assert.Equal(0, Alpha(LevelClassicHandler.Instance.UI_Level_Info));
        Assert.Equal(ObjectTag.HOME, SceneManager.activeScene);

        // With TUTORIAL reset to 0, Arcade shows help again, and closing it loads World.
        PlayerPrefs.SetInt("TUTORIAL", 0);
        Program.Tap("HomeHandler.btn_Arcade_Click", null);
        Program.Tap("HomeHandler.btn_CloseHelp_Click", null);
        Engine.Run(1);
        Assert.Equal(ObjectTag.WORLD, SceneManager.activeScene);
    }

    [Fact]
    public void ClassicPanelShowsTopPlayerAndRowsAndCloseClearsThem()
    {
        // Before any score exists on board C_L, the top slot's rank is empty and no rows are made.
        Game.Start();
        PlayerPrefs.SetInt("TUTORIAL", 1);
        LevelClassicHandler classic = LevelClassicHandler.Instance;
        Program.Tap("HomeHandler.btn_Classic_Click", null);
        Engine.Frame();
        Assert.Equal(string.Empty, classic.TopPlayer.Rank.text);
        Assert.Empty(classic.GridLevelInfo_Root.transform.GetComponentsInChildren<UserHandler>());
        // Three new users post 100, 300 and 200. The best, 300, fills the top slot, and the rest
        // follow best first: 200, then 100.
        foreach (string score in new[] { "100", "300", "200" })
        {
            Game.Login();
            APIService.SetScore(APIManager.token, "C_L", score);
        }
        Program.Tap("HomeHandler.btn_Classic_Click", null);
        Engine.Frame();
        Assert.Equal("300", classic.TopPlayer.mu.user_score);
        UserHandler[] rows = classic.GridLevelInfo_Root.transform.GetComponentsInChildren<UserHandler>();
        Assert.Equal(new[] { "200", "100" }, rows.Select(r => r.Score.text));
        // Closing leaves no rows, so the next open starts from an empty grid.
        Program.Tap("LevelClassicHandler.btn_CloseLevelInfo_Click", null);
        Assert.Empty(classic.GridLevelInfo_Root.transform.GetComponentsInChildren<UserHandler>());
    }

    [Fact]
    public void PlayClassicLoadsPlayWithTheSavedHighScore()
    {
        Game.Start();
        // The saved high score is kept as a string and parsed, here to 1234. Mode and score are
        // both reset to 0 from the 5 set here.
        PlayerPrefs.SetString("ClassicHightScore", "1234");
        GameState.Mode = GameState.score = 5;
        Program.Tap("LevelClassicHandler.btn_PlayClassic_Click", null);
        Assert.Equal(1234, GameState.currentPlayer.HightScore);
        Assert.Equal(0, GameState.Mode + GameState.score);
        Engine.Run(0.6f);
        Assert.Equal(ObjectTag.PLAY, SceneManager.activeScene);
    }

    [Fact]
    public void ArcadeTracksAndLoadsWorld()
    {
        Game.Start();
        PlayerPrefs.SetInt("TUTORIAL", 1);
        Program.Tap("HomeHandler.btn_Arcade_Click", null);
        // The tap records MODE_2 with the server at once, before any frame runs.
        Assert.Equal("MODE_2", Scenes.server.events.Last());
        Engine.Run(0.6f);
        Assert.Equal(ObjectTag.WORLD, SceneManager.activeScene);
    }

    [Fact]
    public void MoreAndRateOpenTheirAddresses()
    {
        Game.Start();
        Program.Tap("HomeHandler.btn_More_Click", null);
        Program.Tap("HomeHandler.btn_Rate_Click", null);
        string printed = Game.Printed();
        Assert.Contains("Opens https://play.google.com/store/apps/dev?id=", printed);
        Assert.Contains("Opens market://details?id=", printed);
    }

    [Fact]
    public void BackClosesStoreThenHelpThenQuits()
    {
        // With the store opened over Home and help also tapped, Escape closes the store first,
        // which brings Home back with help still shown. The next Escape closes help, and only a
        // third Escape, with nothing open, asks to quit.
        Game.Start();
        Program.Tap("HomeHandler.btn_Store_Click", null);
        Program.Tap("HomeHandler.btn_Help_Click", null);
        Engine.Run(1);
        Assert.True(StoreHandler.Instance.isOpen);
        Assert.Equal(0, Alpha(Home.UI_Home));
        Input.Press(KeyCode.Escape);
        Engine.Run(1);
        Assert.False(StoreHandler.Instance.isOpen);
        Assert.Equal(1, Alpha(Home.UI_Home));
        Assert.Equal(1, Alpha(Home.UI_Help));
        Input.Press(KeyCode.Escape);
        Engine.Run(1);
        Assert.Equal(0, Alpha(Home.UI_Help));
        Assert.False(Application.quitRequested);
        Input.Press(KeyCode.Escape);
        Engine.Frame();
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void SwipeMarksThePageDot()
    {
        // Centring on the third page sets its dot to cb2 and the other two to cb1.
        Game.Start();
        Home.center.CenterOn(Home.center.transform.GetChild(2));
        Assert.Equal(new[] { "cb1", "cb1", "cb2" }, Home.ListSprite.Select(s => s.spriteName));
    }
}
