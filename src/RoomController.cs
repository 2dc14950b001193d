/*
 * Follows a player through a Photon room from joining to leaving. On join it turns away newcomers
 * to a running game, routes returning players to the rejoin flow, and otherwise starts the room
 * timer, claims a color, adds AI players when offline and shows the waiting screen, after which
 * Update keeps the room's color choices in sync each frame. Later arrivals close the room once it
 * is full and, mid-game, are either reconnected or removed by the master client. When the room
 * timer expires, a global room with company starts its game and any other room is left.
 */
using Config;
using Photon.Pun;
using Photon.Realtime;
using LorvoNex.UtilityScripts;

public class RoomController : UnityEngine.MonoBehaviour
{
    PhotonModel model;
    public static System.Action OnSetFriendsRoomDetails;
    public static System.Action<Player, bool> OnPlayerLeftRoom;
    public static System.Action<string, bool> OnSetNumberOfPlayers;
    public static System.Action<bool> OnRejoinRoom;
    public static System.Action<Player> OnOldPlayerReconnected;
    public static System.Action OnJoinRoomSuccess;
    public static System.Action OnStartGlobalRoomGame;
    public static System.Action OnUpdateSearchText;

    public delegate void FreezeMyPlayerColor(string selectedColors);
    public static event FreezeMyPlayerColor OnFreezeMyPlayerColor;

    public delegate void DisconnectPhoton(string from);
    public static event DisconnectPhoton OnDisconnectPhoton;

    public delegate void ShowWaitingScreen();
    public static event ShowWaitingScreen OnShowWaitingScreen;

    public delegate void LeaveRoom();
    public static event LeaveRoom OnLeaveRoom;

    public delegate void ResetWaitingView(Player player);
    public static event ResetWaitingView OnResetWaitingView;

    public delegate void AddAIPlayers(int numberOfPlayers, GameMode mode, string myColor);
    public static event AddAIPlayers OnAddAIPlayers;

    void Awake()
    {
        model = GetComponent<PhotonModel>();
        PhotonControllerHelper.OnJoinRoom += AfterJoinRoom;
        PhotonControllerHelper.OnOtherPlayerJoinedRoom += AfterOtherPlayerJoinedRoom;
        PhotonControllerHelper.OnLeftRoomSuccess += AfterLeaveRoom;
        PhotonControllerHelper.OnOtherPlayerLeftRoom += AfterOtherPlayerLeftRoom;
        RoomCountdownTimer.OnCountdownTimerHasExpired += LeaveRoomOnTimeExpired;
        BackButtonView.OnLeaveRoom += CallLeaveRoom;
    }

    void OnDestroy()
    {
        PhotonControllerHelper.OnJoinRoom -= AfterJoinRoom;
        PhotonControllerHelper.OnOtherPlayerJoinedRoom -= AfterOtherPlayerJoinedRoom;
        PhotonControllerHelper.OnLeftRoomSuccess -= AfterLeaveRoom;
        PhotonControllerHelper.OnOtherPlayerLeftRoom -= AfterOtherPlayerLeftRoom;
        RoomCountdownTimer.OnCountdownTimerHasExpired -= LeaveRoomOnTimeExpired;
        BackButtonView.OnLeaveRoom -= CallLeaveRoom;
    }

    void Update()
    {
        // Runs every frame, but only after JoinRoomForFirstTime has set this player's own color.
        if (model.isUpdateRoomColorAllowed)
        {
            model.UpdateColorsSelectedInRoom();
        }
    }

    void AfterJoinRoom()
    {
        // The room property holds "1" while a game runs and is compared as a string.
        bool isGameOn = PhotonNetwork.CurrentRoom.CustomProperties["isGameOn"].ToString() == "1";
        bool userExists = model.UserExistsInRoom("");

        if (isGameOn && !userExists)
        {
            // A returner the room no longer lists drops its stored room as it is disconnected.
            if (model.FromRejoinRoom)
            {
                OnRejoinRoom(false);
                return;
            }
            PhotonNetwork.Disconnect();
            return;
        }
        //otherwise
        OnJoinRoomSuccess();
        Utils.ShowLoading(false);
        // A player coming back to a stored room takes the room's game details (a restarted client knows
        // none) and waits for the game's sync data instead.
        if (model.FromRejoinRoom)
        {
            OnSetFriendsRoomDetails();
            OnRejoinRoom(userExists);
            return;
        }
        PhotonModel.instance.SetActivePlayersRoomProperty();

        if (GameModel.instance.IsPlayWithFriends && !GameModel.instance.FromCreateFriendsRoom)
            OnSetFriendsRoomDetails();
        if (PhotonNetwork.CurrentRoom.PlayerCount == 1)
            StartRoomTimer(); //for first player only

        JoinRoomForFirstTime();
    }

