/*
 * Gives a player's components read access to the shared board state. Each property and method
 * forwards to the BoardData singleton, or to UserProfileModel for the real currency count, and
 * none of them caches a value.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public bool IsTeamPlay
    {
        get
        {
            return BoardData.instance.isTeamPlay;
        }
    }

    public int CurrentTurn
    {
        get
        {
            return BoardData.instance.CurrentPlayerTurn;
        }
    }

    public bool IsDiceWithCardValue
    {
        get
        {
            return BoardData.instance.isDiceWithCardValue;
        }
    }
    /// <summary>
    /// nxt is how many bases ahead to look and defaults to one; nxt and fromCard are passed to
    /// BoardData.GetNextBase unchanged.
    /// </summary>
    public int NextBase(int currentTileIndex, Config.Level level, int nxt = 1, bool fromCard = false)
    {
        return BoardData.instance.GetNextBase(currentTileIndex, level, nxt, fromCard);
    }

    public Camera PlayerCamera
    {
        get
        {
            return BoardData.instance.playerCamera;
        }
    }

    public bool IsMyUserTurn
    {
        get
        {
            return BoardData.instance.IsMyUserTurn;
        }
    }

    public int RealSkullybucks
    {
        get
        {
            return UserProfileModel.instance.skullybucks;
        }
    }

    /// <summary>
    /// Indexes the tiles collection directly, so an index outside it throws.
    /// </summary>
    public GameObject GetTile(int currentTileIndex)
    {
        return BoardData.instance.tiles[currentTileIndex];
    }

    public int GetNextUnoccupiedBaseIndex(int currentTileIndex, Config.Level level, int nxt = 1)
    {
        return BoardData.instance.GetNextUnoccupiedBaseIndex(currentTileIndex, level, nxt);
    }

    public int GetPreviousUnoccupiedBaseIndex(int currentTileIndex, int prev = 1)
    {
        return BoardData.instance.GetPreviousUnoccupiedBaseIndex(currentTileIndex, prev);
    }

    public int GetLastBaseIndex(Config.Level level)
    {
        return BoardData.instance.GetLastBaseIndex(level);
    }

    /// <summary>
    /// A move is valid when the dice value does not exceed what GetLastBase returns for this tile
    /// and level; for example, a last base of 4 allows a roll of 4 but not 5.
    /// </summary>
    public bool IsValidMove(int currentTileIndex, Config.Level level, int diceValue)
    {
        int lastBase = BoardData.instance.GetLastBase(currentTileIndex, level);
        bool valid = diceValue <= lastBase;
        print(valid);
        return valid;
    }

    public int GetTileForReverseDirection(int currentTileIndex)
    {
        return BoardData.instance.GetTileIndexForReverseDirection(currentTileIndex);
    }
}
