using UnityEngine;

/// <summary>
/// Marks a waiting-room panel with the room it lays out: number of seats and game type.
/// </summary>
public class WaitingPanelView : MonoBehaviour
{
    public Config.NoOfPlayers noOfPlayers;
    public Config.GameType type;
}
