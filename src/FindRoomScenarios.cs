/// <summary>
/// Room-finding cases, valued zero through nine in declaration order.
/// </summary>
public enum FindRoomScenarios
{
    OFFLINE_ROOM,
    PHOTON_NOT_READY,
    IN_ROOM,
    CREATE_FRIENDS_ROOM,
    JOIN_FRIENDS_ROOM,
    JOIN_RANDOM_ROOM,
    CREATE_RANDOM_ROOM,
    REJOIN_ROOM,
    LEFT_ROOM,
    SUCCESS_JOIN_ROOM
}
