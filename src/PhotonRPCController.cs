/*
 * Connects game components to Photon RPCs in both directions. In Awake, SetEvents hooks one Send
 * method to each static request event of other classes. Each Send method packs its arguments and
 * calls its matching RPC by name on RpcTarget.All, so the sending client runs it as well. Each
 * [PunRPC] method then raises one of the static events declared at the top of the class, and a few
 * also raise OnSetActivePlayersRoomProperty afterwards. Separately, Update lets the master client
 * send AllPlayersJoinedRoomRPC once per room, with isAllPlayersJoinedSent as the guard shared with
 * RoomController's request.
 */
using System;
using Photon.Pun;
using UnityEngine;
using Config;

/// <summary>
/// The RPC hub. Requests raised as static events anywhere in the game go out as RPCs to the whole
/// room (the sender included), and each RPC received is raised again as a static event on every
/// client. The master client also starts the game once every seat is taken.
/// </summary>
public class PhotonRPCController : MonoBehaviourPun
{
    #region Events raised on receipt

    /// <summary>
    /// These are raised with ?.Invoke on receipt, so an RPC that arrives while an event has no
    /// subscriber is dropped without error on that client.
    /// </summary>
    public static Action OnAllPlayersJoinedRoom;
    public static Action<string, string> OnUpdateAckRoomProperty;
    public static Action<string> OnResendAckRPC;
    public static Action<object> OnStartGame;
    /// <summary>
    /// The RPC carries the camera animation as an int, and RollDiceMsgRPC casts it back to this
    /// enum before raising the event.
    /// </summary>
    public static Action<Config.CameraAnimations> OnSendRollDiceMsg;
    public static Action OnMoveDiceCollidersAway;
    public static Action<int, int> OnDiceValueReceived;
    public static Action<int> OnSwitchPlayerTurn;
    public static Action<int, bool> OnDiceValueFromJailZoneRPC;
    public static Action<string> OnPassTurnToNextPlayer;
    public static Action<int> ONFTCompleted;
    public static Action<string> OnGameOver;
    public static Action OnSetActivePlayersRoomProperty;
    public static Action<string> OnReciveRPCMsg;
    public static Action<bool> OnAllowMoveBoard;
    public static Action<string, int> OnReconnectPlayer;
    public static Action<string, string, string> OnChatMessageReceived;
    public static Action<string> OnShuffleDeckRPCReceived;
    public static Action<bool> OnHoldGOJCardRPCReceived;
    public static Action<string> OnReleaseJailOptionReceived;
    public static Action<bool> OnUseGOJCardRPCReceived;
    public static Action<int> OnCancelBuyBase;
    public static Action<int, int> OnMelsavoBucksRPCReceived;
    public static Action<int, bool> OnGOJCardPlayed;
    public static Action<int, int, int, string> OnPlayerExitGame;
    public static Action<int, int> OnBuyBaseRPCReceived;
    public static Action<int, int, int, string> OnPlayerEliminated;
    public static Action<int, int, bool> OnAttackTeamPlayerRPCReceived;
    public static Action<AttackInfo> OnUseRealBucksRPCReceived;
    public static Action<int, int> OnBorrowMoneyRPCReceived;
    public static Action<int, int, int> OnLendMoneyRPCReceived;

    #endregion

    /// <summary>
    /// PlayerExitGameRPC passes this fixed text to OnPlayerExitGame, so the exit message is
    /// supplied by each receiver rather than sent over the network.
    /// </summary>
    const string PLAYER_LEFT_MESSAGE = "Player left the game";

    /// <summary>
    /// Keeps the master from sending AllPlayersJoinedRoomRPC again on later frames.
    /// SendAllPlayersJoinedRoom sets it on either path, and only Update clears it, when the client
    /// is no longer in a room.
    /// </summary>
    bool isAllPlayersJoinedSent;

    #region Unity Methods

    void Awake()
    {
        // Subscriptions last from Awake to OnDestroy, not OnEnable to OnDisable, so requests are
        // still forwarded while this component is disabled.
        SetEvents(true);
    }

    void OnDestroy()
    {
        SetEvents(false);
    }

