using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The waiting room. It shows the panel laid out for this room (seats and game type), seats every
/// player once their colour is known, frees a seat when someone leaves, and closes when the board is
/// up. Must sit on an object that is active from the start, since RoomController raises its events
/// without a null check.
/// </summary>
public class WaitingView : MonoBehaviour
{
    public string waitingScreenName = "WaitingScreen";
    public Text searchText;

    WaitingModel model;
    bool isWaiting;
    bool isStarting;

    void Awake()
    {
        model = GetComponent<WaitingModel>();
        RoomController.OnShowWaitingScreen += ShowWaitingScreen;
        RoomController.OnResetWaitingView += ResetWaitingView;
        RoomController.OnUpdateSearchText += UpdateSearchText;
        BoardController.OnPlaySceneLoaded += HideWaitingScreen;
    }

    void OnDestroy()
    {
        RoomController.OnShowWaitingScreen -= ShowWaitingScreen;
        RoomController.OnResetWaitingView -= ResetWaitingView;
        RoomController.OnUpdateSearchText -= UpdateSearchText;
        BoardController.OnPlaySceneLoaded -= HideWaitingScreen;
    }

    void ShowWaitingScreen()
    {
        Utils.ShowScreen(waitingScreenName);

        foreach (GameObject panel in model.playerPanels)
            panel.SetActive(false);

        GameObject holderPanel = model.GetPlayerHolderPanel();
        holderPanel.SetActive(true);

        List<GameObject> playerObjs = new List<GameObject>();
        foreach (WaitingPlayerView playerView in holderPanel.GetComponentsInChildren<WaitingPlayerView>(true))
        {
            playerView.ResetPlayer();
            playerObjs.Add(playerView.gameObject);
        }
        model.SetCurrentPanelPlayerObjs(playerObjs);
        model.playersOccupiedInCurrentPanel = new List<GameObject>();

        isStarting = false;
        isWaiting = true;
    }

    /// <summary>
    /// A player gets a seat once their colour is set, since team seats follow the colour.
    /// </summary>
    void Update()
    {
        if (!isWaiting)
            return;

        if (!PhotonNetwork.InRoom)
        {
            isWaiting = false;
            return;
        }

        foreach (Photon.Realtime.Player player in PhotonNetwork.PlayerList)
        {
            object color = player.CustomProperties["color"];
            if (color == null || color.ToString().Length == 0 || model.GetOccupiedPlayerObj(player) != null)
                continue;

            GameObject playerObj = model.GetUnoccupiedPlayerObj(player);
            if (playerObj == null)
                continue;

            playerObj.GetComponent<WaitingPlayerView>().SetPlayer(player, model.IsMyPlayer(player));
            model.playersOccupiedInCurrentPanel.Add(playerObj);
        }

        if (!isStarting)
            searchText.text = SearchStatus();
    }

    string SearchStatus()
    {
        string status = "Waiting for players : " + model.PlayersInRoom;
        if (GameModel.instance.IsPlayWithFriends && GameModel.instance.FriendsRoomName != null)
            status = "Room code : " + GameModel.instance.FriendsRoomName + "\n" + status;
        return status;
    }

    void ResetWaitingView(Photon.Realtime.Player player)
    {
        GameObject playerObj = model.GetOccupiedPlayerObj(player);
        if (playerObj == null)
            return;

        playerObj.GetComponent<WaitingPlayerView>().ResetPlayer();
        model.playersOccupiedInCurrentPanel.Remove(playerObj);
    }

    /// <summary>
    /// The countdown ran out in a global room: the game starts with the players present.
    /// </summary>
    void UpdateSearchText()
    {
        isStarting = true;
        searchText.text = "Starting game with " + PhotonNetwork.CurrentRoom.PlayerCount + " players...";
    }

    void HideWaitingScreen()
    {
        isWaiting = false;
        GameObject waitingScreen = ScreenModel.instance.GetScreen(waitingScreenName);
        if (waitingScreen != null)
            waitingScreen.SetActive(false);
    }
}
