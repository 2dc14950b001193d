/*
 * Serves as the board scene's event hub. A single instance subscribes in Awake to events from
 * tiles, dice, timers, reconnect, camera and Photon RPC handlers, and answers them by updating the
 * BoardData model and raising its own static events for other components. A game starts when the
 * start-game RPC delivers decks: SetBoardElements then sets up the players and begins the
 * first-turn battle, in which rolled values are reported rather than moving pieces until
 * ProcessTieBreak finds a single highest roller. Every turn start goes through RequestOwnership,
 * which after delays plays turn audio. Then either the turn switches locally (offline), or the
 * owning client, or the master for a disconnected player, requests dice ownership. Handlers read
 * model, which is assigned in Start, so they rely on no event arriving before Start runs.
 */
using System;
using System.Linq;
using LorvoNex;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Pun.UtilityScripts;
using UnityEngine;
using UnityEngine.UI;
using Config;
using Player = LorvoNex.Player;

public class BoardController : MonoBehaviour
{
    /// <summary>
    /// BoardData on this GameObject, fetched in Start; it holds the turn, mode and flag state
    /// shared by all handlers.
    /// </summary>
    private BoardData model;

    public static Action OnZoomPlayerCamera;
    public static Action OnCreateDice;
    public static Action OnResetDice;
    public static Action OnZoomOutCamera;
    public static Action OnSetSpecialDice;
    public static Action OnStartFTBattle;
    public static Action OnSetDiceGrounded;
    public static Action OnRequestOwnership;

    /// <summary>
    /// Delegate types for the events below; turn ids passed to subscribers are the values held in
    /// model.CurrentPlayerTurn.
    /// </summary>
    public delegate void ShowPlayerOptions(int currentTurnID, bool on, bool isReroll, bool isAutoPlay);
    public delegate void ActivatePlayers(string colors);
    public delegate void MovePlayer(int currentTurn);
    public delegate void PlayerOutOfFTBattle(int playerTurn);
    public delegate void SetSync(bool on);
    public delegate void ShowPlayerTurnUI(int currentTurn);
    public delegate void SetPlayerDiceValue(int turnId, int diceValue);
    public delegate void FTCompleted(int winnerTurn);
    public delegate void SetAIPlayer(GameMode mode);
    public delegate void SetMyPlayer(PlayerColor color);

    /// <summary>
    /// Set to the first instance whose Awake runs; later instances destroy themselves.
    /// </summary>
    public static BoardController instance;
    public static event ActivatePlayers OnActivatePlayers;
    public static event ShowPlayerOptions OnShowPlayerOptions;
    public static event MovePlayer OnMovePlayer;
    public static Action<string, Photon.Realtime.Player> OnSetPhotonPlayer;
    public static Action OnStartPlayerTimer;
    public static Action OnStopPlayerTimer;
    public static Action OnPausePlayerTimer;
    public static event PlayerOutOfFTBattle OnPlayerOutOfFTBattle;
    public static event SetSync OnSetSync;
    public static event ShowPlayerTurnUI OnShowPlayerTurnUI;
    public static Action OnEnableLeanTouch;
    public static Action<bool, string> OnDeclareWinner;
    public static Action<int, int, int> OnSendPlayerExitGameRPC;
    public static Action<int, bool> OnSetPlayerSameDiceValue;
    public static event SetPlayerDiceValue OnSetPlayerDiceValue;
    public static Action<float, float, int> OnUpdatePlayerTimer;
    public static Action OnSkullTalkStart;
    public static event FTCompleted OnFirstTurnBattleCompleted;
    public static Action<string> OnCallPassTurnRPC;
    public static Action<string> OnCallGameOverRPC;
    public static Action OnResetAckRoomProperty;
    public static Action<int> OnPlayerTurnTimeOut;
    public static Action<string> OnSyncReconnectingPlayers;
    public static Action<string, int> OnSendReconnectPlayerRPC;
    public static event SetAIPlayer OnSetAIPlayer;
    public static event SetMyPlayer OnSetMyPlayer;
    public static Action<int> OnJailMoveAtDiceZoomOut;
    public static Action OnPlayerTurnCompleted;
    public static Action OnResetTileTaskCompleted;

