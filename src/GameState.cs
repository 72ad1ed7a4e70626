using System.Collections.Generic;

/// <summary>
/// State shared between the scenes.
/// </summary>
public static class GameState
{
    public static string scene;

    /// <summary>
    /// The signed-in player's entry; set by APIManager's login reply.
    /// </summary>
    public static ModelUser Player;
    public static List<ModelUser> ListDataLeaderboard = new List<ModelUser>();
    public static List<ModelUser> ListDataFriend = new List<ModelUser>();
    public static Dictionary<string, ModelUser> DictDataTopPlayer = new Dictionary<string, ModelUser>();

    /// <summary>
    /// The level about to be played.
    /// </summary>
    public static global::Player currentPlayer;
    public static int Mode;
    public static int score;

    /// <summary>
    /// The 297 arcade levels of the six worlds; entry i is level i + 1.
    /// </summary>
    public static List<global::Player> DataPlayer = CreateDataPlayer();

    static List<global::Player> CreateDataPlayer()
    {
        List<global::Player> list = new List<global::Player>();
        for (int i = 0; i < 297; i++)
        {
            global::Player player = new global::Player();
            player.Level = i + 1;
            list.Add(player);
        }
        return list;
    }
}
