/*
 * Chooses which of two rolled dice an AI-controlled player plays, and reports the choice as a die
 * GameObject. Each instance listens to the dice controller's request. The handler on the AI player
 * whose turn it is sorts the pair into a case by face value: below 5 is a number, 5 a base and 6 a
 * card. It then asks a case-specific method for the value to play and raises OnAIDiceButtonClicked
 * with the matching die. The choice methods share the Player on the same GameObject and query
 * BoardData for the next base and its tile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LorvoNex;

public class AIMoveHelper : MonoBehaviour
{
    /// <summary>
    /// Categories of a rolled pair, set by GetDiceTestCase; pairs that fit none of the mixed cases,
    /// such as 5 and 5 or 6 and 6, fall under NUMBERS.
    /// </summary>
    public enum DICE_TEST_CASE
    {
        NUMBERS, NUMBER_BASE, NUMBER_CARD, BASE_CARD
    }
    /// <summary>
    /// Player component on the same GameObject, fetched in Awake; its turn id, AI flag, tile index
    /// and level drive the decisions here.
    /// </summary>
    private Player myPlayer;

    public static Action<GameObject> OnAIDiceButtonClicked;

    void Awake()
    {
        myPlayer = GetComponent<Player>();

        // The event is static, so every AIMoveHelper in the scene receives it; the matching
        // removal in OnDestroy keeps a destroyed instance from being called.
        DiceController.OnPlayBestMoveForAIPlayer += PlayBestMoveForAIPlayer;
    }

    void OnDestroy()
    {
        DiceController.OnPlayBestMoveForAIPlayer -= PlayBestMoveForAIPlayer;
    }

    void PlayBestMoveForAIPlayer(List<GameObject> diceObjs, List<int> diceValues, int currentTurn)
    {
        // Every instance gets the request, so these two checks leave only the AI player whose turn
        // it is to answer.
        if (myPlayer.myTurnId != currentTurn)
            return;

        if (myPlayer.isAIPlayer == false)
            return;

        // Only the first two entries are read, so the list must hold at least two values.
        int dice1 = diceValues[0];
        int dice2 = diceValues[1];
        int moveValue = dice1; // Normal Number

        // In the jail zone the case logic is skipped and 6 is the value sought.
        if (myPlayer.inJailZone)
        {
            moveValue = 6; // share the 6
        }
        else
        {
            switch (GetDiceTestCase(dice1, dice2))
            {
                case DICE_TEST_CASE.NUMBERS:
                    {
                        moveValue = GetMoveValueForNumbers(dice1, dice2);
                    }
                    break;
                case DICE_TEST_CASE.NUMBER_BASE:
                    {
                        moveValue = GetMoveValueForNumberBase(dice1, dice2);
                    }
                    break;
                case DICE_TEST_CASE.NUMBER_CARD:
                    {
                        moveValue = GetMoveValueForNumberCard(dice1, dice2);
                    }
                    break;

                case DICE_TEST_CASE.BASE_CARD:
                    {
                        moveValue = GetMoveValueForBaseCard();
                    }
                    break;
            }
        }

        // The die is matched by value: the first object is sent when the chosen value equals the
        // first die, and the second object otherwise. With equal dice the first is sent; in the
        // jail zone with dice 2 and 3, the value 6 matches neither and the second is sent.
        GameObject moveObj = moveValue == diceValues[0] ? diceObjs[0] : diceObjs[1];
        OnAIDiceButtonClicked(moveObj);
    }

    DICE_TEST_CASE GetDiceTestCase(int dice1, int dice2)
    {
        // Starts as NUMBERS; for example 3 and 5 give NUMBER_BASE, 2 and 6 give NUMBER_CARD, 5 and
        // 6 give BASE_CARD, and 1 and 4 stay NUMBERS.
        DICE_TEST_CASE actionType = DICE_TEST_CASE.NUMBERS;

        ///////DICE TEST CASE 1: Number + Base
        if ((IsNumber(dice1) && IsBase(dice2)) || (IsNumber(dice2) && IsBase(dice1)))
        {
            actionType = DICE_TEST_CASE.NUMBER_BASE;
        }
        ///////DICE TEST CASE 2: Number + Card
        else if ((IsNumber(dice1) && IsCard(dice2)) || (IsNumber(dice2) && IsCard(dice1)))
        {
            actionType = DICE_TEST_CASE.NUMBER_CARD;
        }
        ///////DICE TEST CASE 3: Base + Card
        else if ((IsCard(dice1) && IsBase(dice2)) || (IsBase(dice1) && IsCard(dice2)))
        {
            actionType = DICE_TEST_CASE.BASE_CARD;
        }

        return actionType;
    }

    /// <summary>
    /// While DiceHitPlayer returns false, both flags are false, so the last branch runs and the
    /// larger die is chosen. For example, 2 and 4 give 4, and 4 and 2 give 4.
    /// </summary>
    int GetMoveValueForNumbers(int dice1, int dice2)
    {
        int moveValue;
        bool Dice1_Hit_Player = DiceHitPlayer(dice1);
        bool Dice2_Hit_Player = DiceHitPlayer(dice2);

        bool Both_Dice_Hit_Player = Dice1_Hit_Player && Dice2_Hit_Player;
        bool Both_Dice_No_Hit_Player = !Dice1_Hit_Player && !Dice2_Hit_Player;

        if (Both_Dice_Hit_Player)
        {
            moveValue = Mathf.Max(dice1, dice2);
        }
        else if (!Both_Dice_No_Hit_Player)
        {
            // When exactly one die hits, that die is played whatever its size.
            moveValue = Dice1_Hit_Player ? dice1 : dice2;
        }
        else
        {
            moveValue = Mathf.Max(dice1, dice2);
        }

        return moveValue;
    }

    int GetMoveValueForNumberCard(int _dice1, int _dice2)
    {
        int cardValue = 6;
        // Whichever die is not the 6 is the number die: 6 and 3 give 3, and 3 and 6 also give 3.
        int numberDice = (_dice1 == cardValue) ? _dice2 : _dice1;

        bool Dice_Hit_Player = DiceHitPlayer(numberDice);

        // The card is played unless the number die hits, in which case the number is played.
        int moveValue = cardValue;

        if (Dice_Hit_Player)
        {
            moveValue = numberDice;
        }

        return moveValue;
    }
    int GetMoveValueForNumberBase(int _dice1, int _dice2)
    {
        int baseValue = 5;
        // Whichever die is not the 5 is the number die, chosen the same way as in the card case.
        int numberDice = (_dice1 == baseValue) ? _dice2 : _dice1;

        bool Dice_Hit_Player = DiceHitPlayer(numberDice);
        bool NextBase_Hit_Player = NextBaseHitPlayer();

        // The base is played unless the number die hits and the next base holds no enemy. With 2
        // and 5, a hit by 2 and an empty base give 2, while an enemy on the base gives 5.
        int moveValue = baseValue;
        if (Dice_Hit_Player && !NextBase_Hit_Player)
        {
            moveValue = numberDice;
        }

        return moveValue;
    }
    int GetMoveValueForBaseCard()
    {
        int cardValue = 6;
        int baseValue = 5;

        bool NextBase_Hit_Player = NextBaseHitPlayer();

        // Plays the card unless an enemy sits on the next base, in which case the base value 5 is
        // played.
        int moveValue = cardValue;
        if (NextBase_Hit_Player)
        {
            moveValue = baseValue;
        }

        return moveValue;
    }

    /// <summary>
    /// Any value below 5 counts as a number, including 0 or negatives.
    /// </summary>
    bool IsNumber(int diceValue)
    {
        return diceValue < 5;
    }
    bool IsBase(int diceValue)
    {
        return diceValue == 5;
    }
    bool IsCard(int diceValue)
    {
        return diceValue == 6;
    }

    bool DiceHitPlayer(int diceValue)
    {
        int playerDestinationTile = myPlayer.currentTileIndex + diceValue + 1;
        int nextBase = BoardData.instance.GetNextBase(myPlayer.currentTileIndex, myPlayer.level, 1,false);

        bool playerHit = playerDestinationTile >= nextBase;

        return false;
    }
    bool NextBaseHitPlayer()
    {
        int nextBase = BoardData.instance.GetNextBase(myPlayer.currentTileIndex, myPlayer.level, 1,false);

        // GetNextBase gives the distance from the current tile, so the base's index is offset by it.
        BoardTile nextBaseTile = BoardData.instance.tiles[myPlayer.currentTileIndex + nextBase].GetComponent<BoardTile>();
        // Checks the next base tile for an enemy of this player's current piece object; both
        // base-related choices read this result.
        bool Hit_Enemy = nextBaseTile.HasEnemy(myPlayer.PlayerLevelObject.obj.GetComponent<PlayerObj>());

        return Hit_Enemy;
    }
}
