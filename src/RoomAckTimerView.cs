/*
 * Shows the countdown from Photon's RoomAckTimer static events, and clears the text when the timer
 * times out or is stopped.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomAckTimerView : MonoBehaviour
{
    public Text timerText;

    void Awake()
    {
        Photon.Pun.UtilityScripts.RoomAckTimer.OnUpdateAckTimer += UpdateAckTimer;
        Photon.Pun.UtilityScripts.RoomAckTimer.OnTimeOut += ResetTimerText;
        Photon.Pun.UtilityScripts.RoomAckTimer.OnTimerStopped += ResetTimerText;
    }

    void OnDestroy()
    {
        Photon.Pun.UtilityScripts.RoomAckTimer.OnUpdateAckTimer -= UpdateAckTimer;
        Photon.Pun.UtilityScripts.RoomAckTimer.OnTimeOut -= ResetTimerText;
        Photon.Pun.UtilityScripts.RoomAckTimer.OnTimerStopped -= ResetTimerText;
    }

    void ResetTimerText()
    {
        timerText.text = "";
    }

    void UpdateAckTimer(float timeLeft, float totalTime)
    {
        // Mathf.RoundToInt rounds halves to even: 4.5 gives "... : 4 sec" and 5.5 gives "... : 6
        // sec".
        timerText.text = "Waiting for Opponent(s) : " + Mathf.RoundToInt(timeLeft) + " sec";
    }
}
