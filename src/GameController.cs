/*
 * Coordinates a match from lobby to play scene. Lobby choices are copied into GameModel, and the
 * play scene opens additively once all players have joined. A Photon acknowledgement handshake
 * then runs: each client starts a room timer and sends an ack for a named property. When the
 * master sees enough ack user ids, it stops the timer and either deals decks and broadcasts the
 * start, or asks for a winner check. On timeout the master blanks the pending property and
 * requests a resend; an incoming resend re-acks after two seconds.
 */
using DG.Tweening;
using Photon.Pun;
using Photon.Pun.UtilityScripts;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : GameHelper
{
	public delegate void CallStartGameRPC(object data);

	public static event CallStartGameRPC OnCallStartGameRPC;

	public delegate void SendAckRPC(string property);

	public static event SendAckRPC OnSendAckRPC;

	public static System.Action OnCheckForWinner;
	public static System.Action<string> OnCallResendAckRPC, OnStartRoomAckTimer;
	public static System.Action OnStopRoomAckTimer;

	private GameModel model;

	/// <summary>
	/// True once this client's tile task is done, or after a rejoin. ResendAckRPC re-sends the tile
	/// ack only while it is set, and BoardController's reset event clears it.
	/// </summary>
	private bool isTileTaskCompleted;

	/// <summary>
	/// Counts START_GAME ack checks since the play scene opened. It decides which player count is
	/// required, and ResendAckRPC resends the start ack only once it is above zero.
	/// </summary>
	private int cntAckStartCalled;
	void Awake()
	{
		// Every subscription here has a matching removal in OnDestroy; keep the two lists in step
		// so a destroyed controller is not left on static events.
		PlayerSelectionView.OnPlayerToggleClicked += SetNumberOfPlayers;
		ColorSelectionView.OnColorToggleClicked += SetMyPlayerColor;
		// One GameModeView event feeds three handlers, so mode, room type and game type are all
		// set from a single selection.
		GameModeView.OnSetGameMode += SetGameMode;
		GameModeView.OnSetGameMode += SetRoomType;
		GameModeView.OnSetGameMode += SetGameType;
		RoomController.OnFreezeMyPlayerColor += SetMyPlayerColor;
		RoomController.OnSetNumberOfPlayers += SetNumberOfPlayers;
		PhotonRPCController.OnAllPlayersJoinedRoom += WaitAndStartGame;
		PhotonController.OnSetFriendsRoomName += SetFriendsRoomName;
		PhotonControllerHelper.OnPlayerAckPropertyChanged += AfterPlayerAckPropertyChanged;
		PhotonController.OnPlayerAckVariableChanged += AfterPlayerAckPropertyChanged;
		PlayWithFriendsView.OnCreateFriendsRoom += SetFromCreateFriendsRoom;
		JoinRoomView.OnSetFriendsRoomName += SetFriendsRoomName;
		RoomController.OnSetFriendsRoomDetails += SetFriendsRoomDetails;
		BoardTile.OnTileTaskCompleted += TileTaskCompleted;
		LorvoNex.Player.OnPlayerTurnCompleted += TileTaskCompleted;
		BoardController.OnPlayerTurnCompleted += TileTaskCompleted;
		SkullAnimationController.OnRandomSkullLaughCompleted += TileTaskCompleted;
		Utils.OnExitPlayScene += ExitPlayScene;
		ReconnectController.OnShowPlayScene += ShowPlayScene;
		PhotonRPCController.OnResendAckRPC += WaitAndResendAckRPC;
		RoomAckTimer.OnTimeOut += ResolveGameHangScenario;
		BoardController.OnResetTileTaskCompleted += ResetTileTaskCompleted;

		model = GetComponent<GameModel>();
	}

	void OnDestroy()
	{
		PlayerSelectionView.OnPlayerToggleClicked -= SetNumberOfPlayers;
		ColorSelectionView.OnColorToggleClicked -= SetMyPlayerColor;
		GameModeView.OnSetGameMode -= SetGameMode;
		GameModeView.OnSetGameMode -= SetRoomType;
		GameModeView.OnSetGameMode -= SetGameType;
		RoomController.OnFreezeMyPlayerColor -= SetMyPlayerColor;
		RoomController.OnSetNumberOfPlayers -= SetNumberOfPlayers;
		PhotonRPCController.OnAllPlayersJoinedRoom -= WaitAndStartGame;
		PhotonController.OnSetFriendsRoomName -= SetFriendsRoomName;
		PhotonControllerHelper.OnPlayerAckPropertyChanged -= AfterPlayerAckPropertyChanged;
		PhotonController.OnPlayerAckVariableChanged -= AfterPlayerAckPropertyChanged;
		PlayWithFriendsView.OnCreateFriendsRoom -= SetFromCreateFriendsRoom;
		JoinRoomView.OnSetFriendsRoomName -= SetFriendsRoomName;
		RoomController.OnSetFriendsRoomDetails -= SetFriendsRoomDetails;
		BoardTile.OnTileTaskCompleted -= TileTaskCompleted;
		LorvoNex.Player.OnPlayerTurnCompleted -= TileTaskCompleted;
		BoardController.OnPlayerTurnCompleted -= TileTaskCompleted;
		SkullAnimationController.OnRandomSkullLaughCompleted -= TileTaskCompleted;
		Utils.OnExitPlayScene -= ExitPlayScene;
		ReconnectController.OnShowPlayScene -= ShowPlayScene;
		PhotonRPCController.OnResendAckRPC -= WaitAndResendAckRPC;
		RoomAckTimer.OnTimeOut -= ResolveGameHangScenario;
		BoardController.OnResetTileTaskCompleted -= ResetTileTaskCompleted;
	}

	void OnLevelWasLoaded(int level)
	{
		if (level == 2)
			SceneManager.SetActiveScene(SceneManager.GetSceneByName("play"));
	}


	void SetNumberOfPlayers(string objName, bool isGlobal)
	{
		// The object name is the player count as digits; for example "4" casts to NoOfPlayers
		// value 4, and a non-numeric name throws FormatException.
		Config.NoOfPlayers numOfPlayers = (Config.NoOfPlayers)(int.Parse(objName));

		model.SetNumberOfPlayers(numOfPlayers);
		model.SetGlobalMode(isGlobal);
	}

	void SetMyPlayerColor(string objName)
	{
		Config.PlayerColor playerColor = Config.Statics.GetColor(objName);

		model.SetMyPlayerColor(playerColor);
	}

	void SetGameMode(Config.GameMode mode)
	{
		model.SetGameMode(mode);
	}

	void SetRoomType(Config.GameMode mode)
	{
		model.SetRoomType(mode);
	}

	void SetGameType(Config.GameMode mode)
	{
		model.SetGameType(mode);
	}

	void SetFromCreateFriendsRoom()
	{
		model.FromCreateFriendsRoom = true;
	}

	void SetFriendsRoomName(string roomName, bool fromCreate)
	{
		model.FriendsRoomName = roomName;
		model.FromCreateFriendsRoom = fromCreate;
	}

	void SetFriendsRoomDetails()
	{
		// Reads the mode from the room's md custom property by enum member name. The room's
		// MaxPlayers is then passed as text through the same parse as the toggle name.
		string modeStr = PhotonNetwork.CurrentRoom.CustomProperties["md"].ToString();
		Config.GameMode mode = (Config.GameMode)System.Enum.Parse(typeof(Config.GameMode), modeStr);

		model.SetGlobalMode();
		SetGameMode(mode);
		SetRoomType(mode);
		SetGameType(mode);
		SetNumberOfPlayers(PhotonNetwork.CurrentRoom.MaxPlayers.ToString(), model.isGlobal);
	}

	void SetGameOn(bool isGameOn)
	{
		model.isGameOn = isGameOn;
	}

	void WaitAndStartGame()
	{
		// Guards against a second all-joined signal: only the first one hides the room, schedules
		// the play scene and marks the game as on.
		if (model.isGameOn)
		{
			return;
		}

		PhotonNetwork.CurrentRoom.IsVisible = false;

		CoroutineWorker worker = Utils.CreateCoroutineWorker();
		worker.OnCoroutineCompleted += ShowPlayScene;
		// Non-null data tells ShowPlayScene that this is a fresh start rather than a rejoin.
		worker.objData = true;
		worker.StartWaitCoroutine(1f);

		Utils.ShowLoading(true);

		SetGameOn(true);
        model.SetPhotonRoomProperty("isGameOn", "1");
    }

    void ShowPlayScene(object data)
	{
		model.IsUpdateRoomColorAllowed = false;
		cntAckStartCalled = 0;

		SceneManager.LoadScene("Play", LoadSceneMode.Additive);

		// Rejoining players wait for sync data instead of acknowledging the start. Until it comes they
		// have no tile task of the turn under way, so they answer its resent ack as done.
		if (data == null)
		{
			isTileTaskCompleted = true;
			return;
		}

		if (!UserProfileModel.instance.FromRejoinRoom)
		{
			CallAckRPC("playersAckUserId");
		}
	}


	/****************************************************
	* 	Rpc to start game
	****************************************************/

	void CallAckRPC(string property)
	{
		// The timer starts before the ack goes out, so an ack that never completes ends in
		// RoomAckTimer's timeout and ResolveGameHangScenario.
		OnStartRoomAckTimer(property);
		OnSendAckRPC(property);
	}

	void AfterPlayerAckPropertyChanged(object data, Config.AckScenario scenario)
	{
		// The check runs on every client before the master test because it increments
		// cntAckStartCalled, which keeps that counter moving on non-master clients too.
		bool successfulAck = CheckAllPlayersAckReceived(data, scenario);
		if (!PhotonNetwork.IsMasterClient || data == null)
		{
			return;
		}

		if (!successfulAck)
		{
			return;
		}

		OnStopRoomAckTimer();

		switch (scenario)
		{
			case Config.AckScenario.START_GAME:
				ManageStartGameAck();
				break;
			case Config.AckScenario.TILE_TASK_COMPLETED:
				ManageTileTaskCompletedAck();
				break;
		}
	}

	bool CheckAllPlayersAckReceived(object playerAckUserId, Config.AckScenario scenario)
	{
		// Counts comma-separated ids and skips empty entries; for example "12,7," gives 2 and null
		// gives 0.
		int playerAckCount = (playerAckUserId ?? "").ToString().Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries).Length;
		int requiredPlayers = model.NumberOfRealPlayers;
		// The room's PlayerCount is required online, and for the first two START_GAME checks
		// (counter 0 or 1). Offline tile-task checks and later start checks use
		// NumberOfRealPlayers instead.
		if ((scenario == Config.AckScenario.START_GAME && cntAckStartCalled <= 1) || !model.IsOffline)
			requiredPlayers = PhotonNetwork.CurrentRoom.PlayerCount;

		if (scenario == Config.AckScenario.START_GAME)
			cntAckStartCalled++;

		return playerAckCount == requiredPlayers;
	}

	void ManageStartGameAck()
	{
		CoroutineWorker worker = Utils.CreateCoroutineWorker();
		worker.OnCoroutineCompleted += StartGameAfterOneFrame;
		worker.objData = model.CreateRandomDecks();
		worker.StartWaitForFrameCoroutine();
	}

	void StartGameAfterOneFrame(object data)
	{
		OnCallStartGameRPC(data);
	}

	void ManageTileTaskCompletedAck()
	{
		OnCheckForWinner();
	}

	public void TileTaskCompleted()
	{
        // The ack is sent before the flag is set. ResendAckRPC also calls this method, so a resend
        // sends the ack again and keeps the flag set.
        CallAckRPC("ackTileTask");
		isTileTaskCompleted = true;
	}

	void ResetTileTaskCompleted()
	{
		isTileTaskCompleted = false;
	}

	void ExitPlayScene()
	{
		// Tweens are cleared and the time scale is restored to normal before unloading, so nothing
		// from the play scene keeps running or leaves time slowed or stopped.
		DOTween.ClearCachedTweens();
		DOTween.Clear(false);

		Time.timeScale = 1f;
		SceneManager.UnloadSceneAsync("Play");

		model.Reset();
	}

	void ResolveGameHangScenario()
	{
		// Every client drops its stored tile-task ack ids on timeout. Only the master reads which
		// property was pending, blanks it in the room and raises the resend request.
		PhotonModel.instance.playerTileTaskAckUserId = "";

		if (PhotonNetwork.IsMasterClient)
		{
            string ackScenario = PhotonNetwork.CurrentRoom.CustomProperties["ackScenario"].ToString();

            PhotonModel.instance.SetPhotonRoomProperty(ackScenario, "");
			OnCallResendAckRPC(ackScenario);
		}
	}

	void WaitAndResendAckRPC(string property)
	{
		CoroutineWorker worker = Utils.CreateCoroutineWorker();
		worker.OnCoroutineCompleted += ResendAckRPC;
		worker.objData = property;
		worker.StartWaitCoroutine(2f);
	}

	void ResendAckRPC(object data)
	{
		string property = data.ToString();

		switch (property)
		{
			case "playersAckUserId":
				// The start ack is resent only by clients that are not rejoining and have already
				// passed a START_GAME check.
				if (!UserProfileModel.instance.FromRejoinRoom && cntAckStartCalled > 0)
					CallAckRPC(property);
				break;

			case "ackTileTask":
				if (isTileTaskCompleted)
					TileTaskCompleted();
				break;

			default:
				break;
		}
	}
}
