/*
 * Turns Photon PUN connection and room callbacks into static events, which PhotonController
 * (derived from this class) subscribes to in its Awake. A connect reaches OnConnectedToMaster,
 * which joins the lobby online or goes straight to the lobby handler offline, and the lobby event
 * starts room selection. Join, create and disconnect failures, player arrivals and departures, and
 * one room property change are passed on the same way.
 */
using Photon.Pun;
using Photon.Realtime;

using UnityEngine;
using System;

public class PhotonControllerHelper : MonoBehaviourPunCallbacks
{
    #region Events

    /// <summary>
    /// The events are static, so handlers attach to the type rather than to an instance and must be
    /// detached when their owner is destroyed, as PhotonController's OnDestroy does.
    /// </summary>
    public delegate void SetPlayerDetails();
    public static event SetPlayerDetails OnSetPlayerDetails;
    public delegate void JoinLobby();
    public static event JoinLobby OnJoinLobby;
    public delegate void JoinRandomFailed();
    public static event JoinRandomFailed OnJoinRandomRoomFailed;
    public delegate void JoinRoomMethod();
    public static event JoinRoomMethod OnJoinRoom;
    public delegate void PhotonDisconnectMethod(DisconnectCause cause);
    public static event PhotonDisconnectMethod OnPhotonDisconnect;
    public delegate void OtherPlayerJoinedRoom(Player newPlayer);
    public static event OtherPlayerJoinedRoom OnOtherPlayerJoinedRoom;
    public delegate void LeaveRoomMethod();
    public static event LeaveRoomMethod OnLeftRoomSuccess;
    public delegate void JoinRoomFailed();
    public static event JoinRoomFailed OnJoinRoomFailedEvent;
    /// <summary>
    /// This is an Action&lt;string&gt; so that PhotonDisconnect(string) can subscribe directly; it
    /// is raised with an empty string, which clears the saved disconnect reason.
    /// </summary>
    public static Action<string> OnCreateRoomFailedEvent;
    public delegate void OtherPlayerLeftRoom(Player player);
    public static event OtherPlayerLeftRoom OnOtherPlayerLeftRoom;
    public delegate void PlayerAckPropertyChanged(object playerAck, Config.AckScenario scenario);
    public static event PlayerAckPropertyChanged OnPlayerAckPropertyChanged;

    #endregion

    #region Unity Methods

    private void Awake()
    {
        
    }

    #endregion

    #region CallBacks

    public override void OnConnected()
    {
        
    }

    public override void OnConnectedToMaster()
    {
        // Offline mode has no lobby to join, so the lobby callback is invoked by hand and both
        // paths reach OnJoinLobby.
        if (!PhotonNetwork.OfflineMode)
            PhotonNetwork.JoinLobby();
        else
            OnJoinedLobby();
    }

    public override void OnCreatedRoom()
    {
        
    }

    public override void OnJoinedLobby()
    {
        OnJoinLobby();
    }

    public override void OnJoinedRoom()
    {
        OnJoinRoom();
    }

    public override void OnLeftLobby()
    {
    }

    public override void OnLeftRoom()
    {
        OnLeftRoomSuccess();
    }

    public override void OnMasterClientSwitched(Player newMasterClient)
    {
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        OnOtherPlayerJoinedRoom(newPlayer);
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        OnOtherPlayerLeftRoom(otherPlayer);
    }

    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        OnJoinRandomRoomFailed();
    }

    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        // The return code and message are dropped; subscribers get the bare failure.
        OnJoinRoomFailedEvent();
    }

    public override void OnCustomAuthenticationFailed(string debugMessage)
    {
    }

    public override void OnCreateRoomFailed(short returnCode, string message)
    {
        OnCreateRoomFailedEvent("");
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        OnPhotonDisconnect(cause);
    }

    public override void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        object value;
        // Only a change to playersAckUserId is forwarded, and it is always tagged START_GAME;
        // every other changed key is ignored here.
        if (propertiesThatChanged.TryGetValue("playersAckUserId", out value))
            OnPlayerAckPropertyChanged(value, Config.AckScenario.START_GAME);
    }

    #endregion
    #region Gameplay
    
    #endregion

}
