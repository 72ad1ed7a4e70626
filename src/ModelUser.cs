/// <summary>
/// One leaderboard entry as the backend sends it.
/// </summary>
public class ModelUser
{
    public string leaderboard_id;
    public string user_rank;
    public string user_score;

    public void ParseData(JSONObject data)
    {
        leaderboard_id = data.GetField("leaderboard_id").str;
        user_rank = data.GetField("user_rank").str;
        user_score = data.GetField("user_score").str;
    }
}
