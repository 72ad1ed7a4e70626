/*
 * Calls the APIService requests directly, then runs one frame so replies land in APIManager and
 * GameState before the checks. Game.Login signs in as a new random user each time, so scores
 * posted between two logins belong to different players. Random board names keep each test's
 * scores apart from every other test's.
 */
using System;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class BackendTests
{
    [Fact]
    public void LoginSetsTokenAndPlayerAndRaisesOnLogin()
    {
        Game.Start();
        bool raised = false;
        // The handler is held in a variable so the same instance can be removed afterwards,
        // leaving the static event clear for later tests.
        APIManager.APIEvent onLogin = () => raised = true;
        APIManager.OnLogin += onLogin;
        Game.Login();
        APIManager.OnLogin -= onLogin;
        Assert.True(raised && APIManager.isLogin);
        Assert.NotEmpty(APIManager.token);
        // A new user's score arrives as the string "0".
        Assert.Equal("0", GameState.Player.user_score);
    }

    [Fact]
    public void LoginWithoutFacebookTokenSignsOutOfFacebook()
    {
        Game.Start();
        FacebookHandler.Instance.FacebookLoginWithRead();
        // An empty Facebook token signs the game out of Facebook once the reply arrives a frame
        // later.
        APIService.LoginFB(string.Empty);
        Engine.Frame();
        Assert.False(FB.IsLoggedIn);
    }

    [Fact]
    public void SyncDataIsRecorded()
    {
        Game.Start();
        Game.Login();
        APIService.SyncData(APIManager.token, "{}");
        Engine.Frame();
        // A sync reply is recorded by saving SyncData as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("SyncData"));
    }

    [Fact]
    public void LeaderboardKeepsBestScoresBestFirst()
    {
        // The first user posts 300; the second posts 500 then 400, and only the higher 500 is
        // kept. The board therefore reads 1:500, 2:300, and the signed-in second user is rank 1.
        Game.Start();
        string board = Guid.NewGuid().ToString();
        Game.Login();
        APIService.SetScore(APIManager.token, board, "300");
        Game.Login();
        APIService.SetScore(APIManager.token, board, "500");
        APIService.SetScore(APIManager.token, board, "400");
        APIService.GetLeaderboard(APIManager.token, board, "10");
        Engine.Frame();
        Assert.Equal(new[] { "1:500", "2:300" }, GameState.ListDataLeaderboard.Select(u => u.user_rank + ":" + u.user_score));
        Assert.Equal("1:500", GameState.Player.user_rank + ":" + GameState.Player.user_score);
        // A limit of "1" cuts the list to a single entry.
        APIService.GetLeaderboard(APIManager.token, board, "1");
        Engine.Frame();
        Assert.Single(GameState.ListDataLeaderboard);
    }

    [Fact]
    public void FriendListHoldsTheOtherPlayers()
    {
        Game.Start();
        Game.Login();
        APIService.SetScore(APIManager.token, Guid.NewGuid().ToString(), "7000000");
        Game.Login();
        APIService.SetScore(APIManager.token, Guid.NewGuid().ToString(), "9000000");
        // The friend list holds the other user's 7000000. The signed-in user's 9000000 goes to
        // Player and not into the list.
        APIService.GetListFriend(APIManager.token);
        Engine.Frame();
        Assert.Equal("9000000", GameState.Player.user_score);
        Assert.Contains(GameState.ListDataFriend, u => u.user_score == "7000000");
        Assert.DoesNotContain(GameState.ListDataFriend, u => u.user_score == "9000000");
    }

    [Fact]
    public void TopPlayersAreKeyedByLeaderboard()
    {
        Game.Start();
        string first = Guid.NewGuid().ToString(), second = Guid.NewGuid().ToString();
        Game.Login();
        APIService.SetScore(APIManager.token, first, "10");
        APIService.SetScore(APIManager.token, second, "20");
        Game.Login();
        APIService.SetScore(APIManager.token, first, "30");
        // The request takes a JSON array of board names, and the reply maps each name to its top
        // entry. The first board shows the second user's 30 over the first user's 10, and the
        // second board keeps its 20.
        APIService.GetListTopPlayer(APIManager.token, "[\"" + first + "\",\"" + second + "\"]");
        Engine.Frame();
        Assert.Equal("30", GameState.DictDataTopPlayer[first].user_score);
        Assert.Equal("20", GameState.DictDataTopPlayer[second].user_score);
    }
}
