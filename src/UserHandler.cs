using UnityEngine;

/// <summary>
/// A leaderboard row: shows its entry's rank and score.
/// </summary>
public class UserHandler : MonoBehaviour
{
    public UILabel Rank;
    public UILabel Score;
    private ModelUser _mu;

    public ModelUser mu
    {
        get { return _mu; }
        set
        {
            _mu = value;
            Rank.text = value.user_rank;
            Score.text = value.user_score;
        }
    }

    public void ResetData()
    {
        _mu = null;
        Rank.text = string.Empty;
        Score.text = string.Empty;
    }
}
