using System;
using Photon.Pun;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The turn clock, read from the room properties the master client writes: "StartPlayerTime"
/// (server time) starts it while "isTimerOn" is "1", "isTimerOn" = "0" stops it, and
/// "isPlayerMovingOnBoard" = "1" pauses it once the piece moves. Counting against PhotonNetwork.Time
/// keeps every client on the same clock.
/// </summary>
public class PlayerTurnTimer : MonoBehaviourPunCallbacks
{
    public static Action<float, float> OnUpdatePlayerTimer;
    public static Action OnTimeOut;

    public float turnTime = 40f;

    bool isRunning;
    double startTime;

    public override void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
    {
        Hashtable props = PhotonNetwork.CurrentRoom.CustomProperties;
        if (!"1".Equals(props["isTimerOn"]) || "1".Equals(props["isPlayerMovingOnBoard"]))
        {
            isRunning = false;
            return;
        }

        // Only a new start time starts the clock, so a stale one from the last turn never does.
        if (propertiesThatChanged.ContainsKey("StartPlayerTime"))
            isRunning = double.TryParse(props["StartPlayerTime"].ToString(), out startTime);
    }

    public override void OnLeftRoom()
    {
        isRunning = false;
    }

    void Update()
    {
        if (!isRunning)
            return;
        // The pause screen (offline) stops game time; the clock stops with it.
        if (UnityEngine.Time.timeScale == 0f)
            startTime += UnityEngine.Time.unscaledDeltaTime;

        float timeRemaining = turnTime - (float)(PhotonNetwork.Time - startTime);
        if (timeRemaining > 0)
        {
            OnUpdatePlayerTimer?.Invoke(timeRemaining, turnTime);
            return;
        }

        isRunning = false;
        OnUpdatePlayerTimer?.Invoke(0f, turnTime);
        OnTimeOut?.Invoke();
    }
}