    public Text debugText;

    public static Action OnCreateDeck;
    public static Action<bool> OnShowHideUI;
    public static Action<bool> OnSetBorrowMoneyView;
    public static Action<int, int, bool> OnEndGame;
    public static Action OnPlaySceneLoaded;
    public static Action OnDistributeMelsavoBucks;

    /// <summary>
    /// COUNT counts instances that passed the singleton check, and myCNT keeps the number this one
    /// received, for example 1 for the first.
    /// </summary>
    public static int COUNT = 0;
    public int myCNT = 0;



    void Awake()
    {
        // A duplicate returns before subscribing anything. Its OnDestroy still runs, but removing
        // handlers it never added leaves the kept instance's subscriptions untouched, because
        // delegate removal matches the target object.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        instance = this;

        COUNT += 1;
        myCNT = COUNT;

        SetBoardTileEvents();

        SetDiceControllerEvents();

        SetGameControllerEvents();

        SetLoadHomeSceneEvents();

        SetPhotonRPCControllerEvents();

        SetPlayerEvents();

        SetPlayerMoveHelperEvents();

        SetPlayerTurnTimerEvents();

        SetReconnectControllerEvents();

        SetSkullAnimationControllerEvents();

        SetZoomCameraEvents();
    }


    /// <summary>
    /// Mirrors Awake with the same helpers and false, so each handler added there is removed here.
    /// </summary>
    void OnDestroy()
    {
        SetBoardTileEvents(false);

        SetDiceControllerEvents(false);

        SetGameControllerEvents(false);

        SetLoadHomeSceneEvents(false);

        SetPhotonRPCControllerEvents(false);

        SetPlayerEvents(false);

        SetPlayerMoveHelperEvents(false);

        SetPlayerTurnTimerEvents(false);

        SetReconnectControllerEvents(false);

        SetSkullAnimationControllerEvents(false);

        SetZoomCameraEvents(false);
    }
    /// <summary>
    /// Each Set...Events helper adds its handlers when awake is true and removes the same ones when
    /// false, keeping subscription and removal side by side.
    /// </summary>
    void SetBoardTileEvents(bool awake = true)
    {
        if (awake)
        {
            // ResetPlayerCamera is also attached to PlayerMoveHelper.OnResetCamera and is called
            // at the end of SetBoardElements.
            BoardTile.OnResetCamera += ResetPlayerCamera;
        }
        else
        {
            BoardTile.OnResetCamera -= ResetPlayerCamera;
        }
    }
    void SetDiceControllerEvents(bool awake = true)
    {
        if (awake)
        {
            DiceController.OnReRollDice += RestartPlayerTurn;
            // Dice becoming available is one of three triggers of StartFirstTurnBattle, along with
            // SetBoardElements and SkullTalkCompleted.
            DiceSwipeControl.OnDiceCreatedAndAvailable += StartFirstTurnBattle;
        }
        else
        {
            DiceController.OnReRollDice -= RestartPlayerTurn;
            DiceSwipeControl.OnDiceCreatedAndAvailable -= StartFirstTurnBattle;
        }
    }
    void SetGameControllerEvents(bool awake = true)
    {
        if (awake)
        {
            GameController.OnCheckForWinner += CheckForWinner;
        }
        else
        {
            GameController.OnCheckForWinner -= CheckForWinner;
        }
    }
    void SetLoadHomeSceneEvents(bool awake = true)
    {
        if (awake)
        {
            // The same handler serves both exit from the home-scene loader and Player
            // disconnection events.
            LoadHomeScene.OnPlayerExitGame += PlayerDisconnectedFromGame;
        }
        else
        {
            LoadHomeScene.OnPlayerExitGame -= PlayerDisconnectedFromGame;
        }
    }
    void SetPhotonRPCControllerEvents(bool awake = true)
    {
        if (awake)
        {
            PhotonRPCController.OnStartGame += SetBoardElements;
            PhotonRPCController.OnMoveDiceCollidersAway += WaitAndSetDiceGrounded;
            PhotonRPCController.OnDiceValueReceived += MoveDiceValue;
            PhotonRPCController.OnSwitchPlayerTurn += SwitchPlayerTurn;
            PhotonRPCController.OnDiceValueFromJailZoneRPC += MoveDiceValueForJailZone;
            PhotonRPCController.OnPassTurnToNextPlayer += PassTurnToNextPlayer;
            // After the master reports the first-turn winner in EndOfFTBattle, this callback
            // starts the real game.
            PhotonRPCController.ONFTCompleted += StartGameFromFTWinner;
            PhotonRPCController.OnGameOver += GameOver;
            PhotonRPCController.OnSetActivePlayersRoomProperty += SetActivePlayersRoomProperty;
            PhotonRPCController.OnReciveRPCMsg += RecivedMsg;
            PhotonRPCController.OnAllowMoveBoard += AllowPlayerToMoveBoard;
        }
        else
        {
            PhotonRPCController.OnStartGame -= SetBoardElements;
            PhotonRPCController.OnMoveDiceCollidersAway -= WaitAndSetDiceGrounded;
            PhotonRPCController.OnDiceValueReceived -= MoveDiceValue;
            PhotonRPCController.OnSwitchPlayerTurn -= SwitchPlayerTurn;
            PhotonRPCController.OnDiceValueFromJailZoneRPC -= MoveDiceValueForJailZone;
            PhotonRPCController.OnPassTurnToNextPlayer -= PassTurnToNextPlayer;
            PhotonRPCController.ONFTCompleted -= StartGameFromFTWinner;
            PhotonRPCController.OnGameOver -= GameOver;
            PhotonRPCController.OnSetActivePlayersRoomProperty -= SetActivePlayersRoomProperty;
            PhotonRPCController.OnReciveRPCMsg -= RecivedMsg;
            PhotonRPCController.OnAllowMoveBoard -= AllowPlayerToMoveBoard;
        }
    }
    void SetPlayerEvents(bool awake = true)
    {
        if (awake)
        {
            Player.OnPlayerDisconnectedFromGame += PlayerDisconnectedFromGame;
            Player.OnSendRPCToReconnectPlayer += SendRPCToReconnectPlayer;
            Player.OnCheckGameOver += CheckGameOver;
            Player.OnEndGame += EndGame;
        }
        else
        {
            Player.OnPlayerDisconnectedFromGame -= PlayerDisconnectedFromGame;
            Player.OnSendRPCToReconnectPlayer -= SendRPCToReconnectPlayer;
            Player.OnCheckGameOver -= CheckGameOver;
            Player.OnEndGame -= EndGame;
        }
    }
    void SetPlayerMoveHelperEvents(bool awake = true)
    {
        if (awake)
        {
            PlayerMoveHelper.OnResetCamera += ResetPlayerCamera;
        }
        else
        {
            PlayerMoveHelper.OnResetCamera -= ResetPlayerCamera;
        }
    }
    void SetPlayerTurnTimerEvents(bool awake = true)
    {
        if (awake)
        {
            PlayerTurnTimer.OnUpdatePlayerTimer += UpdatePlayerTimer;
            PlayerTurnTimer.OnTimeOut += PlayerTurnTimeOut;
        }
        else
        {
            PlayerTurnTimer.OnUpdatePlayerTimer -= UpdatePlayerTimer;
            PlayerTurnTimer.OnTimeOut -= PlayerTurnTimeOut;
        }
    }
    void SetReconnectControllerEvents(bool awake = true)
    {
        if (awake)
        {
            ReconnectController.OnStartPlayerTurnAfterReconnect += StartPlayerTurnAfterReconnect;
        }
        else
        {
            ReconnectController.OnStartPlayerTurnAfterReconnect -= StartPlayerTurnAfterReconnect;
        }
    }
    void SetSkullAnimationControllerEvents(bool awake = true)
    {
        if (awake)
        {
            SkullAnimationController.OnSkullTalkCompleted += SkullTalkCompleted;
        }
        else
        {
            SkullAnimationController.OnSkullTalkCompleted -= SkullTalkCompleted;
        }
    }
    void SetZoomCameraEvents(bool awake = true)
    {
        if (awake)
        {
            CameraController.OnPlaySceneLoaded += PlayerEnteredBoardRoom;
            CameraController.OnStartCameraAnimation += SetDiceSyncOn;
            // Both handlers run on each dice zoom out, in the order added: touch is enabled first,
            // then the jail move is checked.
            ZoomCamera.OnDiceZoomOut += EnableLeanTouch;
            ZoomCamera.OnDiceZoomOut += JailMoveAtDiceZoomOut;
        }
        else
        {
            CameraController.OnPlaySceneLoaded -= PlayerEnteredBoardRoom;
            CameraController.OnStartCameraAnimation -= SetDiceSyncOn;
            ZoomCamera.OnDiceZoomOut -= EnableLeanTouch;
            ZoomCamera.OnDiceZoomOut -= JailMoveAtDiceZoomOut;
        }
    }