    void JoinRoomForFirstTime()
    {
        StartRoomTimer();

        string color;
        // When the preferred color is taken, color comes back holding the color given instead, and
        // the player is told of the change.
        if (!model.IsPreferredColorAvailable(out color))
        {
            //SHOW COLOR CHANGED
            ShowStatusMessage(color);
        }

        // The own color is frozen locally and published as a Photon property before the waiting
        // screen opens.
        OnFreezeMyPlayerColor(color);
        model.SetPhotonPropertyOnColorSelection(color);

        if (model.IsOffline)
        {
            // Offline rooms fill the remaining seats with AI players, given the room's player
            // count, mode and this player's color.
            OnAddAIPlayers(model.NumberOfPlayers, model.Mode, color);
        }

        OnShowWaitingScreen();
        // Set last so that Update starts syncing room colors only once this player's color is in
        // place.
        model.isUpdateRoomColorAllowed = true;
    }

    void AfterOtherPlayerJoinedRoom(Player newPlayer)
    {
        // For example, in a four-player room the fourth arrival sets st to closed.
        if (PhotonNetwork.CurrentRoom.PlayerCount == model.NumberOfPlayers)
        {
            //CLOSE ROOM when all players are in
            model.SetPhotonRoomProperty("st", "closed");
        }

        //game started and someone joined(rejoin)
        if (GameModel.instance.isGameOn)
        {
            //match userId to know the new player
            bool isUserExists = model.UserExistsInRoom(newPlayer.CustomProperties["userId"].ToString());
            // A known userId means a player from this game coming back; an unknown one during a
            // game is disconnected by the master client only, so the removal happens once.
            if (isUserExists)
            {
                OnOldPlayerReconnected(newPlayer);
            }
            else if (PhotonNetwork.IsMasterClient)
            {
                //when new user tries to connect - kick him out
                PhotonNetwork.CloseConnection(newPlayer);
            }
        }
    }

    void AfterLeaveRoom()
    {
        OnDisconnectPhoton("left_room");
    }

    void StartRoomTimer()
    {
        // Only the master client writes the start time, taken from the shared PhotonNetwork.Time,
        // so every client reads one value.
        if (PhotonNetwork.IsMasterClient)
            model.SetPhotonRoomProperty("StartTime", PhotonNetwork.Time.ToString());
    }

    void LeaveRoomOnTimeExpired()
    {
        //close any room which will start before completion of game
        model.SetPhotonRoomProperty("st", "closed");

        // A global room with at least one opponent starts its game instead of leaving; a lone
        // player or any non-global room gets the expiry message and leaves.
        if (model.IsGlobal && PhotonNetwork.CurrentRoom.PlayerCount > 1)
        {
            //WAIT FOR 1 SEC AND THEN START GAME - SHOWING JOINING
            OnSetNumberOfPlayers(PhotonNetwork.CurrentRoom.PlayerCount.ToString(), true);
            OnUpdateSearchText();
            Utils.ShowLoading(true);
            WaitAndStartGlobalRoomGame();
        }
        else
        {
            Utils.CreateMessageBox(true, "Time Expired! Opponents not available. Please try again after some time.", false);
            CoroutineWorker worker = Utils.CreateCoroutineWorker();
            worker.OnCoroutineCompleted += CallLeaveRoom;
            // The short wait lets the message box open before the room is left through the object
            // overload of CallLeaveRoom.
            worker.StartWaitCoroutine(0.2f, false);
        }
    }

    void WaitAndStartGlobalRoomGame()
    {
        CoroutineWorker worker = Utils.CreateCoroutineWorker();
        worker.OnCoroutineCompleted += StartGlobalRoomGame;
        worker.StartWaitCoroutine(1.0f, false);
    }

    void StartGlobalRoomGame(object data)
    {
        // Every client runs the one-second wait, but only the master client raises the start
        // event.
        if (PhotonNetwork.IsMasterClient)
            OnStartGlobalRoomGame();
    }

    void ShowStatusMessage(string myColor)
    {
        Utils.CreateMessageBox(true, "Your color has changed to : " + "\n" + myColor, true);
    }

    void CallLeaveRoom()
    {
        OnLeaveRoom();
    }

    /// <summary>
    /// Matches the worker's completion callback, which passes an object; the data is ignored.
    /// </summary>
    void CallLeaveRoom(object data)
    {
        CallLeaveRoom();
    }

    void AfterOtherPlayerLeftRoom(Player player)
    {
        // With no listener on OnPlayerLeftRoom, a departure during a game is handled like one from
        // the waiting room.
        if (model.IsGameOn && OnPlayerLeftRoom != null)
            OnPlayerLeftRoom(player, true);
        else
            OnResetWaitingView(player);
    }
}
