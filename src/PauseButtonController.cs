/*
 * Reports to callers whether BoardData marks the current game as offline.
 */
using UnityEngine;

public class PauseButtonController : MonoBehaviour
{
    public bool IsOfflineGameMode()
    {
        return BoardData.instance.IsOfflineMode;
    }
}