    void Start()
    {
        model = GetComponent<BoardData>();
    }

    void Update()
    {

    }

    /// <summary>
    /// Decks are stored in the model before OnCreateDeck is raised. The first-turn battle begins
    /// only after players are activated, given their colors and AI setup, and bound to Photon
    /// players.
    /// </summary>
    void SetBoardElements(object decks)
    {
        Utils.ShowLoading(false);
        model.SetDecks(decks);

        OnCreateDeck();

        OnPlaySceneLoaded();

        OnActivatePlayers(model.ColorsInRoom);

        OnSetMyPlayer(model.MyPlayerColor);

        OnDistributeMelsavoBucks();

        OnSetAIPlayer(model.Mode);

        OnSetBorrowMoneyView(model.isTeamPlay);

        SetAllPlayerUserDetails();

        StartFirstTurnBattle();

        ResetPlayerCamera();
    }

    void SkullTalkCompleted()
    {
        // The room name goes to player prefs only when online with reconnect enabled.
        if (!model.IsOfflineMode && Statics.IsReconnectOn)
        {
            Utils.SetPlayerPrefs("room_name", PhotonNetwork.CurrentRoom.Name);
        }

        StartFirstTurnBattle();
    }

    /// <summary>
    /// Binds each Photon player to a board color read from its "color" custom property, in
    /// PlayerList order. If a color repeats, this client disconnects and stops, so players listed
    /// before the repeat have already been announced. With colors A, B, A, the first two are
    /// announced and the loop ends at the third.
    /// </summary>
    void SetAllPlayerUserDetails()
    {
        List<string> PlayersSetList = new List<string>();
        for (int i = 0; i < PhotonNetwork.PlayerList.Length; i++)
        {
            string playerColor = PhotonNetwork.PlayerList[i].CustomProperties["color"].ToString();

            if (PlayersSetList.Contains(playerColor))
            {
                PhotonNetwork.Disconnect();
                break;
            }

            PlayersSetList.Add(playerColor);
            OnSetPhotonPlayer(playerColor, PhotonNetwork.PlayerList[i]);
        }
    }