    /// <summary>
    /// True adds every handler and false removes them. The two lists must stay matched pair for
    /// pair: a handler left off the removal list keeps a static event pointing at this destroyed
    /// component.
    /// </summary>
    void SetEvents(bool awake)
    {
        if (awake)
        {
            // RoomController can request the start directly; that path also sets
            // isAllPlayersJoinedSent, so Update will not send it a second time.
            RoomController.OnStartGlobalRoomGame += SendAllPlayersJoinedRoom;
            GameController.OnSendAckRPC += SendAck;
            GameController.OnCallStartGameRPC += SendStartGame;
            GameController.OnCallResendAckRPC += SendResendAck;
            BoardController.OnCallPassTurnRPC += SendPassTurn;
            BoardController.OnCallGameOverRPC += SendGameOver;
            BoardController.OnFirstTurnBattleCompleted += SendFTCompleted;
            BoardController.OnSendPlayerExitGameRPC += SendPlayerExitGame;
            BoardController.OnSendReconnectPlayerRPC += SendReconnectPlayer;
            ChatPUN.OnSendChatMessageRPC += SendChatMessage;
            LorvoNex.RollDiceView.OnSendGOJCardPlayedRPC += SendGOJCardPlayed;
            LorvoNex.Player.OnSendPlayerEliminatedRPC += SendPlayerEliminated;
            SelectCardView.OnCallShuffleDeckRPC += SendShuffleDeck;
            HoldGOJCardView.OnCallHoldGOJCardRPC += SendHoldGOJCard;
            UseGOJCardView.OnCallUseGOJCardRPC += SendUseGOJCard;
            ReleaseFromJailView.OnCallReleaseJailOptionRPC += SendReleaseJailOption;
            BuyBaseView.OnCallBuyBaseRPC += SendBuyBase;
            BuyBaseView.OnCallCancelBuyBaseRPC += SendCancelBuyBase;
            AttackTeamPlayerView.OnCallAttackTeamPlayerRPC += SendAttackTeamPlayer;
            RealWalletView.OnCallRealBucksUsageRPC += SendRealBucksUsage;
            LendMoneyView.OnCallLendMoneyRPC += SendLendMoney;
            BorrowMoneyController.OnCallBorrowMoneyRPC += SendBorrowMoney;
            Utils.OnSendMsgToAllPlayer += SendStatusMsg;
            DiceController.OnCallRollDiceMsgRPC += SendRollDiceMsg;
            DiceController.OnCallSwitchPlayerTurnRPC += SendSwitchPlayerTurn;
            DiceController.OnCallMoveDiceCollidersAwayRPC += SendMoveDiceCollidersAway;
            DiceController.OnCallDiceValueRPC += SendDiceValue;
            DiceController.OnCallDiceValueFromJailZoneRPC += SendDiceValueFromJailZone;
            DiceController.OnCallAllowMoveBoardRPC += SendAllowMoveBoard;
        }
        else
        {
            RoomController.OnStartGlobalRoomGame -= SendAllPlayersJoinedRoom;
            GameController.OnSendAckRPC -= SendAck;
            GameController.OnCallStartGameRPC -= SendStartGame;
            GameController.OnCallResendAckRPC -= SendResendAck;
            BoardController.OnCallPassTurnRPC -= SendPassTurn;
            BoardController.OnCallGameOverRPC -= SendGameOver;
            BoardController.OnFirstTurnBattleCompleted -= SendFTCompleted;
            BoardController.OnSendPlayerExitGameRPC -= SendPlayerExitGame;
            BoardController.OnSendReconnectPlayerRPC -= SendReconnectPlayer;
            ChatPUN.OnSendChatMessageRPC -= SendChatMessage;
            LorvoNex.RollDiceView.OnSendGOJCardPlayedRPC -= SendGOJCardPlayed;
            LorvoNex.Player.OnSendPlayerEliminatedRPC -= SendPlayerEliminated;
            SelectCardView.OnCallShuffleDeckRPC -= SendShuffleDeck;
            HoldGOJCardView.OnCallHoldGOJCardRPC -= SendHoldGOJCard;
            UseGOJCardView.OnCallUseGOJCardRPC -= SendUseGOJCard;
            ReleaseFromJailView.OnCallReleaseJailOptionRPC -= SendReleaseJailOption;
            BuyBaseView.OnCallBuyBaseRPC -= SendBuyBase;
            BuyBaseView.OnCallCancelBuyBaseRPC -= SendCancelBuyBase;
            AttackTeamPlayerView.OnCallAttackTeamPlayerRPC -= SendAttackTeamPlayer;
            RealWalletView.OnCallRealBucksUsageRPC -= SendRealBucksUsage;
            LendMoneyView.OnCallLendMoneyRPC -= SendLendMoney;
            BorrowMoneyController.OnCallBorrowMoneyRPC -= SendBorrowMoney;
            Utils.OnSendMsgToAllPlayer -= SendStatusMsg;
            DiceController.OnCallRollDiceMsgRPC -= SendRollDiceMsg;
            DiceController.OnCallSwitchPlayerTurnRPC -= SendSwitchPlayerTurn;
            DiceController.OnCallMoveDiceCollidersAwayRPC -= SendMoveDiceCollidersAway;
            DiceController.OnCallDiceValueRPC -= SendDiceValue;
            DiceController.OnCallDiceValueFromJailZoneRPC -= SendDiceValueFromJailZone;
            DiceController.OnCallAllowMoveBoardRPC -= SendAllowMoveBoard;
        }
    }

