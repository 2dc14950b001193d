using System;
using Photon.Pun;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace LorvoNex.UtilityScripts
{
    /// <summary>
    /// The matchmaking wait: counts down from the server time in the room property "StartTime" and
    /// reports once when it runs out. It stops when the game starts or the room is left.
    /// </summary>
    public class RoomCountdownTimer : MonoBehaviourPunCallbacks
    {
        public static Action OnCountdownTimerHasExpired;

        public float countdown = 30f;

        bool isRunning;
        double startTime;

        public override void OnJoinedRoom()
        {
            ReadStartTime();
        }

        public override void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
            if (propertiesThatChanged.ContainsKey("StartTime"))
                ReadStartTime();
        }

        public override void OnLeftRoom()
        {
            isRunning = false;
        }

        void ReadStartTime()
        {
            object value = PhotonNetwork.CurrentRoom.CustomProperties["StartTime"];
            isRunning = value != null && double.TryParse(value.ToString(), out startTime);
        }

        void Update()
        {
            if (!isRunning)
                return;

            // A game already on (this client's, or the room's for a rejoin) needs no waiting.
            if (GameModel.instance.isGameOn || !PhotonNetwork.InRoom || "1".Equals(PhotonNetwork.CurrentRoom.CustomProperties["isGameOn"]))
            {
                isRunning = false;
                return;
            }

            if (PhotonNetwork.Time - startTime < countdown)
                return;

            isRunning = false;
            OnCountdownTimerHasExpired?.Invoke();
        }
    }
}
