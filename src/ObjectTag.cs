/// <summary>
/// The scene names.
/// </summary>
public class ObjectTag
{
    public const string LOADING = "Loading";
    public const string HOME = "Home";
    public const string WORLD = "World";
    /// <summary>
    /// Program loads this scene straight away for its Level command, after setting
    /// LevelHandler.world.
    /// </summary>
    public const string LEVEL = "Level";
    public const string PLAY = "Play";
}
