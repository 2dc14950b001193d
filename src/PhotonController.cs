using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using LorvoNex;
using ExitGames.Client.Photon;

/// <summary>
/// Turns menu, board and game events into Photon calls, and handles the helper's Photon callbacks.
/// It tracks the room-search scenario and the reason for a requested disconnect, so each disconnect
/// can be handled by cause.
/// </summary>
public class PhotonController : PhotonControllerHelper
{
    #region Events

    public delegate void ConnectToPhoton(bool success);
    public static event ConnectToPhoton OnConnectPhoton;

    public static System.Action<bool, string> OnDeclareWinner;
    public delegate void SetFriendsRoomName(string roomName, bool fromCreate);
    public static event SetFriendsRoomName OnSetFriendsRoomName;
    public static System.Action<object, Config.AckScenario> OnPlayerAckVariableChanged;

    #endregion

    #region Unity Methods

    

    /// <summary>
    /// Each Set...Events method subscribes when passed true and unsubscribes when passed false.
    /// Awake and OnDestroy call every one with the matching flag, so the static events never keep a
    /// destroyed instance.
    /// </summary>
    private void SetJoinRoomViewEvents(bool awake = true)
    {
        if (awake)
        {
            JoinRoomView.OnJoinClicked += ConnectPhoton;
        }
        else
        {
            JoinRoomView.OnJoinClicked -= ConnectPhoton;
        }
    }

    private void SetPhotonControllerHelperEvents(bool awake = true)
    {
        if (awake)
        {
            OnJoinLobby += FindProperRoom;
            OnJoinRandomRoomFailed += CreateRoom;
            OnJoinRoomFailedEvent += AfterJoinFailed;
            OnPhotonDisconnect += AfterPhotonDisconnect;
            OnCreateRoomFailedEvent += PhotonDisconnect;
        }
        else
        {
            OnJoinLobby -= FindProperRoom;
            OnJoinRandomRoomFailed -= CreateRoom;
            OnJoinRoomFailedEvent -= AfterJoinFailed;
            OnPhotonDisconnect -= AfterPhotonDisconnect;
            OnCreateRoomFailedEvent -= PhotonDisconnect;
        }
    }

    private void SetRoomControllerEvents(bool awake = true)
    {
        if (awake)
        {
            RoomController.OnDisconnectPhoton += PhotonDisconnect;
            RoomController.OnLeaveRoom += LeaveRoom;
            RoomController.OnJoinRoomSuccess += AfterJoinRoomSuccess;
        }
        else
        {
            RoomController.OnDisconnectPhoton -= PhotonDisconnect;
            RoomController.OnLeaveRoom -= LeaveRoom;
            RoomController.OnJoinRoomSuccess -= AfterJoinRoomSuccess;
        }
    }

    private void SetPhotonRPCControllerEvents(bool awake = true)
    {
        if (awake)
        {
            PhotonRPCController.OnUpdateAckRoomProperty += UpdateAckRoomProperty;
        }
        else
        {
            PhotonRPCController.OnUpdateAckRoomProperty -= UpdateAckRoomProperty;
        }
    }

    private void SetBoardControllerEvents(bool awake = true)
    {
        if (awake)
        {
            BoardController.OnResetAckRoomProperty += ResetAckRoomProperty;
            BoardController.OnStartPlayerTimer += StartPlayerTimer;
            BoardController.OnStopPlayerTimer += StopPlayerTimer;
            BoardController.OnResetTileTaskCompleted += ResetPlayerAckUserId;
        }
        else
        {
            BoardController.OnResetAckRoomProperty -= ResetAckRoomProperty;
            BoardController.OnResetTileTaskCompleted -= ResetPlayerAckUserId;    
            BoardController.OnStartPlayerTimer -= StartPlayerTimer;
            BoardController.OnStopPlayerTimer -= StopPlayerTimer;
        }
    }

    private void SetPlayerEvents(bool awake = true)
    {
        if (awake)
        {
            LorvoNex.Player.OnPauseTimer += PauseTimerOnPlayerMove;
        }
        else
        {
            LorvoNex.Player.OnPauseTimer -= PauseTimerOnPlayerMove;
        }
    }