    /// <summary>
    /// A rejoining client skips the intro talk and dice creation; a new one starts both.
    /// </summary>
    void PlayerEnteredBoardRoom(bool isRejoin)
    {
        if (!isRejoin)
        {
            OnSkullTalkStart();
            OnCreateDice();
        }
    }

    void StartFirstTurnBattle()
    {
        // model.AllowFTBattle gates each of the three triggers that reach this method.
        if (!model.AllowFTBattle())
            return;

        OnStartFTBattle();
        // While this flag is set, MovePlayerTurn reports a roll as a completed turn instead of
        // moving the player.
        model.isFirstTurnBattle = true;
        model.SetFirstPlayerTurn();

        RequestOwnership();
    }

    void ShowStartTileParticle()
    {
        Utils.PlaySound("Appearance");
        Utils.PlayParticleFx("Appear");
    }

    void TriggerFirstTurnLogic(object data)
    {

    }
    /// <summary>
    /// Reached from EndOfFTBattle when Statics.ifRestartFirstTurn is set; RequestOwnership is
    /// called here whether or not StartFirstTurnBattle proceeded.
    /// </summary>
    void RestartFirstTurnBattle()
    {
        StartFirstTurnBattle();
        RequestOwnership();
    }

    /// <summary>
    /// This only schedules CallTurnAudio one second later through Unity's Invoke by method name, so
    /// renaming CallTurnAudio or OnTurnAudioComplete breaks the chain without a compile error.
    /// </summary>
    void RequestOwnership()
    {
        Debug.Log("RequestOwnership================");
        Debug.Log("model.CurrentPlayerTurn===" + model.CurrentPlayerTurn);
        Invoke("CallTurnAudio", 1.0f);
    }

