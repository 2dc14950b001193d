using System;
using System.Collections.Generic;
using UnityEngine;

namespace Config
{
    /// <summary>
    /// An attack that the attacked player may survive with real Skullybucks; sent to every client.
    /// amount is the real bucks needed, -1 when they cannot (or will not) pay.
    /// </summary>
    [Serializable]
    public class AttackInfo
    {
        public int amount;
        public int playerTurnId;
        public int attackingPlayerTurnId;
        public int tileIndex;
        public bool movePreviousBase;

        public AttackInfo() { }

        public AttackInfo(int amount, int playerTurnId, int attackingPlayerTurnId, int tileIndex, bool movePreviousBase)
        {
            this.amount = amount;
            this.playerTurnId = playerTurnId;
            this.attackingPlayerTurnId = attackingPlayerTurnId;
            this.tileIndex = tileIndex;
            this.movePreviousBase = movePreviousBase;
        }
    }

    /// <summary>
    /// The state of one move, jump by jump; cnt counts the jumps made.
    /// </summary>
    public class MoveDetails
    {
        public int diceValue;
        public LorvoNex.PlayerLevelObjects levelObj;
        public int currentTileIndex;
        public int cnt = 0;

        public MoveDetails(int diceValue, LorvoNex.PlayerLevelObjects levelObj, int currentTileIndex)
        {
            this.diceValue = diceValue;
            this.levelObj = levelObj;
            this.currentTileIndex = currentTileIndex;
        }
    }

    public class RollDiceParams
    {
        public bool inJailZone;
        public bool on;
        public int gojCardCount;
        public bool reroll;
        public bool isAutoPlay;
        public Level level;
        public int myTurnId;

        public RollDiceParams(bool inJailZone, bool on, int gojCardCount, bool reroll, bool isAutoPlay, Level level, int myTurnId)
        {
            this.inJailZone = inJailZone;
            this.on = on;
            this.gojCardCount = gojCardCount;
            this.reroll = reroll;
            this.isAutoPlay = isAutoPlay;
            this.level = level;
            this.myTurnId = myTurnId;
        }
    }

    /// <summary>
    /// Carries the turn and the piece through a tile task's wait.
    /// </summary>
    public class PlayerTileTaskDetail
    {
        public int currentTurn;
        public PlayerObj playerObj;
    }

    /// <summary>
    /// Card order of the silver and gold decks (CardType values), as sent in "silver~gold".
    /// </summary>
    [Serializable]
    public class DeckData
    {
        public List<int> silver = new List<int>();
        public List<int> gold = new List<int>();
    }

    /// <summary>
    /// The face of one card type in a deck.
    /// </summary>
    [Serializable]
    public class DeckTextures
    {
        public CardType cardType;
        public Texture2D texture;
    }

    /// <summary>
    /// The profile of a computer player seated in a colour; its userId (used as the actor number)
    /// is negative, so it never matches a real user id.
    /// </summary>
    public class AIPlayerDetails
    {
        public int skullybucks;
        public string name;
        public int gender;
        public int userId;
        public string fromRejoin = "0";
        public string color;
        public string device_id;
        public bool isAI = true;

        public AIPlayerDetails(string color)
        {
            PlayerColor c = Statics.GetColor(color);
            this.color = c.ToString();
            name = "CPU " + this.color;
            userId = -(int)c;
            gender = (int)c % 2;
            skullybucks = Statics.defaultMelsavoBucks;
            device_id = "AI_" + this.color;
        }
    }
}