    /// <summary>
    /// The master client starts the game once the room is full and every seat has its colour. It
    /// is sent once per room; a game already on (or a rejoin) never starts again.
    /// </summary>
    void Update()
    {
        if (!PhotonNetwork.InRoom)
        {
            // Resetting here lets the next room this client joins, possibly as master, send its
            // own start.
            isAllPlayersJoinedSent = false;
            return;
        }

        // Only the master sends the start, and a game already running on this client blocks it.
        if (isAllPlayersJoinedSent || !PhotonNetwork.IsMasterClient || GameModel.instance.isGameOn)
            return;

        // string.Equals(object) is true only for a string "1", so a missing key (null) or a
        // non-string value does not count as a running game.
        if ("1".Equals(PhotonNetwork.CurrentRoom.CustomProperties["isGameOn"]))
            return;

        // Both checks repeat each frame until they pass together. For example, a full room where
        // one player has not picked a colour yet waits until that player's "color" property
        // arrives.
        if (PhotonModel.instance.AllPlayersJoined() && AllColorsSelected())
            SendAllPlayersJoinedRoom();
    }

    /// <summary>
    /// A player with no "color" key, or with a colour whose text is empty, makes this false. With
    /// no players in the list the loop never runs and the result is true.
    /// </summary>
    bool AllColorsSelected()
    {
        foreach (Photon.Realtime.Player p in PhotonNetwork.PlayerList)
        {
            object color = p.CustomProperties["color"];
            if (color == null || color.ToString().Length == 0)
                return false;
        }
        return true;
    }

    #endregion

    void Send(string methodName, params object[] args)
    {
        // The RPC is addressed by its method name, and the args are sent positionally. The count,
        // order and types of args must match the parameters of the [PunRPC] method with that name,
        // or the receiver cannot dispatch it.
        photonView.RPC(methodName, RpcTarget.All, args);
    }

    #region Senders

    void SendAllPlayersJoinedRoom()
    {
        // The flag is set before the RPC goes out, so a second request in the same frame from
        // RoomController or Update is blocked even before the RPC returns to this client.
        isAllPlayersJoinedSent = true;
        Send("AllPlayersJoinedRoomRPC");
    }

    void SendAck(string property)
    {
        // The user id is converted to text because AckRPC declares both its parameters as strings.
        Send("AckRPC", UserProfileModel.instance.user_id.ToString(), property);
    }

    void SendStartGame(object decks)
    {
        // The decks value is sent as its ToString text, so receivers get a string in OnStartGame,
        // not the object that was passed in.
        Send("StartGameRPC", decks.ToString());
    }

    void SendResendAck(string property) { Send("ResendAckRPC", property); }

    void SendPassTurn(string syncData) { Send("PassTurnRPC", syncData); }

    void SendGameOver(string message) { Send("GameOverRPC", message); }

    void SendFTCompleted(int winnerTurn) { Send("FTCompletedRPC", winnerTurn); }

    void SendPlayerExitGame(int userId, int exitingTurnId, int currentTurnId)
    {
        Send("PlayerExitGameRPC", userId, exitingTurnId, currentTurnId);
    }

    void SendReconnectPlayer(string syncData, int userId) { Send("ReconnectPlayerRPC", syncData, userId); }

    void SendChatMessage(string msg, string channel, string teamId) { Send("ChatMessageRPC", msg, channel, teamId); }

    void SendGOJCardPlayed(int turnId) { Send("GOJCardPlayedRPC", turnId); }

    void SendPlayerEliminated(int userId, int eliminatedTurnId, int currentTurnId, string message)
    {
        Send("PlayerEliminatedRPC", userId, eliminatedTurnId, currentTurnId, message);
    }

