/// <summary>
/// One level's saved progress, or the classic game's.
/// </summary>
public class Player
{
    public long HightScore;
    public int Level;
    public int Name;
    public int Stars;
    public bool Locked;
}