    private void SetDoNotDestroyEvents(bool awake = true)
    {
        if (awake)
        {
            DoNotDestroy.OnDisconnectPhoton += PhotonDisconnect;
        }
        else
        {
            DoNotDestroy.OnDisconnectPhoton -= PhotonDisconnect;
        }
    }

    private void SetReconnectControllerEvents(bool awake = true)
    {
        if (awake)
        {
            ReconnectController.OnJoinRoom += ReconnectAndJoinRoom;
        }
        else
        {
            ReconnectController.OnJoinRoom -= ReconnectAndJoinRoom;
        }
    }

    private void SetGameControllerEvents(bool awake = true)
    {
        if (awake)
        {
            GameController.OnStartRoomAckTimer += StartRoomAckTimer;
            GameController.OnStopRoomAckTimer += StopRoomAckTimer;
        }
        else
        {
            GameController.OnStartRoomAckTimer -= StartRoomAckTimer;
            GameController.OnStopRoomAckTimer -= StopRoomAckTimer;
        }
    }

    private void SetUtilsEvents(bool awake = true)
    {
        if (awake)
        {
            Utils.OnExitPlayScene += ResetModel;
        }
        else
        {
            Utils.OnExitPlayScene -= ResetModel;
        }
    }

    private void Awake()
    {
        // Resolved before the subscriptions, since every handler reads the model. A PhotonModel is
        // required on this GameObject.
        model = GetComponent<PhotonModel>();

        SetJoinRoomViewEvents(true);
        SetPhotonControllerHelperEvents(true);
        SetRoomControllerEvents(true);
        SetPhotonRPCControllerEvents(true);
        SetBoardControllerEvents(true);
        SetPlayerEvents(true);
        SetDoNotDestroyEvents(true);
        SetReconnectControllerEvents(true);
        SetGameControllerEvents(true);
        SetUtilsEvents(true);
    }

    private void OnDestroy()
    {
        SetJoinRoomViewEvents(false);
        SetPhotonControllerHelperEvents(false);
        SetRoomControllerEvents(false);
        SetPhotonRPCControllerEvents(false);
        SetBoardControllerEvents(false);
        SetPlayerEvents(false);
        SetDoNotDestroyEvents(false);
        SetReconnectControllerEvents(false);
        SetGameControllerEvents(false);
        SetUtilsEvents(false);
    }
    #endregion
    #region Gameplay
    private PhotonModel model;
    /// <summary>
    /// Reason for a requested disconnect, read by AfterPhotonDisconnect: "on_connect", "left_room",
    /// or "" when none was given.
    /// </summary>
    private string disconnectFrom = "";

    private FindRoomScenarios roomScenarios;
    /// <summary>
    /// Allows one automatic retry after a failed connect. Reaching the lobby resets it to 0.
    /// </summary>
    private int reconnectTriesCnt = 0;
    /// <summary>
    /// Latest ack round requested. Pending wait checks for an older round compare against it and
    /// stop.
    /// </summary>
    private string lastAckScenario;

    /// <summary>
    /// On play button clicking start connecting phton & finding the proper room based on mode & scenario
    /// </summary>
    public void ConnectPhoton()
    {
        Utils.ShowLoading(true);
        // Setting OfflineMode makes Photon raise OnConnectedToMaster, which the helper routes
        // straight to FindProperRoom without a lobby.
        if (model.FindProperRoom() == FindRoomScenarios.OFFLINE_ROOM)
        {
            PhotonNetwork.OfflineMode = true;
            return;
        }

        // A start that fails, or one that reports an existing lobby, is turned into a disconnect
        // tagged "on_connect", so AfterPhotonDisconnect retries once.
        if (PhotonNetwork.ConnectUsingSettings())
        {
            if(model.InLobby)
            {
                PhotonDisconnect("on_connect");
                return;
            }
        }
        else
        {
            PhotonDisconnect("on_connect");
        }
    }

