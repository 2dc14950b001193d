using System;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Photon.Pun.UtilityScripts
{
    /// <summary>
    /// The acknowledgement clock: while the room property "isRoomAckTimerOn" is "1" it counts down
    /// from the server time in "StartRoomAckTimer"; it reports each tick, the time-out, and a stop
    /// when the master sets "isRoomAckTimerOn" back to "0".
    /// </summary>
    public class RoomAckTimer : MonoBehaviourPunCallbacks
    {
        public static Action OnTimeOut;
        public static Action<float, float> OnUpdateAckTimer;
        public static Action OnTimerStopped;

        public float countdown = 5f;

        bool isRunning;
        double startTime;

        public override void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
            Hashtable props = PhotonNetwork.CurrentRoom.CustomProperties;
            if (!"1".Equals(props["isRoomAckTimerOn"]))
            {
                if (isRunning)
                {
                    isRunning = false;
                    OnTimerStopped?.Invoke();
                }
                return;
            }

            // A new start time (re)starts the clock; an old one left from the last round never does.
            if (propertiesThatChanged.ContainsKey("StartRoomAckTimer"))
                isRunning = double.TryParse(props["StartRoomAckTimer"].ToString(), out startTime);
        }

        public override void OnLeftRoom()
        {
            isRunning = false;
        }

        void Update()
        {
            if (!isRunning)
                return;

            float timeLeft = countdown - (float)(PhotonNetwork.Time - startTime);
            if (timeLeft > 0)
            {
                OnUpdateAckTimer?.Invoke(timeLeft, countdown);
                return;
            }

            isRunning = false;
            OnTimeOut?.Invoke();
        }
    }
}
