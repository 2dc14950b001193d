/*
 * Drives Photon matchmaking and keeps the room's shared state in custom properties, reading game
 * and user settings through the PhotonModelHelper base. FindProperRoom chooses the connection
 * path. GetRoomOptions and GetExpectedRoomProperties build matching lobby filters, so a random
 * join only finds rooms created with the same settings. Colors, active users and acknowledgements
 * are stored as comma-joined strings in room properties, which the methods read, append to and
 * rewrite. Most methods need PhotonNetwork.CurrentRoom, so they only work inside a room.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PhotonModel : PhotonModelHelper
{
    public bool iCreatedFriendsRoom = false;
    public string state;
    public bool fromGameScreen = false;
    public bool isUpdateRoomColorAllowed;
    public static PhotonModel instance = null;
    public string playerTileTaskAckUserId;

    //none property helper
    public bool FromRejoinRoom { get => UserProfileModel.instance.FromRejoinRoom; }
    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            instance = this;
        }
        // Starts the local ack cache empty, so UpdateAckRoomProperty can split and append to it.
        playerTileTaskAckUserId = "";
    }

    /// <summary>
    /// Checks run in priority order, and the first match wins. A rejoin wins even when offline, and
    /// a private room while Photon is not ready returns PHOTON_NOT_READY. A private room returns
    /// CREATE_FRIENDS_ROOM for the creator and JOIN_FRIENDS_ROOM for others; everything else joins
    /// a random room.
    /// </summary>
    public FindRoomScenarios FindProperRoom()
    {
        if (FromRejoinRoom)
            return FindRoomScenarios.REJOIN_ROOM;
        if (IsOffline)
            return FindRoomScenarios.OFFLINE_ROOM;
        if (!IsPhotonConnectAndReady)
            return FindRoomScenarios.PHOTON_NOT_READY;
        if (InRoom == true)
            return FindRoomScenarios.IN_ROOM;
        if (IsPrivateRoom)
        {
            if (FromCreateFriendsRoom)
                return FindRoomScenarios.CREATE_FRIENDS_ROOM;
            else
                return FindRoomScenarios.JOIN_FRIENDS_ROOM;
        }

        return FindRoomScenarios.JOIN_RANDOM_ROOM;
    }

    /// <summary>
    /// Publishes the local user's profile as player properties. Color starts empty and is filled
    /// later by SetPhotonPropertyOnColorSelection. fromRejoin is "1" or "0", which
    /// HasPlayerRejoined compares against.
    /// </summary>
    public void SetPlayerPropertiesForRoom()
    {
        SetPhotonPlayerProperty("skullybucks", UserProfileModel.instance.skullybucks);
        SetPhotonPlayerProperty("name", UserProfileModel.instance.username);
        SetPhotonPlayerProperty("gender", UserProfileModel.instance.gender);
        SetPhotonPlayerProperty("userId", UserProfileModel.instance.user_id);
        SetPhotonPlayerProperty("fromRejoin", FromRejoinRoom ? "1" : "0");

        SetPhotonPlayerProperty("color", "");
        SetPhotonPlayerProperty("device_id", SystemInfo.deviceUniqueIdentifier);
        SetPhotonPlayerProperty("isAI", false);
        SetPhotonPlayerProperty("avatarId", UserProfileModel.instance.currentAvatarId);
    }

    /// <summary>
    /// Uses the same keys for an AI player p as for a human. All values come from details except
    /// avatarId, which is taken from the local user's currentAvatarId.
    /// </summary>
    public void SetAIPlayerPropertiesForRoom(Player p, Config.AIPlayerDetails details)
    {
        SetPhotonPlayerProperty("skullybucks", details.skullybucks, p);
        SetPhotonPlayerProperty("name", details.name, p);
        SetPhotonPlayerProperty("gender", details.gender, p);
        SetPhotonPlayerProperty("userId", details.userId, p);
        SetPhotonPlayerProperty("fromRejoin", details.fromRejoin, p);
        SetPhotonPlayerProperty("color", details.color, p);
        SetPhotonPlayerProperty("device_id", details.device_id, p);
        SetPhotonPlayerProperty("isAI", details.isAI, p);
        SetPhotonPlayerProperty("avatarId", UserProfileModel.instance.currentAvatarId, p);
    }

    /// <summary>
    /// Also sets the state field to "joinable" as a side effect. colors_selected and activeUsers
    /// start empty, and isGameOn starts as "0".
    /// </summary>
    public RoomOptions GetRoomOptions()
    {
        state = "joinable";
        RoomOptions Options = new RoomOptions();
        string[] Expected = new string[] { "rt", "md", "st", "ig" };

        Options.CustomRoomProperties = new Hashtable()
                 { {"rt", CurrentRoomType.ToString()},
                   {"ptID", PlatformId},
                   {"fbID", FBUserId},
                   {"colors_selected",""},
                   {"activeUsers", ""},
                   {"st", state},
                   {"md", Mode.ToString()},
                   {"isGameOn","0"},
                   {"ig", IsGlobal.ToString()}
                 };

        // Only these four keys are visible in the lobby. GetExpectedRoomProperties filters on the
        // same four with the same string values, so both methods must change together.
        Options.CustomRoomPropertiesForLobby = Expected;

        // A leaving player's cached events stay in the room. MaxPlayers is the player count cast
        // to a byte. The TTL values are in milliseconds.
        Options.CleanupCacheOnLeave = false;
        Options.MaxPlayers = (byte)NumberOfPlayers;
        Options.PlayerTtl = 1000;
        Options.EmptyRoomTtl = 100;
        return Options;
    }

    /// <summary>
    /// Status is always "joinable" here, so rooms whose st property changes no longer match.
    /// </summary>
    public Hashtable GetExpectedRoomProperties()
    {
        string mode = Mode.ToString();
        string roomType = CurrentRoomType.ToString();
        string status = "joinable";
        string global = IsGlobal.ToString();

        Hashtable _expectedProperties = new Hashtable();
        _expectedProperties.Add("rt", roomType);
        _expectedProperties.Add("md", mode);
        _expectedProperties.Add("st", status);
        _expectedProperties.Add("ig", global);

        return _expectedProperties;
    }

    /// <summary>
    /// The check is a substring test on the comma-joined colors_selected string. If the preferred
    /// color is free, it returns true with that color. Otherwise it returns false, and color is the
    /// first free one, which is empty when all colors are taken.
    /// </summary>
    public bool IsPreferredColorAvailable(out string color)
    {
        color = MyPlayerColor;
        if (!SelectedColorsInRoom.Contains(MyPlayerColor))
        {
            return true;
        }

        color = FindUnoccupiedColor();
        return false;
    }

    /// <summary>
    /// Appends to the room's current list. Trimming handles an empty list: "" + "," + "RED" becomes
    /// ",RED" and then "RED". A null p sets the color on the local player.
    /// </summary>
    public void SetPhotonPropertyOnColorSelection(string myColor, Player p = null)
    {
        string _colorsSelectedInRoom = string.Concat(SelectedColorsInRoom, ",", myColor);
        _colorsSelectedInRoom = _colorsSelectedInRoom.Trim(",".ToCharArray());
        SetPhotonRoomProperty("colors_selected", _colorsSelectedInRoom);
        SetPhotonPlayerProperty("color", myColor, p);
    }
    public void SetActivePlayersRoomProperty(string activeUsers)
    {
        SetPhotonRoomProperty("activeUsers", activeUsers);
    }

    /// <summary>
    /// Rebuilds the list from each player's userId property. For example, ids 12 and 40 give
    /// "12,40".
    /// </summary>
    public void SetActivePlayersRoomProperty()
    {
        string _userIdsInRoom = "";
        for (int i = 0; i < PhotonNetwork.PlayerList.Length; i++)
            _userIdsInRoom += PhotonNetwork.PlayerList[i].CustomProperties["userId"].ToString() + ",";
        _userIdsInRoom = _userIdsInRoom.TrimEnd(",".ToCharArray());
        SetPhotonRoomProperty("activeUsers", _userIdsInRoom);
    }


    /// <summary>
    /// Returns the first player whose userId property matches, or null if no player matches.
    /// </summary>
    public Player GetPlayerById(string user_id)
    {
        Player player = null;
        for (int i = 0; i < PhotonNetwork.PlayerList.Length; i++)
        {
            if (IsMyPlayer(PhotonNetwork.PlayerList[i], user_id))
            {
                player = PhotonNetwork.PlayerList[i];
                break;
            }
        }
        return player;
    }

    /// <summary>
    /// Only the master client rebuilds the list, so other clients' calls do nothing. Trim only
    /// strips the ends, so a player with an empty color leaves an inner gap, such as "RED,,BLUE".
    /// </summary>
    public void UpdateColorsSelectedInRoom()
    {
        string _colorsSelectedInRoom = "";
        if (PhotonNetwork.IsMasterClient)
        {
            for (int i = 0; i < PhotonNetwork.PlayerList.Length; i++)
            {
                _colorsSelectedInRoom += PhotonNetwork.PlayerList[i].CustomProperties["color"].ToString() + ",";
            }
            _colorsSelectedInRoom = _colorsSelectedInRoom.Trim(",".ToCharArray());
            SetPhotonRoomProperty("colors_selected", _colorsSelectedInRoom);
        }
    }

    public static bool IsMyPlayer(Player p, string user_id)
    {
        // Compares the string form of the property, so callers pass int user ids through ToString.
        return p.CustomProperties["userId"].ToString() == user_id;
    }

    public bool AllPlayersJoined()
    {
        // In test mode the room counts as full at once.
        if (Config.Statics.isTestMode)
            return true;

        if (PhotonNetwork.CurrentRoom.PlayerCount == PhotonNetwork.CurrentRoom.MaxPlayers)
            return true;
        return false;
    }

    public object GetRoomProperty(string key)
    {
        if (PhotonNetwork.CurrentRoom.CustomProperties.ContainsKey(key))
        {
            return PhotonNetwork.CurrentRoom.CustomProperties[key];
        }
        return null;
    }


    /// <summary>
    /// Example: an old value of "3" and userId "7" give "3,7". The room string does not drop
    /// repeats, and only the master client writes it. Every client updates its own local
    /// ackTileTask cache, which skips ids already present.
    /// </summary>
    public void UpdateAckRoomProperty(string userId, string property)
    {
        object _oldValue = GetRoomProperty(property);
        string _newValue = _oldValue == null ? "" : _oldValue.ToString();

        _newValue = string.Concat(_newValue, ",", userId);
        _newValue = _newValue.Trim(",".ToCharArray());

        //Updating Room Property
        if (PhotonNetwork.IsMasterClient)
        {
            SetPhotonRoomProperty(property, _newValue);
        }

        //Updating Local Cache
        if (property == "ackTileTask")
        {
            string _ackUserIds = playerTileTaskAckUserId;
            // Splitting an empty cache gives one empty entry. The first append gives ",7", which
            // is trimmed to "7".
            List<string> _ackUsers = _ackUserIds.Split(",".ToCharArray()).ToList();
            if (!_ackUsers.Contains(userId))
            {
                _ackUserIds = string.Concat(_ackUserIds, ",", userId);
                _ackUserIds = _ackUserIds.Trim(",".ToCharArray());
            }

            playerTileTaskAckUserId = _ackUserIds;
        }
    }

    /// <summary>
    /// A user id of 5 gives "15", two letters and three digits, for example "15qk374".
    /// </summary>
    public string GetFriendsRoomName()
    {
        return (DbUserId + 10).ToString() + RandomCharacter(2) + RandomNumber(3);
    }

    /// <summary>
    /// An empty or blank id means the local user. Unlike the color checks, entries must match
    /// exactly, so "1" does not match "12".
    /// </summary>
    public bool UserExistsInRoom(string userId = "")
    {
        if (userId.Trim().Length == 0)
            userId = UserProfileModel.instance.user_id.ToString();

        // Empty entries are dropped. The activeUsers property must exist, since GetRoomProperty
        // returns null for a missing key.
        string[] _users = GetRoomProperty("activeUsers").ToString().Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        bool _exists = false;

        for (int i = 0; i < _users.Length; i++)
        {
            if (_users[i] == userId)
            {
                _exists = true;
                break;
            }
        }

        return _exists;
    }


    string RandomCharacter(int length)
    {
        string _result = "";
        for (int i = 0; i < length; i++)
        {
            // The maximum is exclusive, so codes run from 97 to 122, which are the lowercase
            // letters a to z.
            char letter = (char)Random.Range(97, 123);
            _result += letter;
        }
        return _result;
    }

    string RandomNumber(int length)
    {
        string _result = "";
        for (int i = 0; i < length; i++)
        {
            // The maximum is exclusive, so each digit is 1 through 8.
            int digit = Random.Range(1, 9);
            _result += digit;
        }
        return _result;
    }
    /// <summary>
    /// Leaves isUpdateRoomColorAllowed and the ack cache unchanged.
    /// </summary>
    public void Reset()
    {
        iCreatedFriendsRoom = false;
        state = "";
        fromGameScreen = false;
    }

    public string ColorsSelectedInRoom()
    {
        return GetRoomProperty("colors_selected").ToString();
    }
}
