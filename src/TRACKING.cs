/// <summary>
/// Tracked events; the name is sent as the "type" field.
/// </summary>
public enum TRACKING
{
    OPEN_APP,
    MODE_1,
    MODE_2,
    CLICK_MORE,
    CLICK_REMOVE_ADS,
    CLICK_HOW_TO_PLAY
}