    /// <summary>
    /// Disconnect from room and on successfull disconnect trigger disconnect click
    /// </summary>
    private void LeaveRoom()
    {
        Utils.ShowLoading(true);
        PhotonNetwork.LeaveRoom();
    }

    /// <summary>
    /// When photon's connection is not ready retry connecting
    /// </summary>
    private void PhotonNotReady()
    {
        ConnectPhoton();
    }

    /// <summary>
    /// Call Photon Networkd disconnect method
    /// </summary>
    /// <param name="from">when have to retrigger the reconnection this detects the scenario</param>
    private void PhotonDisconnect(string from = "")
    {
        // Stored before the call because the OnDisconnected handler reads it.
        disconnectFrom = from;
        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// On success joiin room we set the scenario to in room
    /// </summary>
    private void AfterJoinRoomSuccess()
    {
        roomScenarios = FindRoomScenarios.SUCCESS_JOIN_ROOM;
    }

    /// <summary>
    /// After photon disconnect based on the scenario do as per it
    /// </summary>
    /// <param name="cause"></param>
    private void AfterPhotonDisconnect(DisconnectCause cause)
    {
        // These disconnects belong to the connect flow (FindProperRoom disconnects on IN_ROOM), so
        // connect again at once, keeping the loading screen shown.
        if (roomScenarios == FindRoomScenarios.IN_ROOM || roomScenarios == FindRoomScenarios.PHOTON_NOT_READY)
        {
            ConnectPhoton();
            return;
        }
        else if(roomScenarios == FindRoomScenarios.SUCCESS_JOIN_ROOM){
            // After a successful join, any pending tag is dropped and the disconnect is handled as
            // unrequested. ResetModel sets LEFT_ROOM first so that its "left_room" tag survives.
            disconnectFrom = "";
        }
        

        if (disconnectFrom == "on_connect")
        {
            // Example: first failure with a count of 0 sets it to 1 and retries; a second failure
            // shows the timeout message and resets it to 0.
            if(reconnectTriesCnt > 0)
            {
                Utils.CreateMessageBox(true, "Server TimeOut! Try Again.", true);
                reconnectTriesCnt = 0;
            }
            else{
                reconnectTriesCnt++;
                PhotonNotReady();
                return; //so not executing the below
            }
        }
        else if (disconnectFrom == "left_room")
        {
            Utils.ShowScreen("MainMenu");
        }
        else if(!model.IsOffline)
        {   
            //While in play if photon disconnect auto, declare Loss
            if(model.IsGameOn)
            {
                // A disconnect during a game is reported as a loss for the local player.
                OnDeclareWinner(false, "Disconnected from server");
            }
            else
            {
                Utils.CreateMessageBox(true, "You got disconnected from server", true);
                Utils.ShowScreen("MainMenu");
            }
        }
        else
        {
            // In offline mode this returns early, leaving the loading screen and the tag
            // unchanged.
            return;
        }

        // Cleared so the next unrequested disconnect is not mistaken for this one.
        disconnectFrom = "";
        Utils.ShowLoading(false);
    }

    /// <summary>
    /// From photon connect lobby joined, based on mode like multpler, friends search for room create/join
    /// </summary>
    private void FindProperRoom()
    {
        // The lobby is reached, so a later failed connect gets its retry again.
        reconnectTriesCnt = 0;
        roomScenarios = model.FindProperRoom();
        // The result is kept in roomScenarios, where AfterPhotonDisconnect reads it.
        // CREATE_RANDOM_ROOM starts nothing here.
        switch (roomScenarios)
        {
            case FindRoomScenarios.OFFLINE_ROOM:

                // Set here because CreateRoom does not set player properties. The friends, random
                // and by-name paths set their own.
                model.SetPlayerPropertiesForRoom();

                CreateOfflineRoom();
                break;
            case FindRoomScenarios.PHOTON_NOT_READY:

                PhotonNotReady();
                break;
            case FindRoomScenarios.IN_ROOM:

                // Disconnected without a tag. AfterPhotonDisconnect sees IN_ROOM and connects
                // again.
                PhotonDisconnect();
                break;
            case FindRoomScenarios.CREATE_FRIENDS_ROOM:

                CreateFriendsRoom();
                break;
            case FindRoomScenarios.JOIN_FRIENDS_ROOM:

                JoinRoomByName(model.FriendsRoomName);
                break;
            case FindRoomScenarios.JOIN_RANDOM_ROOM:
                JoinRandomRoom();
                break;
            case FindRoomScenarios.REJOIN_ROOM:

                JoinRoomByName(model.CurrentRoomName);
                break;
            case FindRoomScenarios.CREATE_RANDOM_ROOM:
                break;
        }
    }

    /// <summary>
    /// Create Friends room
    /// </summary>
    private void CreateFriendsRoom()
    {
        model.SetPlayerPropertiesForRoom();

        model.FromFBAppInvite = false;
        CreateRoom();
    }

    /// <summary>
    /// Create an offline room
    /// </summary>
    private void CreateOfflineRoom()
    {
        CreateRoom();
    }

    /// <summary>
    /// Just create a room based on the mode and params
    /// </summary>
    private void CreateRoom()
    {
        // Set for every room creation, including friends and offline rooms. A disconnect from now
        // on goes to tag handling instead of an instant reconnect.
        roomScenarios = FindRoomScenarios.CREATE_RANDOM_ROOM;
        // Creation needs the lobby when online. Otherwise this reconnects, and the lobby callback
        // runs the room search again.
        if (model.InLobby || PhotonNetwork.OfflineMode)
        {
            string fbUserId = model.FBUserId;
            // An empty name lets the Photon server assign one. Only a friends room created here
            // gets its own name.
            string roomName = "";
            if(GameModel.instance.IsPlayWithFriends && GameModel.instance.FromCreateFriendsRoom)
            {
                roomName = model.GetFriendsRoomName();
                // Raised with fromCreate true before the create request is sent.
                OnSetFriendsRoomName(roomName, true);
            }

            RoomOptions roomOptions = model.GetRoomOptions();
            PhotonNetwork.CreateRoom(roomName, roomOptions);
        }
        else{
            ConnectPhoton();
        }
    }

    /// <summary>
    /// Join a random room based on expected room prop
    /// </summary>
    private void JoinRandomRoom()
    {
        model.SetPlayerPropertiesForRoom();
        // Max players is passed as a byte, so a count above 255 wraps (256 becomes 0).
        PhotonNetwork.JoinRandomRoom(model.GetExpectedRoomProperties(), (byte)model.NumberOfPlayers);
    }

    /// <summary>
    /// Join a room by name
    /// </summary>
    /// <param name="roomName">in create flow passed as "" & in other scenarios passed as valid name</param>
    private void JoinRoomByName(string roomName)
    {
        model.SetPlayerPropertiesForRoom();
        PhotonNetwork.JoinRoom(roomName);
    }

    /// <summary>
    /// Reconnect and join room, this is used mainly by rejoin
    /// </summary>
    private void ReconnectAndJoinRoom()
    {
        // A name that is empty or only whitespace clears the saved "room_name" and hides loading
        // instead of connecting.
        if (model.CurrentRoomName.Trim().Length == 0)
        {
            Utils.DeletePlayerPrefs("room_name");
            Utils.ShowLoading(false);
        }
        else
        {
            ConnectPhoton();
        }
    }

    /// <summary>
    /// On failed to join a room, either rejoin, friends search, cancel, etc print proper err
    /// or if random room create a new room
    /// </summary>
    private void AfterJoinFailed()
    {
        // A failed private or rejoin attempt is final: the saved room name is cleared so it is not
        // retried. A failed random join falls back to creating a room.
        bool isFriendsOrRejoin = model.IsPrivateRoom || model.FromRejoinRoom;

        if (isFriendsOrRejoin)
        {
            Utils.ShowLoading(false);
            // IsPrivateRoom takes precedence when both flags are true.
            string msg = model.IsPrivateRoom ? "Error joining friends room. Try Again!" : "Last session expired! Try joining new room.";
            Utils.CreateMessageBox(true, msg, false);
            Utils.DeletePlayerPrefs("room_name");
        }
        else
        {
            CreateRoom();
        }

    }

    /// <summary>
    /// This is called only in race track..once atleast one player ack update the setting to properly sync all data
    /// </summary>
    /// <param name="userId">current acking player's userd id</param>
    private void UpdateAckRoomProperty(string userId, string property)
    {
        // The model is updated first, so playerTileTaskAckUserId already holds the new value when
        // listeners are notified.
        model.UpdateAckRoomProperty(userId, property);

        // Only "ackTileTask" notifies listeners. Other properties are just stored.
        if(property == "ackTileTask")
        {
            OnPlayerAckVariableChanged(model.playerTileTaskAckUserId, Config.AckScenario.TILE_TASK_COMPLETED);
        }
    }

    /// <summary>
    /// Reset the player acknowledge prop
    /// </summary>
    private void ResetAckRoomProperty()
    {
        // An empty string marks the tile-task ack as cleared.
        model.SetPhotonRoomProperty("ackTileTask", "");
    }

    /// <summary>
    /// some scenario we locally update the player ack, to prevent again entering 
    /// the aftr ack tile task complete thing scenario, we mark the userid as blank
    /// </summary>
    private void ResetPlayerAckUserId()
    {
        // Clears only the local copy. The room property is left as it is.
        model.playerTileTaskAckUserId = "";
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    #endregion
    #region CheckTime
    /// <summary>
    /// Only the master client writes the timer properties, so the room has one clock. Flags are "1"
    /// or "0" strings, and the start time is PhotonNetwork.Time as a string that readers must
    /// parse.
    /// </summary>
    private void StartPlayerTimer()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            model.SetPhotonRoomProperty("isTimerOn", "1");
            // Each new turn's timer starts with the moving flag cleared.
            model.SetPhotonRoomProperty("isPlayerMovingOnBoard", "0");
            model.SetPhotonRoomProperty("StartPlayerTime", PhotonNetwork.Time.ToString());
        }
    }

