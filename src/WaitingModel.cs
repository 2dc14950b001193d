/*
 * Maps Photon players onto player slots on the waiting screen. GetPlayerHolderPanel picks the
 * panel that matches the current player count and game type. The caller then supplies that panel's
 * slot objects through SetCurrentPanelPlayerObjs. Team games place each player by color, while
 * other games take the first slot not in playersOccupiedInCurrentPanel. The caller is responsible
 * for keeping that occupied list up to date.
 */
using Config;
using Photon.Pun;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WaitingModel : MonoBehaviour
{
    public List<GameObject> playerPanels;
    public List<GameObject> currentPanelPlayerObjs;
    public List<GameObject> playersOccupiedInCurrentPanel;
    public GameObject p1Prefab, vsPrefab, reelPrefab;

    public NoOfPlayers TotalPlayers { get { return GameModel.instance.totalPlayers; } }
    public GameType CurrentGameType { get { return GameModel.instance.gameType; } }
    /// <summary>
    /// For example, "2/4" means two of four seats are filled.
    /// </summary>
    public string PlayersInRoom { get { return PhotonNetwork.CurrentRoom.PlayerCount.ToString() + "/" + PhotonNetwork.CurrentRoom.MaxPlayers.ToString(); } }

    public GameObject GetPlayerHolderPanel()
    {
        // Returns the first panel whose WaitingPanelView matches both the player count and the
        // game type, or null if none does.
        return playerPanels.Find(x => (x.GetComponent<WaitingPanelView>().noOfPlayers == TotalPlayers && x.GetComponent<WaitingPanelView>().type == CurrentGameType));
    }

    public bool IsPlayerDetailsObjOccupied(GameObject obj)
    {
        return playersOccupiedInCurrentPanel.Contains(obj);
    }

    public bool IsMyPlayer(Photon.Realtime.Player newPlayer)
    {
        return PhotonModel.IsMyPlayer(newPlayer, UserProfileModel.instance.user_id.ToString());
    }

    public void SetCurrentPanelPlayerObjs(List<GameObject> playerObjs)
    {
        currentPanelPlayerObjs = playerObjs;
    }

    /// <summary>
    /// Does not mark the returned slot as occupied. It returns null in non-team games when every
    /// slot is taken.
    /// </summary>
    public GameObject GetUnoccupiedPlayerObj(Photon.Realtime.Player photonPlayer)
    {
        GameObject _playerDetailsObj = null;
        if (CurrentGameType == GameType.VS_TEAM)
        {
            int _playerObjIndex = GetTeamPlayerObjIndex(photonPlayer);
            _playerDetailsObj = currentPanelPlayerObjs[_playerObjIndex];
        }
        else
        {
            for (int i = 0; i < currentPanelPlayerObjs.Count; i++)
            {
                if (!playersOccupiedInCurrentPanel.Contains(currentPanelPlayerObjs[i]))
                {
                    _playerDetailsObj = currentPanelPlayerObjs[i];
                    break;
                }
            }
        }
        return _playerDetailsObj;
    }

    public GameObject GetOccupiedPlayerObj(Photon.Realtime.Player player)
    {
        // Matches by the Photon player reference stored on each slot's WaitingPlayerView.
        return playersOccupiedInCurrentPanel.Find(x => x.GetComponent<WaitingPlayerView>().photonPlayer == player);
    }

    public int GetTeamPlayerObjIndex(Photon.Realtime.Player photonPlayer)
    {
        string _selectedColor = photonPlayer.CustomProperties["color"].ToString();
        // The color property must be an exact PlayerColor name, so an empty color throws here.
        Config.PlayerColor _color = (Config.PlayerColor)System.Enum.Parse(typeof(Config.PlayerColor), _selectedColor);
        int _playerIndex = 0;
        // ORANGE, GREEN and BLUE use slots 1 to 3. RED, and any other color, uses slot 0.
        switch (_color)
        {
            case PlayerColor.ORANGE:
                _playerIndex = 1;
                break;
            case PlayerColor.GREEN:
                _playerIndex = 2;
                break;
            case PlayerColor.BLUE:
                _playerIndex = 3;
                break;
        }
        return _playerIndex;
    }
}
