using UnityEngine;

/// <summary>
/// A level button on the world map.
/// </summary>
public class ButtonLevelHandler : MonoBehaviour
{
    public int level_id;
    public string leaderboard_id;
    public Player map_player;
    public UILabel Label;
    public UIButton Button;

    public void Initialize()
    {
        Label.text = level_id.ToString();
        // A locked level cannot be tapped.
        Button.isEnabled = !map_player.Locked;
    }
}