    void CallTurnAudio()
    {
        // The skull controller gets the turn number minus one, so turn 3 passes 2. Its callback
        // adds a half-second wait, so a turn starts about 1.5 seconds plus the audio length after
        // RequestOwnership.
        SkullAnimationController.instance.PlayTurnAudio(model.CurrentPlayerTurn - 1, () =>
        {
            Invoke("OnTurnAudioComplete", 0.5f);
        });
    }

    void OnTurnAudioComplete()
    {
        // Offline, the turn switches at once without the dice ownership step.
        if (model.IsOfflineMode)
        {
            SwitchPlayerTurn(model.CurrentPlayerTurn);
            return;
        }

        bool isPlayerTurn = model.IsMyUserTurn;
        bool isPlayerDisconnected = model.IsCurrentPlayerDisconnected;

        // Online, the client whose turn it is asks for dice ownership. For a disconnected current
        // player the master client asks instead and shows the turn message, and every other client
        // just shows the message.
        if (isPlayerTurn || (isPlayerDisconnected && PhotonNetwork.IsMasterClient))
        {
            if (!isPlayerTurn)
            {
                model.ShowPlayerMsg();
            }

            // DiceSwipeControl's static counter and status are reset before OnRequestOwnership is
            // raised, so the ownership step begins from WAITING.
            DiceSwipeControl.count = 0;
            DiceSwipeControl.ownershipStatus = DiceSwipeControl.OwnershipStatus.WAITING;
            OnRequestOwnership();
        }
        else
        {
            // show text panel when moved board by black card and on turn start.
            model.ShowPlayerMsg();
        }
    }

    /// <summary>
    /// Starts the given turn on this client: the model's turn is set, dice are reset and touch is
    /// enabled. Options are shown with IsMyUserOrAITurn as the on flag plus the reroll and autoplay
    /// flags, then the turn UI appears and the timer starts.
    /// </summary>
    void SwitchPlayerTurn(int currentTurn)
    {
        model.CurrentPlayerTurn = currentTurn;
        OnResetDice();
        OnEnableLeanTouch();

        OnShowPlayerOptions(model.CurrentPlayerTurn, model.IsMyUserOrAITurn, model.isReroll, model.IsAutoPlay);
        OnShowPlayerTurnUI(model.CurrentPlayerTurn);
        OnStartPlayerTimer();
    }

    void RestartPlayerTurn()
    {
        // isReroll stays true until PassTurnToNextPlayer clears it, so the restarted turn's
        // options carry the reroll flag.
        model.isReroll = true;
        SwitchPlayerTurn(model.CurrentPlayerTurn);
    }

    /// <summary>
    /// syncData is forwarded to reconnecting-player sync, and ProcessTieBreak calls this with none.
    /// Once model.IsFirstTurnOver is true, the call goes to tie processing instead of advancing the
    /// turn.
    /// </summary>
    void PassTurnToNextPlayer(string syncData = null)
    {
        OnResetTileTaskCompleted();
        OnSyncReconnectingPlayers(syncData);
        if (model.IsFirstTurnOver)
        {
            WaitAndProcessTie();
            return;
        }

        // The UI is hidden, the timer stopped and the reroll flag cleared before the model picks
        // the next player and the new turn is requested.
        OnShowHideUI(false);
        OnStopPlayerTimer();
        model.isReroll = false;
        model.SetNextPlayerTurn();
        RequestOwnership();
    }

    void StartPlayerTurnAfterReconnect()
    {
        RequestOwnership();
    }

    void RecivedMsg(string msg)
    {
        Utils.CreateStatusMessage(msg);
    }
    /// <summary>
    /// Entry point for each received die value: the model takes the sender's turn, and the value
    /// goes to the debug text and to subscribers. MovePlayerTurn then chooses between moving and
    /// first-turn reporting.
    /// </summary>
    void MoveDiceValue(int currentPlayerTurn, int diceValue)
    {
        model.CurrentPlayerTurn = currentPlayerTurn;
        debugText.text = diceValue.ToString();

        OnSetPlayerDiceValue(model.CurrentPlayerTurn, diceValue);
        MovePlayerTurn();
    }

