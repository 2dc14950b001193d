/*
 * Holds the settings of the current match as a singleton that the other models read: mode, player
 * count, the local player's color, room type, game type, and whether the game is on or global.
 * Properties classify the mode as offline, public or play-with-friends, and these drive room type
 * and matchmaking. The setters depend on call order: SetRoomType reads the stored mode, so
 * SetGameMode must run first, and SetGameType overrides the player count for team modes.
 * CreateRandomDecks builds the two shuffled card decks as one string.
 */
using Config;
using ExitGames.Client.Photon;
using Photon.Pun;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameModel : MonoBehaviour
{
    public bool isTestMode;
    public static GameModel instance = null;
    public GameMode mode;
    public NoOfPlayers totalPlayers;
    public PlayerColor myPlayerColor;
    public RoomType roomType;
    public GameType gameType;
    public bool isGameOn = false, isGlobal = false;
    private bool fromCreateFriendsRoom = false;
    private string friendsRoomName;
    public List<CardType> cards;

    public bool IsOffline { get { return mode == GameMode.COMPUTER_VS_COMPUTER || mode == GameMode.PLAYER_VS_COMPUTER || mode == GameMode.VS_COMPUTER; } }

    public bool IsPublic { get { return mode == GameMode.ONLINE_MULTIPLAYER || mode == GameMode.TEAM_VS_TEAM; } }

    public bool IsPlayWithFriends { get { return mode == GameMode.PLAY_WITH_FRIENDS_FAMILY || mode == GameMode.PLAY_WITH_FRIENDS_NORMAL || mode == GameMode.PLAY_WITH_FRIENDS_TEAM; } }

    /// <summary>
    /// Offline games have one human; otherwise every seat is a real player. NumberOfPlayers is the
    /// integer value of the totalPlayers enum.
    /// </summary>
    public int NumberOfRealPlayers { get { return IsOffline ? 1 : NumberOfPlayers; } }

    public int NumberOfPlayers { get { return (int)totalPlayers; } }

    public bool FromCreateFriendsRoom { get => fromCreateFriendsRoom; set => fromCreateFriendsRoom = value; }
    public string FriendsRoomName { get => friendsRoomName; set => friendsRoomName = value; }
    public bool IsUpdateRoomColorAllowed { get => PhotonModel.instance.isUpdateRoomColorAllowed; set => PhotonModel.instance.isUpdateRoomColorAllowed = value; }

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
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetNumberOfPlayers(NoOfPlayers _totalPlayers)
    {
        totalPlayers = _totalPlayers;
    }

    public void SetGameMode(GameMode _mode)
    {
        mode = _mode;
        // Stores "True" or "False", which UserProfileModel.ContinueWithOfflineGame reads back with
        // bool.Parse.
        PlayerPrefs.SetString("isOffline", IsOffline.ToString());
    }

    public void SetMyPlayerColor(PlayerColor _myPlayerColor)
    {
        myPlayerColor = _myPlayerColor;
    }

    /// <summary>
    /// The result comes from the mode field, not from the argument, so SetGameMode has to be called
    /// before this.
    /// </summary>
    public void SetRoomType(GameMode _mode)
    {
        roomType = RoomType.OFFLINE;
        if (!IsOffline)
            roomType = IsPublic ? RoomType.PUBLIC : RoomType.PRIVATE;
    }

    public void SetGameType(GameMode _mode)
    {
        gameType = GameType.VS_PLAYER;
        // Both team modes switch to VS_TEAM and force four players, replacing any earlier
        // SetNumberOfPlayers value. Calling SetNumberOfPlayers after this would undo that.
        if (_mode == GameMode.TEAM_VS_TEAM || _mode == GameMode.PLAY_WITH_FRIENDS_TEAM)
        {
            gameType = GameType.VS_TEAM;
            SetNumberOfPlayers(NoOfPlayers.FOUR);
        }
    }

    public void SetGlobalMode()
    {
        bool _result;
        // Reads the "ig" room property, which PhotonModel.GetRoomOptions writes as
        // IsGlobal.ToString(). Text that does not parse as a bool gives false.
        bool _parsed = bool.TryParse(PhotonNetwork.CurrentRoom.CustomProperties["ig"].ToString(), out _result);
        isGlobal = !_parsed ? false : _result;
    }
    public void SetGlobalMode(bool global)
    {
        isGlobal = global;
    }

    public void SetPhotonRoomProperty(string property, string value)
    {
        PhotonModel.instance.SetPhotonRoomProperty(property, value);
    }

    public string GetMyPlayerTeamId()
    {
        // RED and ORANGE make up Team1, and every other color is Team2. WaitingModel gives RED and
        // ORANGE slots 0 and 1.
        if (myPlayerColor == PlayerColor.RED || myPlayerColor == PlayerColor.ORANGE)
        {
            return "Team1";
        }
        return "Team2";
    }

    /// <summary>
    /// The result has the form "host ids~guest ids". Each side is an independent shuffle of the
    /// same cards list, for example "3,1,2~2,3,1".
    /// </summary>
    public object CreateRandomDecks()
    {
        string _hostDecks = RandomDeckString();
        string _guestDecks = RandomDeckString();
        return _hostDecks + "~" + _guestDecks;
    }

    #region RandomDecks
    private List<int> RandomDeck()
    {
        List<CardType> _deck = new List<CardType>();
        _deck.AddRange(cards);
        // This is a Fisher-Yates shuffle. Random.Range with int arguments excludes the maximum, so
        // rand lies between i and Count-1. With three cards, step 0 swaps with index 0, 1 or 2.
        // Each ordering is equally likely.
        for (int i = 0; i < _deck.Count; i++)
        {
            var rand = UnityEngine.Random.Range(i, _deck.Count);
            var card = _deck[i];
            _deck[i] = _deck[rand];
            _deck[rand] = card;
        }
        List<int> _cardIds = new List<int>();
        for (int i = 0; i < _deck.Count; i++)
        {
            // Each card is stored as the integer value of its CardType.
            _cardIds.Add((int)_deck[i]);
        }
        return _cardIds;
    }
    private string RandomDeckString()
    {
        List<int> _cardIds = RandomDeck();
        string _result = "";
        foreach (var item in _cardIds)
        {
            _result += item.ToString() + ",";
        }
        // Removes the trailing comma. An empty cards list gives an empty string.
        _result = _result.TrimEnd(",".ToCharArray());
        return _result;
    }

    #endregion
    /// <summary>
    /// Only clears isGameOn; the mode, players and color are left as they are.
    /// </summary>
    public void Reset()
    {
        isGameOn = false;
    }
}
