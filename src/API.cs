/// <summary>
/// Tags each backend request so APIManager can route its reply.
/// </summary>
public enum API
{
    LOGIN_FB,
    SYNC_DATA,
    LOGOUT,
    SET_SCORE,
    GET_LEADERBOARD,
    GET_LIST_FRIEND,
    GET_TOP_PLAYER,
    GET_LIST_TOP_PLAYER,
    TRACKING
}
