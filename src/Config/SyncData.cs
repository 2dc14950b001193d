/*
 * Holds a game's state for a player who rejoins, in plain classes with public fields: the board's
 * turn and deck order, the room and mode settings, which tile sits at each index, and each
 * player's position, money and status. Each class has only the implicit parameterless constructor,
 * which XmlSerializer needs.
 */
using System.Collections.Generic;

namespace Config
{
    /// <summary>
    /// Snapshot of a game sent as XML (XmlSerializer) to a player who rejoins.
    /// </summary>
    public class SyncData
    {
        public BoardDetails boardDetails;
        public GameDetails gameDetails;
        /// <summary>
        /// The lists start empty rather than null, so a snapshot can be filled by Add and still
        /// serializes when it has no entries.
        /// </summary>
        public List<BoardTileDetails> boardTileDetails = new List<BoardTileDetails>();
        public List<PlayerDetails> playerDetails = new List<PlayerDetails>();
    }

    public class BoardDetails
    {
        public int currentTurn;
        /// <summary>
        /// The order of both decks, held in one string.
        /// </summary>
        public string deckDataStr;
        public bool isFirstTurnBattle;
        public bool isReroll;
    }

    public class GameDetails
    {
        public string friendsRoomName;
        public bool fromCreateFriendsRoom;
        public GameType gameType;
        public bool isGameOn;
        public GameMode mode;
        public RoomType roomType;
        public NoOfPlayers totalPlayers;
    }

    public class BoardTileDetails
    {
        public string tileName;
        public int index;
    }

    /// <summary>
    /// There is one entry per seat, told apart by turnId; isAIPlayer marks a computer player.
    /// </summary>
    public class PlayerDetails
    {
        public int currentTileIndex;
        public int diceValue;
        public bool isActive;
        public bool isAIPlayer;
        public bool isCompetingFTBattle;
        public Level level;
        public int melsavoBucks;
        public int turnId;
        public int userId;
        public string username;
    }
}