    /// <summary>
    /// Clearing isDiceWithCardValue lets JailMoveAtDiceZoomOut raise its event on the next dice
    /// zoom out.
    /// </summary>
    void MoveDiceValueForJailZone(int turnId, bool sameDice)
    {
        model.isDiceWithCardValue = false;
        OnSetPlayerSameDiceValue(model.CurrentPlayerTurn, sameDice);
        OnSetSync(false);
        OnZoomOutCamera();
    }

    void MovePlayerTurn()
    {
        if (!model.isFirstTurnBattle)
        {
            OnMovePlayer(model.CurrentPlayerTurn);
        }
        else
        {
            OnPlayerTurnCompleted();
        }
    }

    void WaitAndProcessTie()
    {
        // A coroutine worker waits one second before ProcessTieBreak runs.
        CoroutineWorker worker = Utils.CreateCoroutineWorker();
        worker.OnCoroutineCompleted += ProcessTieBreak;
        worker.StartWaitCoroutine(1.0f);
    }

    /// <summary>
    /// Sorts the battle's players by dice value, highest first, and collects all who share the top
    /// value. With values 5, 5 and 2, the player with 2 leaves the battle, both 5s have their value
    /// reset to 0, and the turn is set to -1 and passed again. With 6, 4 and 3, the player with 6
    /// wins outright.
    /// </summary>
    void ProcessTieBreak(object data)
    {
        List<Player> playersInFTBattle = model.GetPlayersInFTBattle();
        playersInFTBattle = playersInFTBattle.OrderByDescending(x => x.diceValue).ToList();

        int highestDiceValue = playersInFTBattle[0].diceValue;

        List<Player> winnersInFTBattle = playersInFTBattle.FindAll(x => x.diceValue == highestDiceValue);

        string tiePlayers = "";
        if (winnersInFTBattle.Count > 1)
        {
            foreach (Player player in playersInFTBattle)
            {
                if (!winnersInFTBattle.Contains(player))
                {
                    OnPlayerOutOfFTBattle(player.myTurnId);
                }
                else
                {
                    // Builds the tied turn ids for the debug text, such as "1,3," with a trailing
                    // comma.
                    tiePlayers += player.myTurnId.ToString() + ",";
                    OnSetPlayerDiceValue(player.myTurnId, 0);
                }
            }
            debugText.text = "Tie between players : " + tiePlayers;
            model.CurrentPlayerTurn = -1;
            PassTurnToNextPlayer();
        }
        else
        {
            EndOfFTBattle(playersInFTBattle[0].myTurnId);
        }
    }


    /// <summary>
    /// Only the master client raises OnFirstTurnBattleCompleted, so only one client reports the
    /// winner; the restart flag sends the client back into the battle instead.
    /// </summary>
    void EndOfFTBattle(int winnerTurnId)
    {
        debugText.text = "Winner of first Turn : " + winnerTurnId;
        OnEnableLeanTouch();
        if (Statics.ifRestartFirstTurn)
        {
            RestartFirstTurnBattle();
        }
        else
        {
            if (PhotonNetwork.IsMasterClient)
            {
                OnFirstTurnBattleCompleted(winnerTurnId);
            }
        }
    }

    void StartGameFromFTWinner(int winnerTurn)
    {
        // Clearing the first-turn flag makes later dice values move players; the winner's turn is
        // then requested like any other.
        model.isFirstTurnBattle = false;

        model.CurrentPlayerTurn = winnerTurn;
        debugText.text = "Starting Game. Turn of player : " + winnerTurn;
        RequestOwnership();
        ShowStartTileParticle();
        OnSetSpecialDice();
    }

    void SetDiceSyncOn()
    {
        OnSetSync(true);
    }

