/*
 * Base class of PhotonModel that collects read-through properties over PhotonNetwork and the
 * GameModel, UserProfileModel and FacebookModel singletons. It also provides helpers that write
 * one custom property at a time. Nothing is cached; each property reads the live singleton or
 * network state. Those singletons, and for room properties the current room, must therefore exist
 * before any property is read.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PhotonModelHelper : MonoBehaviour
{
    //For Properties saving useful data
    public bool InLobby { get { return PhotonNetwork.InLobby; } }
    public bool IsOffline { get { return GameModel.instance.IsOffline; } }
    public bool IsPhotonConnectAndReady { get { return PhotonNetwork.IsConnectedAndReady; } }
    public bool InRoom { get { return PhotonNetwork.InRoom; } }
    public Config.RoomType CurrentRoomType { get { return GameModel.instance.roomType; } }
    public bool FromFBAppInvite { get => FacebookModel.fromAppInvite; set => FacebookModel.fromAppInvite = value; }
    public bool FromCreateFriendsRoom { get => GameModel.instance.FromCreateFriendsRoom; set => GameModel.instance.FromCreateFriendsRoom = value; }
    public string FriendsRoomName { get => GameModel.instance.FriendsRoomName; }
    /// <summary>
    /// The configured Facebook test user id replaces the real one when test play with friends is
    /// on.
    /// </summary>
    public string FBUserId
    {
        get
        {
            string fbUserid = FacebookModel.instance.userId;
            if (FacebookModel.instance.isTestPlayWithFriends)
                fbUserid = FacebookModel.instance.fbTestUserId;

            return fbUserid;
        }
    }
    public int PlatformId { get { return UserProfileModel.instance.platform; } }
    public bool IsTestPlayWithFriends { get { return FacebookModel.instance.isTestPlayWithFriends; } }
    public bool IsPrivateRoom { get { return CurrentRoomType == Config.RoomType.PRIVATE; } }
    public int NumberOfPlayers { get { return (int)GameModel.instance.totalPlayers; } }
    public Config.GameMode Mode { get { return GameModel.instance.mode; } }
    public int DbUserId { get { return UserProfileModel.instance.user_id; } }

    public bool IsGlobal { get { return GameModel.instance.isGlobal; } }

    /// <summary>
    /// Private rooms use the generated friends room name. Other rooms use the room name saved for a
    /// rejoin, or an empty string.
    /// </summary>
    public string RoomName { get { return IsPrivateRoom ? FriendsRoomName : CurrentRoomName; } }

    public string CurrentRoomName { get { return UserProfileModel.instance.FromRejoinRoom ? PlayerPrefs.GetString("room_name") : ""; } }

    public string SelectedColorsInRoom { get { return PhotonModel.instance.ColorsSelectedInRoom(); } }
    public string MyPlayerColor { get { return GameModel.instance.myPlayerColor.ToString(); } }

    /// <summary>
    /// Compares against the "1" that SetPlayerPropertiesForRoom writes for a rejoining player.
    /// </summary>
    public bool HasPlayerRejoined { get { return PhotonNetwork.LocalPlayer.CustomProperties["fromRejoin"].ToString() == "1"; } }
    public bool IsGameOn { get { return GameModel.instance.isGameOn; } }

    /// <summary>
    /// Wraps a single key in a Photon Hashtable, so only that property changes. Photon then shares
    /// it with the other clients in the room.
    /// </summary>
    public void SetPhotonPlayerProperty(string property, object value, Player p = null)
    {
        Hashtable _hashTable = new Hashtable();
        _hashTable.Add(property, value);

        //If p==null, then it sets for itself i.e Local Player
        if (p == null)
        {
            p = PhotonNetwork.LocalPlayer;
        }

        p.SetCustomProperties(_hashTable);
    }

    public void SetPhotonRoomProperty(string property, object value)
    {
        Hashtable _hashTable = new Hashtable();
        _hashTable.Add(property, value);

        PhotonNetwork.CurrentRoom.SetCustomProperties(_hashTable);
    }

    /// <summary>
    /// Walks the colors in the order Statics.GetColorsList gives them. It returns the first color
    /// not found as a substring of colors_selected, or an empty string if all colors are found.
    /// </summary>
    protected string FindUnoccupiedColor()
    {
        Config.PlayerColor[] _colors = Config.Statics.GetColorsList();
        string _unOccupiedColor = "";
        foreach (Config.PlayerColor item in _colors)
        {
            if (!SelectedColorsInRoom.Contains(item.ToString()))
            {
                _unOccupiedColor = item.ToString();
                break;
            }
        }
        return _unOccupiedColor;
    }
}
