/*
 * After 0.02 seconds OPEN_APP is already the last server event. Loading is still active at 2.12
 * seconds, and Home is active by 2.32.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LoadingTests
{
    [Fact]
    public void LoadingTracksOpenAppThenLoadsHome()
    {
        Game.Start(0.02f);
        Assert.Equal("OPEN_APP", Scenes.server.events.Last());
        Engine.Run(2.1f);
        Assert.Equal(ObjectTag.LOADING, SceneManager.activeScene);
        Engine.Run(0.2f);
        Assert.Equal(ObjectTag.HOME, SceneManager.activeScene);
    }
}