    void SendShuffleDeck(string deckColor) { Send("ShuffleDeckRPC", deckColor); }

    void SendHoldGOJCard(bool isHold) { Send("HoldGOJCardRPC", isHold); }

    void SendUseGOJCard(bool isUsed) { Send("UseGOJCardRPC", isUsed); }

    void SendReleaseJailOption(string option) { Send("ReleaseJailOptionRPC", option); }

    void SendBuyBase(int tileIndex, int turnId) { Send("BuyBaseRPC", tileIndex, turnId); }

    void SendCancelBuyBase(int tileIndex) { Send("CancelBuyBaseRPC", tileIndex); }

    void SendAttackTeamPlayer(int tileIndex, int turnId, bool attack) { Send("AttackTeamPlayerRPC", tileIndex, turnId, attack); }

    /// <summary>
    /// The attack details travel as plain values and are rebuilt on every client.
    /// </summary>
    void SendRealBucksUsage(AttackInfo info)
    {
        // These five values must stay in the same order as the AttackInfo constructor arguments in
        // RealBucksUsageRPC, because they are passed positionally on both ends.
        Send("RealBucksUsageRPC", info.amount, info.playerTurnId, info.attackingPlayerTurnId, info.tileIndex, info.movePreviousBase);
    }

    void SendLendMoney(int amount, int teamId, int turnId) { Send("LendMoneyRPC", amount, teamId, turnId); }

    void SendBorrowMoney(int teamId, int requestingTurnId) { Send("BorrowMoneyRPC", teamId, requestingTurnId); }

    void SendStatusMsg(string msg) { Send("StatusMsgRPC", msg); }

    /// <summary>
    /// The camera animation travels as a plain int; RollDiceMsgRPC casts it back to
    /// Config.CameraAnimations on each client.
    /// </summary>
    void SendRollDiceMsg(int cameraAnimation) { Send("RollDiceMsgRPC", cameraAnimation); }

    void SendSwitchPlayerTurn(int currentTurn) { Send("SwitchPlayerTurnRPC", currentTurn); }

    void SendMoveDiceCollidersAway() { Send("MoveDiceCollidersAwayRPC"); }

    void SendDiceValue(int currentTurn, int diceValue) { Send("DiceValueRPC", currentTurn, diceValue); }

    void SendDiceValueFromJailZone(int turnId, bool sameDice) { Send("DiceValueFromJailZoneRPC", turnId, sameDice); }

    void SendAllowMoveBoard(bool isDiceWithCardValue) { Send("AllowMoveBoardRPC", isDiceWithCardValue); }

    #endregion

    #region RPCs

    [PunRPC]
    void AllPlayersJoinedRoomRPC() { OnAllPlayersJoinedRoom?.Invoke(); }

    [PunRPC]
    void AckRPC(string userId, string property) { OnUpdateAckRoomProperty?.Invoke(userId, property); }

    /// <summary>
    /// After the board is set up the master records the players now active.
    /// </summary>
    [PunRPC]
    void StartGameRPC(string decks)
    {
        OnStartGame?.Invoke(decks);
        // Raised after OnStartGame on the same client, so its handlers run once the start handlers
        // have finished.
        OnSetActivePlayersRoomProperty?.Invoke();
    }

    [PunRPC]
    void ResendAckRPC(string property) { OnResendAckRPC?.Invoke(property); }

    [PunRPC]
    void PassTurnRPC(string syncData) { OnPassTurnToNextPlayer?.Invoke(syncData); }

    /// <summary>
    /// The game is over: the master records the players still in play, so a returner to the finished
    /// game is no longer admitted.
    /// </summary>
    [PunRPC]
    void GameOverRPC(string message)
    {
        OnGameOver?.Invoke(message);
        OnSetActivePlayersRoomProperty?.Invoke();
    }

    [PunRPC]
    void FTCompletedRPC(int winnerTurn) { ONFTCompleted?.Invoke(winnerTurn); }

    [PunRPC]
    void PlayerExitGameRPC(int userId, int exitingTurnId, int currentTurnId)
    {
        // After the exit is handled, OnSetActivePlayersRoomProperty is raised so the recorded set
        // of active players reflects the player who left.
        OnPlayerExitGame?.Invoke(userId, exitingTurnId, currentTurnId, PLAYER_LEFT_MESSAGE);
        OnSetActivePlayersRoomProperty?.Invoke();
    }

