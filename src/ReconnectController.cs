/*
 * Brings a player back into a running room after a drop. RejoinRoom either marks the client as
 * waiting for sync and opens the play scene with null data, or deletes the saved room name and
 * disconnects. While the client is waiting, the first sync message it accepts is deserialized from
 * XML and laid over BoardData, GameModel and each player. Accepted messages are a broadcast, or
 * one addressed to this user id. The flag then clears, so later messages are ignored. On the
 * master's call, a returning player is marked and handed the current turn, unless the game is
 * over.
 */
using System;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

public class ReconnectController : MonoBehaviour
{
    public static Action OnJoinRoom, OnStartPlayerTurnAfterReconnect;
    public static Action<Player, bool> OnSetPlayerConnected;
    public static Action<Player, int> OnCurrentPlayerJoinedRoom;
    public static Action<object> OnShowPlayScene;

    /// <summary>
    /// Set by RejoinRoom and cleared by the first sync that is applied. Both sync handlers check
    /// it, so sync data is applied at most once per rejoin.
    /// </summary>
    bool waitingForSync;

    void Awake()
    {
        UserProfileController.OnRejoinGameAfterLogin += ReconnectPlayerToRoom;
        BoardController.OnSyncReconnectingPlayers += SyncPlayersToGame;
        PhotonRPCController.OnReconnectPlayer += SyncCurrentPlayerToGame;
        RoomController.OnRejoinRoom += RejoinRoom;
        RoomController.OnOldPlayerReconnected += OldPlayerReconnected_MasterClient;
    }

    void OnDestroy()
    {
        UserProfileController.OnRejoinGameAfterLogin -= ReconnectPlayerToRoom;
        BoardController.OnSyncReconnectingPlayers -= SyncPlayersToGame;
        PhotonRPCController.OnReconnectPlayer -= SyncCurrentPlayerToGame;
        RoomController.OnRejoinRoom -= RejoinRoom;
        RoomController.OnOldPlayerReconnected -= OldPlayerReconnected_MasterClient;
    }

    /// <summary>
    /// Read from PlayerPrefs on every access rather than cached.
    /// </summary>
    string roomName
    {
        get
        {
            return PlayerPrefs.GetString("room_name");
        }
    }

    void ReconnectPlayerToRoom()
    {
        Utils.ShowLoading(true);
        OnJoinRoom();
    }

    void SetWaitingForSync(bool sync)
    {
        waitingForSync = sync;
    }

    // any player call this
    void SyncCurrentPlayerToGame(string syncData, int userId)
    {
        // Only the client whose user id matches the target applies this data, and only this path
        // restarts its turn flow through OnStartPlayerTurnAfterReconnect.
        if (waitingForSync && userId == UserProfileModel.instance.user_id)
        {
            SetSyncData(syncData);
            SetWaitingForSync(false);

            OnStartPlayerTurnAfterReconnect();
        }
    }

    void SyncPlayersToGame(string syncData)
    {
        //we dont need to reload anything if the player is already in play scene
        if (waitingForSync)
        {
            SetSyncData(syncData);
            SetWaitingForSync(false);
        }
    }

    void SetSyncData(string syncXML)
    {
        // The XML must deserialize into Config.SyncData; malformed text makes XmlSerializer throw
        // before any state is changed.
        Config.SyncData syncData = (Config.SyncData)new System.Xml.Serialization.XmlSerializer(typeof(Config.SyncData)).Deserialize(new System.IO.StringReader(syncXML));

        Config.BoardDetails boardDetails = syncData.boardDetails;
        List<Config.BoardTileDetails> boardTilesDetails = syncData.boardTileDetails;
        List<Config.PlayerDetails> playerDetails = syncData.playerDetails;

        BoardData boardData = BoardData.instance;
        boardData.CurrentPlayerTurn = boardDetails.currentTurn;
        boardData.deckDataStr = boardDetails.deckDataStr;
        boardData.isFirstTurnBattle = boardDetails.isFirstTurnBattle;
        boardData.isReroll = boardDetails.isReroll;

        GameModel gameModel = GameModel.instance;

        gameModel.FriendsRoomName = syncData.gameDetails.friendsRoomName;
        gameModel.FromCreateFriendsRoom = syncData.gameDetails.fromCreateFriendsRoom;
        gameModel.gameType = syncData.gameDetails.gameType;
        gameModel.isGameOn = syncData.gameDetails.isGameOn;
        gameModel.mode = syncData.gameDetails.mode;
        gameModel.roomType = syncData.gameDetails.roomType;
        gameModel.totalPlayers = syncData.gameDetails.totalPlayers;

        // The rejoiner missed the start: its board is set up as at the start, from the synced decks
        // and its own synced seat, and the synced details below are laid over it.
        gameModel.myPlayerColor = (Config.PlayerColor)playerDetails.Find(p => p.userId == UserProfileModel.instance.user_id).turnId;
        PhotonRPCController.OnStartGame(boardDetails.deckDataStr);

        int i = 0;
        foreach (GameObject tile in boardData.tiles)
        {
            BoardTile _tile = tile.GetComponent<BoardTile>();
            Config.BoardTileDetails _tileDetail = boardTilesDetails[i];

            i++;
        }

        i = 0;
        // Player details are matched to boardData.players by position, so the synced list must be
        // in the same order and at least as long.
        foreach (LorvoNex.Player player in boardData.players)
        {
            Config.PlayerDetails _playerDetails = playerDetails[i];
            player.currentTileIndex = _playerDetails.currentTileIndex;
            player.diceValue = _playerDetails.diceValue;
            player.isActive = _playerDetails.isActive;
            player.isAIPlayer = _playerDetails.isAIPlayer;
            player.isCompetingFTBattle = _playerDetails.isCompetingFTBattle;
            player.level = _playerDetails.level;
            // Adds the difference rather than assigning, so the count ends equal to the synced
            // value; for example, holding 300 with 250 synced adds -50.
            player.AddToMelsavoBucks(_playerDetails.melsavoBucks - player.melsavoBucks);
            player.myTurnId = _playerDetails.turnId;
            player.userId = _playerDetails.userId;
            player.username = _playerDetails.username;

            player.SetPlayerOnReconnect();
            // A player the others have marked out is off the board here too, as PlayerExitGame leaves it.
            if (!player.isActive)
                LorvoNex.Player.OnRemovePlayerFromTile(player.PlayerLevelObject.obj);

            if (player.userId == UserProfileModel.instance.user_id)
                gameModel.myPlayerColor = player.playerColor;

            i++;
        }
    }

    void OnApplicationQuit()
    {
    }

    void RejoinRoom(bool userExistsInRoom)
    {
        if (userExistsInRoom)
		{
            Utils.CreateMessageBox(false, "Connecting to last room...", true);
            SetWaitingForSync(true);
            // Null data tells ShowPlayScene that this is a rejoin, so it skips the start
            // acknowledgement and treats tile tasks as done.
            OnShowPlayScene(null);
        }
        else
        {
            // The server no longer has this user in the room, so the stored room_name entry is
            // removed before disconnecting.
            Utils.DeletePlayerPrefs("room_name");
            PhotonNetwork.Disconnect();
        }
    }

    void OldPlayerReconnected_MasterClient(Player newPlayer)
    {
        // A game already over takes no one back.
        if (BoardData.instance.IsGameOver())
            return;
        // Every client marks the returning player; the master passes on the current turn.
        OnSetPlayerConnected(newPlayer, false);
        OnCurrentPlayerJoinedRoom(newPlayer, BoardData.instance.CurrentPlayerTurn);
    }
}
