/*
 * Opens the level map for a chosen world by setting the static world index before loading the
 * scene. The tests check how pages, buttons, leaderboards and the saved scroll position come out.
 * Open runs one frame before returning LevelHandler.Instance, so the map is built when the test
 * reads it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests
{
    static LevelHandler Open(int world)
    {
        // World is static, so it must be set before the load for the map to be built from it.
        LevelHandler.world = world;
        SceneManager.LoadSceneAsync(ObjectTag.LEVEL);
        Engine.Frame();
        return LevelHandler.Instance;
    }

    static UserHandler[] Rows(LevelHandler level)
    {
        return level.GridLevelInfo_Root.transform.GetComponentsInChildren<UserHandler>();
    }

    [Fact]
    public void WorldMapBuildsItsLevelsInPagesOfTwelve()
    {
        Game.Start();
        Game.Login();
        APIService.SetScore(APIManager.token, "A_L_61", "70");
        LevelHandler level = Open(2);
        Transform pages = level.GridRoot.transform;
        Assert.Equal(new[] { 12, 12, 12, 9 }, Enumerable.Range(0, pages.childCount).Select(i => pages.GetChild(i).childCount));
        ButtonLevelHandler first = pages.GetChild(0).GetChild(0).GetComponent<ButtonLevelHandler>();
        Assert.Equal("60", first.name);
        Assert.Equal(61, first.level_id);
        Assert.Equal("A_L_61", first.leaderboard_id);
        Assert.Equal("61", first.Label.text);
        Assert.True(first.Button.isEnabled);
        // One more frame brings each board's top player, here the 70 posted before opening. The
        // view starts on the first page, at offset 0.
        Engine.Frame();
        Assert.Equal("70", GameState.DictDataTopPlayer["A_L_61"].user_score);
        Assert.Equal(0, level.panel.clipOffset.x);
    }

    [Fact]
    public void LevelTapShowsThatLevelsLeaderboard()
    {
        Game.Start();
        foreach (string score in new[] { "5", "9" })
        {
            Game.Login();
            APIService.SetScore(APIManager.token, "A_L_63", score);
        }
        LevelHandler level = Open(2);
        Program.Tap("LevelHandler.btn_Level_Click", "62");
        Engine.Run(0.5f);
        Assert.Same(GameState.DataPlayer[62], GameState.currentPlayer);
        Assert.Equal(1, level.UI_Level_Info.GetComponent<UIPanel>().alpha);
        Assert.Equal("9", level.TopPlayer.mu.user_score);
        Assert.Equal("5", Rows(level).Single().Score.text);
        // Closing clears the rows, and reopening brings back exactly one, not two.
        Program.Tap("LevelHandler.btn_CloseLevelInfo_Click", null);
        Assert.Empty(Rows(level));
        Program.Tap("LevelHandler.btn_Level_Click", "62");
        Engine.Frame();
        Assert.Single(Rows(level));
    }

    [Fact]
    public void PlaySavesThePageAndReopensOnIt()
    {
        Game.Start();
        LevelHandler level = Open(2);
        // Page index 2 sits at x 1200, 600 per page. Play sets Mode 1 and saves that offset as
        // LEVEL_2 for world 2. Reopening restores clip offset 1200 with the panel moved to -1200,
        // as CenterOn places it.
        level.center.CenterOn(level.GridRoot.transform.GetChild(2));
        Program.Tap("LevelHandler.btn_Play_Click", null);
        Assert.Equal(1, GameState.Mode);
        Engine.Run(0.6f);
        Assert.Equal(ObjectTag.PLAY, SceneManager.activeScene);
        Assert.Equal(1200, PlayerPrefs.GetFloat("LEVEL_2"));
        level = Open(2);
        Assert.Equal(1200, level.panel.clipOffset.x);
        Assert.Equal(-1200, level.panel.transform.localPosition.x);
    }

    [Fact]
    public void BackReturnsToWorld()
    {
        // Escape is pressed twice with a frame between, and World is active 0.6 seconds later; the
        // Back button alone reaches World too.
        Game.Start();
        Open(0);
        Input.Press(KeyCode.Escape);
        Engine.Frame();
        Input.Press(KeyCode.Escape);
        Engine.Run(0.6f);
        Assert.Equal(ObjectTag.WORLD, SceneManager.activeScene);
        Open(0);
        Program.Tap("LevelHandler.btn_Back_Click", null);
        Engine.Run(0.6f);
        Assert.Equal(ObjectTag.WORLD, SceneManager.activeScene);
    }
}