    [PunRPC]
    void ReconnectPlayerRPC(string syncData, int userId) { OnReconnectPlayer?.Invoke(syncData, userId); }

    [PunRPC]
    void ChatMessageRPC(string msg, string channel, string teamId) { OnChatMessageReceived?.Invoke(msg, channel, teamId); }

    /// <summary>
    /// A card played from the roll panel starts the turn, so no move is awaited.
    /// </summary>
    [PunRPC]
    void GOJCardPlayedRPC(int turnId) { OnGOJCardPlayed?.Invoke(turnId, false); }

    [PunRPC]
    void PlayerEliminatedRPC(int userId, int eliminatedTurnId, int currentTurnId, string message)
    {
        OnPlayerEliminated?.Invoke(userId, eliminatedTurnId, currentTurnId, message);
        // Same order as in PlayerExitGameRPC: the elimination is handled first, then the active
        // players are recorded again.
        OnSetActivePlayersRoomProperty?.Invoke();
    }

    [PunRPC]
    void ShuffleDeckRPC(string deckColor) { OnShuffleDeckRPCReceived?.Invoke(deckColor); }

    [PunRPC]
    void HoldGOJCardRPC(bool isHold) { OnHoldGOJCardRPCReceived?.Invoke(isHold); }

    [PunRPC]
    void UseGOJCardRPC(bool isUsed) { OnUseGOJCardRPCReceived?.Invoke(isUsed); }

    [PunRPC]
    void ReleaseJailOptionRPC(string option) { OnReleaseJailOptionReceived?.Invoke(option); }

    [PunRPC]
    void BuyBaseRPC(int tileIndex, int turnId) { OnBuyBaseRPCReceived?.Invoke(tileIndex, turnId); }

    [PunRPC]
    void CancelBuyBaseRPC(int tileIndex) { OnCancelBuyBase?.Invoke(tileIndex); }

    [PunRPC]
    void AttackTeamPlayerRPC(int tileIndex, int turnId, bool attack) { OnAttackTeamPlayerRPCReceived?.Invoke(tileIndex, turnId, attack); }

    [PunRPC]
    void RealBucksUsageRPC(int amount, int playerTurnId, int attackingPlayerTurnId, int tileIndex, bool movePreviousBase)
    {
        // A new AttackInfo is built on each client from the received values, in the order
        // SendRealBucksUsage sent them.
        OnUseRealBucksRPCReceived?.Invoke(new AttackInfo(amount, playerTurnId, attackingPlayerTurnId, tileIndex, movePreviousBase));
    }

    [PunRPC]
    void BorrowMoneyRPC(int teamId, int requestingTurnId) { OnBorrowMoneyRPCReceived?.Invoke(teamId, requestingTurnId); }

    [PunRPC]
    void LendMoneyRPC(int amount, int teamId, int requestingTurnId) { OnLendMoneyRPCReceived?.Invoke(amount, teamId, requestingTurnId); }

    [PunRPC]
    void MelsavoBucksRPC(int currentTurn, int amount) { OnMelsavoBucksRPCReceived?.Invoke(currentTurn, amount); }

    [PunRPC]
    void StatusMsgRPC(string msg) { OnReciveRPCMsg?.Invoke(msg); }

    /// <summary>
    /// The cast does not check the value, so an int that is not a defined CameraAnimations member
    /// still reaches the handlers as that number.
    /// </summary>
    [PunRPC]
    void RollDiceMsgRPC(int cameraAnimation) { OnSendRollDiceMsg?.Invoke((Config.CameraAnimations)cameraAnimation); }

    [PunRPC]
    void SwitchPlayerTurnRPC(int currentTurn) { OnSwitchPlayerTurn?.Invoke(currentTurn); }

    [PunRPC]
    void MoveDiceCollidersAwayRPC() { OnMoveDiceCollidersAway?.Invoke(); }

    [PunRPC]
    void DiceValueRPC(int currentTurn, int diceValue) { OnDiceValueReceived?.Invoke(currentTurn, diceValue); }

    [PunRPC]
    void DiceValueFromJailZoneRPC(int turnId, bool sameDice) { OnDiceValueFromJailZoneRPC?.Invoke(turnId, sameDice); }

    [PunRPC]
    void AllowMoveBoardRPC(bool isDiceWithCardValue) { OnAllowMoveBoard?.Invoke(isDiceWithCardValue); }

    #endregion
}