    private void StopPlayerTimer()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            model.SetPhotonRoomProperty("isTimerOn", "0");
        }
    }

    private void PauseTimerOnPlayerMove()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            model.SetPhotonRoomProperty("isPlayerMovingOnBoard", "1");
        }
    }
    #endregion

    #region RoomAckTimer

    private void StartRoomAckTimer(string ackScenario)
    {
        // Recorded on every client before the master check, so each pending wait can tell whether
        // its round is still current.
        lastAckScenario = ackScenario;
        if(PhotonNetwork.IsMasterClient)
        {
            model.SetPhotonRoomProperty("isRoomAckTimerOn", "1");
            model.SetPhotonRoomProperty("StartRoomAckTimer", PhotonNetwork.Time.ToString());
            model.SetPhotonRoomProperty("ackScenario", ackScenario);
        }
        else{
            // A non-master client checks after 1 second whether the room timer started. If not, it
            // calls this method again, which keeps polling or starts the timer once this client is
            // master.
            CoroutineWorker cr = Utils.CreateCoroutineWorker();
            cr.OnCoroutineCompleted += WaitAndCheckAckTimerActive;
            cr.objData = ackScenario;
            cr.StartWaitCoroutine(1f, false);
        }
    }

    

    private void WaitAndCheckAckTimerActive(object data)
    {
        // A newer ack round ends the watch of an older one, so a client that becomes master starts
        // the clock for the round under way.
        if (!PhotonNetwork.IsConnected || (string)data != lastAckScenario) return;
        object isRoomAckTimerOn = model.GetRoomProperty("isRoomAckTimerOn");
        // A missing property counts the same as "0".
        if (isRoomAckTimerOn == null || (string)isRoomAckTimerOn != "1")
            StartRoomAckTimer((string)data);
    }

    private void StopRoomAckTimer()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            model.SetPhotonRoomProperty("isRoomAckTimerOn", "0");
        }
    }
    #endregion

    void ResetModel()
    {
        // LEFT_ROOM is set before the disconnect so the "left_room" tag is kept and leads to the
        // main menu.
        roomScenarios = FindRoomScenarios.LEFT_ROOM;
        PhotonDisconnect("left_room");
        model.Reset();
    }
}