    /// <summary>
    /// Compares against GameModel's color rather than the BoardData model.
    /// </summary>
    public bool isMyPlayer(PlayerColor color)
    {
        if (color == GameModel.instance.myPlayerColor)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only the client rolling for its own turn, or one in autoplay, schedules grounding after a
    /// one-second wait.
    /// </summary>
    void WaitAndSetDiceGrounded()
    {
        if (!model.IsMyUserTurn && !model.IsAutoPlay)
            return;

        CoroutineWorker worker = Utils.CreateCoroutineWorker();
        worker.OnCoroutineCompleted += SetDiceGrounded;
        worker.StartWaitCoroutine(1.0f);
    }

    void SetDiceGrounded(object objData)
    {
        OnSetDiceGrounded();
    }

    /// <summary>
    /// EXIT_GAME sends the current turn as the last value. PERMANENT_DISCONNECTED is sent only by
    /// the master and passes the dropped player's own turn. Other scenarios do nothing.
    /// </summary>
    void PlayerDisconnectedFromGame(int userId, int eleminatedPlayerTurnId, PlayerDisconnectionScenarios scenario)
    {
        switch (scenario)
        {
            case PlayerDisconnectionScenarios.EXIT_GAME:
                OnSendPlayerExitGameRPC(userId, eleminatedPlayerTurnId, model.CurrentPlayerTurn);
                break;

            case PlayerDisconnectionScenarios.PERMANENT_DISCONNECTED:
                if (PhotonNetwork.IsMasterClient)
                {
                    OnSendPlayerExitGameRPC(userId, eleminatedPlayerTurnId, eleminatedPlayerTurnId);
                }
                break;
        }
    }

    void SetActivePlayersRoomProperty()
    {
        // Only the master writes the active player list to the room properties.
        if (PhotonNetwork.IsMasterClient)
        {
            PhotonModel.instance.SetActivePlayersRoomProperty(model.GetActivePlayersList());
        }
    }

    void UpdatePlayerTimer(float timeRemaining, float totalTime)
    {
        OnUpdatePlayerTimer(timeRemaining, totalTime, model.CurrentPlayerTurn);
    }

    /// <summary>
    /// Runs after a turn. A finished game sends the game-over RPC with an empty message, which
    /// GameOver replaces with its default text. Otherwise the model's sync data goes with the
    /// pass-turn RPC after the acknowledgement property is reset.
    /// </summary>
    void CheckForWinner()
    {
        if (model.IsGameOver())
        {
            OnCallGameOverRPC("");
            return;
        }

        string syncData = model.GetSyncData();
        OnResetAckRoomProperty();
        OnCallPassTurnRPC(syncData);
    }

    void CheckGameOver(string message)
    {
        if (model.IsGameOver())
        {
            OnCallGameOverRPC(message);
        }
    }

    void SendRPCToReconnectPlayer(int userId)
    {
        string syncData = model.GetSyncData();
        OnSendReconnectPlayerRPC(syncData, userId);
    }

    void GameOver(string message)
    {
        // Empty or whitespace-only messages get the default text.
        if (message.Trim().Length == 0)
        {
            message = "Opponent left room";
        }
        OnDeclareWinner(true, message);
    }

    void PlayerTurnTimeOut()
    {
        OnPlayerTurnTimeOut(model.CurrentPlayerTurn);
    }

    void EnableLeanTouch()
    {
        OnEnableLeanTouch();
    }

    void AllowPlayerToMoveBoard(bool isDiceWithCardValue)
    {
        // JailMoveAtDiceZoomOut reads this flag and raises its event only when it is false.
        model.isDiceWithCardValue = isDiceWithCardValue;
        OnSetSync(false);
        OnZoomOutCamera();
    }

    void JailMoveAtDiceZoomOut()
    {
        if (!model.isDiceWithCardValue)
        {
            OnJailMoveAtDiceZoomOut(model.CurrentPlayerTurn);
        }
    }

    void EndGame(int turnId, int teamId, bool isTeamPlay)
    {
        OnEndGame(turnId, teamId, isTeamPlay);
    }
    /// <summary>
    /// Puts the player camera back to a 70 degree field of view and depth -2, disabled.
    /// </summary>
    public void ResetPlayerCamera()
    {
        model.playerCamera.fieldOfView = 70f;
        model.playerCamera.depth = -2f;
        model.playerCamera.enabled = false;
    }
}
