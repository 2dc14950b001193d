/*
 * Plays offline games against computer players to check the board rules as the person meets them:
 * setup and the opening roll, die values and cards, tiles, bases and the killer level, attacks,
 * wins, rule queries on the board data, and rerolls. Each test stages a position through RollFor's
 * placement callback, which runs after the dice settle and before a die is chosen, so the move
 * that follows starts from a known tile. Positions are 1-based: Place sets currentTileIndex to
 * position - 1, and the asserts add the 1 back.
 */
using System.Linq;
using System.Reflection;
using Config;
using UnityEngine;
using Xunit;
using Player = LorvoNex.Player;

// A person's offline game against computer players, from the menu through the "Play" views.
public class OfflineTests : OfflineGame
{
    [Fact]
    public void Setup_ComputerPlayersFillTheRoom_OpeningRoll_MyDieMovesThePiece()
    {
        NewGame(GameMode.VS_COMPUTER, 3, PlayerColor.GREEN);
        Assert.Equal("Waiting for players : 3/3", waiting);
        Play(() => Board != null && Board.players.Count(p => p.isActive) == 3, "the board");
        Assert.True(Seat(PlayerColor.RED).isAIPlayer && Seat(PlayerColor.ORANGE).isAIPlayer && !Me.isAIPlayer);
        Assert.False(Seat(PlayerColor.BLUE).isActive);
        OpeningRoll();
        // the opening roll's highest sum plays first
        var first = Board.players.Where(p => p.isActive).OrderByDescending(p => p.diceValue).First();
        Assert.Equal(first.myTurnId, Board.CurrentPlayerTurn);
        Assert.Equal("Starting Game. Turn of player : " + first.myTurnId, Text(Ui + "DebugText"));
        // the turn clock runs on the person's widget
        UntilMyTurn();
        Wait(1f);
        // After a second of the person's turn, the timer widget is at full size and its fill has
        // started.
        Assert.Equal(Vector3.one, Me.turnSkullObj.Timer.transform.localScale);
        Assert.True(Me.turnSkullObj.Clock.fillAmount > 0f);
        int value = RollFor(v => v < 5, v => Place(Me, 2));
        // The piece was put on position 2, so it ends on 2 + value, which is currentTileIndex 1 +
        // value.
        Play(() => Me.currentTileIndex == 1 + value && !Board.IsMyUserTurn, "the move of " + value);
    }

    [Fact]
    public void Dice_FiveGoesToTheNextBase_SixDrawsACardThatIsPlayed_TooFarIsNotValid()
    {
        NewGame(GameMode.VS_COMPUTER, 2, PlayerColor.RED);
        // From position 2, a five goes to the next base, base 2 on position 9.
        RollFor(v => v == 5, v => Alone(2));
        Play(() => !Board.IsMyUserTurn, "the move");
        Assert.Equal(9, Me.currentTileIndex + 1);
        RollFor(v => v == 6, v =>
        {
            Alone(2);
            // The decks are set before the six is chosen; the gold deck's card moves the piece one
            // base, from 2 to 9.
            Board.SetDecks("6,6~2,2");
            BoardController.OnCreateDeck();
        });
        Play(() => Shown(SilverDeck), "the decks");
        Click(Ui + "SelectCardView/SelectCardPanel/GoldDeck");
        Play(() => Status("MOVE 1 BASE"), "the card");
        Play(() => !Board.IsMyUserTurn, "the card's move");
        Assert.Equal(9, Me.currentTileIndex + 1);
        RollFor(v => v == 6, v =>
        {
            Alone(2);
            Board.SetDecks("4,4~2,2");
            BoardController.OnCreateDeck();
        });
        Play(() => Clickable(SilverDeck), "the decks");
        Click(SilverDeck);
        Play(() => Status("MOVE 3 BASE"), "the card");
        Play(() => !Board.IsMyUserTurn, "the card's move");
        // Three bases on from position 2 are 9, 17 and 25, which agrees with GetNextBase's 15
        // tiles for two bases in the rules test.
        Assert.Equal(25, Me.currentTileIndex + 1);
        // Placed at 92 - v, the piece would land on 92, past base 12 on position 91, so the move
        // is refused and the piece keeps its place; v stays between 2 and 4.
        int value = RollFor(v => v > 1 && v < 5, v => Place(Me, 92 - v));
        Play(() => Status("Not a valid move..."), "the message");
        Play(() => !Board.IsMyUserTurn, "the turn to pass");
        Assert.Equal(92 - value, Me.currentTileIndex + 1);
    }

    [Fact]
    public void Tiles_Collect_BuyBaseCancelAndBuy_Base12MakesKiller_KillerExemptFromJailZone()
    {
        NewGame(GameMode.VS_COMPUTER, 2, PlayerColor.RED);
        // Each stage places the piece v tiles before its target so it lands there: 14 collects, 49
        // is a base on sale, 91 is base 12, and 170 is the jail-zone space.
        RollFor(v => v < 5, v => Place(Me, 14 - v));
        int bucks = Me.melsavoBucks;
        Play(() => !Board.IsMyUserTurn, "the collection");
        Assert.Equal(bucks + 100, Me.melsavoBucks);

        const string buy = Ui + "BuyBaseView/BuyBasePanel/";
        RollFor(v => v < 5, v => Place(Me, 49 - v));
        Play(() => Shown(buy + "Cancel"), "the base offer");
        bucks = Me.melsavoBucks;
        Click(buy + "Cancel");
        Play(() => !Board.IsMyUserTurn, "the end of the turn");
        Assert.Equal(bucks, Me.melsavoBucks);
        Assert.Equal(49, Me.currentTileIndex + 1);

        // The balance is read inside the callback, after the computer players' turns, so only the
        // purchase can change it before the assert.
        RollFor(v => v < 5, v => { Place(Me, 49 - v); bucks = Me.melsavoBucks; });
        Play(() => Shown(buy + "Buy"), "the base offer");
        Click(buy + "Buy");
        Play(() => !Board.IsMyUserTurn, "the purchase");
        Assert.Equal(bucks - Statics.basePrice, Me.melsavoBucks);
        Assert.Equal(57, Me.currentTileIndex + 1);

        RollFor(v => v < 5, v => Place(Me, 91 - v));
        Play(() => !Board.IsMyUserTurn, "base 12");
        Assert.Equal(Level.KILLER, Me.level);

        // A killer placed at 170 - v lands on 170, the same tile as position 12 in the rules test,
        // and is not put in the jail zone.
        RollFor(v => v < 5, v => Place(Me, 170 - v, Level.KILLER));
        Play(() => !Board.IsMyUserTurn, "the jail zone space");
        Assert.False(Me.inJailZone);
        Assert.Equal(170, Me.currentTileIndex + 1);
    }

    [Fact]
    public void Attack_OnASpaceAndOnABase_FeePaidToTheAttacker_BothMoveToBases_TooPoorToPayIsOut()
    {
        NewGame(GameMode.VS_COMPUTER, 2, PlayerColor.RED);
        var enemy = Seat(PlayerColor.GREEN);
        // The enemy stands on 20 and the person lands on it; afterwards the enemy goes back to
        // base 17 and the attacker goes on to base 25, the bases on either side of the tile.
        RollFor(v => v < 4, v => { Place(enemy, 20); Place(Me, 20 - v); });
        int mine = Me.melsavoBucks, theirs = enemy.melsavoBucks;
        Play(() => !Board.IsMyUserTurn, "the attack");
        Assert.Equal(mine + Statics.atackFee, Me.melsavoBucks);
        Assert.Equal(theirs - Statics.atackFee, enemy.melsavoBucks);
        Assert.Equal(17, enemy.currentTileIndex + 1);
        Assert.Equal(25, Me.currentTileIndex + 1);

        // on a base: the same, and no offer to buy it
        RollFor(v => v < 5, v => { Place(enemy, 49); Place(Me, 49 - v); mine = Me.melsavoBucks; theirs = enemy.melsavoBucks; });
        Play(() => !Board.IsMyUserTurn, "the attack on base 7");
        Assert.Equal(mine + Statics.atackFee, Me.melsavoBucks);
        Assert.Equal(theirs - Statics.atackFee, enemy.melsavoBucks);
        Assert.Equal(41, enemy.currentTileIndex + 1);
        Assert.Equal(57, Me.currentTileIndex + 1);

        // a computer player with less than the fee can't pay: it is out, as a person without a wallet is
        enemy.AddToMelsavoBucks(Statics.atackFee - 1 - enemy.melsavoBucks);
        RollFor(v => v < 4, v => { Place(enemy, 20); Place(Me, 20 - v); });
        Play(() => !enemy.isActive, "the computer player out");
    }

    // Team play (RED and ORANGE against GREEN and BLUE): landing where a team-mate stands beside an
    // enemy attacks the enemy alone; the team-mate keeps its skullybucks and its place on the tile.
    [Fact]
    public void Attack_TeamMateBesideTheEnemy_OnlyTheEnemyPays()
    {
        NewGame(GameMode.VS_COMPUTER, 4, PlayerColor.RED);
        Player mate = Seat(PlayerColor.ORANGE), enemy = Seat(PlayerColor.GREEN);
        int mine = 0, mates = 0, theirs = 0;
        RollFor(v => v < 4, v =>
        {
            // The team type is set after the game has started, just before the die is chosen; BLUE
            // is moved to 63 so only three pieces meet on position 20.
            GameModel.instance.gameType = GameType.VS_TEAM;
            Place(Seat(PlayerColor.BLUE), 63);
            Place(mate, 20);
            Place(enemy, 20);
            Place(Me, 20 - v);
            (mine, mates, theirs) = (Me.melsavoBucks, mate.melsavoBucks, enemy.melsavoBucks);
        });
        Play(() => !Board.IsMyUserTurn, "the attack");
        Assert.Equal(mine + Statics.atackFee, Me.melsavoBucks);
        Assert.Equal(theirs - Statics.atackFee, enemy.melsavoBucks);
        Assert.Equal(mates, mate.melsavoBucks);
        Assert.Equal(20, mate.currentTileIndex + 1);
        // The mate's piece object must still be in the list of tile index 19 (position 20), not
        // only carry that index.
        Assert.Contains(mate.PlayerLevelObject.obj.GetComponent<PlayerObj>(),
            Me.GetComponentInParent<PlayerController>().GetTile(19).GetComponent<BoardTile>().playerObjLst);
    }

    [Fact]
    public void Win_KillerEliminatesABaserunner_ThenReachesBase1_RewardCredited()
    {
        int id = NewGame(GameMode.VS_COMPUTER, 3, PlayerColor.RED);
        var enemy = Seat(PlayerColor.GREEN);
        // The killer, placed at 162 - v, lands where the GREEN baserunner stands on 20, and the
        // test expects that meeting to eliminate it.
        RollFor(v => v < 5, v => { Place(enemy, 20); Place(Me, 162 - v, Level.KILLER); });
        Play(() => !enemy.isActive, "the elimination");
        Play(() => !Board.IsMyUserTurn, "the end of the turn");
        Assert.Equal(2, Board.ActivePlayersCount());
        // The killer's last base is 181 (GetLastBaseIndex in the rules test), and reaching it is
        // shown here as reaching base 1.
        RollFor(v => v < 5, v => Place(Me, 181 - v, Level.KILLER));
        Play(() => Shown(Ui + "WinScreen/Home"), "the win screen");
        Assert.Equal("Base 1 reached by skuller", Text(Ui + "WinScreen/Message"));
        Assert.Equal("50", Text(Ui + "WinScreen/BucksWon/Amount"));
        RunUntil(() => Details(id).GetProperty("skullybucks").GetInt32() == 50, "the reward on the server");
        Click(Ui + "WinScreen/Home");
        RunUntil(() => Screen == "MainMenu", "the main menu");
    }

    [Fact]
    public void Win_TheLastOpponentEliminated_GameOver()
    {
        NewGame(GameMode.VS_COMPUTER, 2, PlayerColor.RED);
        var enemy = Seat(PlayerColor.GREEN);
        // With two players, the one elimination ends the game, so there is no second roll and no
        // bucks are shown.
        RollFor(v => v < 5, v => { Place(enemy, 20); Place(Me, 162 - v, Level.KILLER); });
        Play(() => Shown(Ui + "WinScreen/Home"), "the win screen");
        Assert.False(enemy.isActive);
        Assert.True(Board.IsGameOver());
        Assert.Equal("Skuller Attacked Baserunner", Text(Ui + "WinScreen/Message"));
        Assert.False(Shown(Ui + "WinScreen/BucksWon"));
    }

    [Fact]
    public void Rules_NextAndLastBase_ValidMoves_ReverseTiles_GameOver()
    {
        NewGame(GameMode.VS_COMPUTER, 2, PlayerColor.RED);
        UntilMyTurn();
        var rules = Me.GetComponentInParent<PlayerController>();
        Assert.Equal(7, Board.GetNextBase(1, Level.BASERUNNER));         // position 2: base 2 at 9
        // Two bases on from position 2 is position 17, 15 tiles away.
        Assert.Equal(15, Board.GetNextBase(1, Level.BASERUNNER, 2, true));
        Assert.Equal(2, Board.GetLastBase(88, Level.BASERUNNER));           // base 12 at 91
        Assert.Equal(181, Board.GetLastBaseIndex(Level.KILLER));
        // Index 88 is position 89, so a 2 reaches base 12 on 91 and a 3 overshoots; index 176 is
        // position 177, so a killer's 4 reaches 181 and a 5 overshoots.
        Assert.True(rules.IsValidMove(88, Level.BASERUNNER, 2));
        Assert.False(rules.IsValidMove(88, Level.BASERUNNER, 3));
        Assert.True(rules.IsValidMove(176, Level.KILLER, 4));
        Assert.False(rules.IsValidMove(176, Level.KILLER, 5));
        Assert.Equal(169, Board.GetTileIndexForReverseDirection(11));      // position 12 is also 170
        Assert.Equal(11, Board.GetTileIndexForReverseDirection(169));
        Place(Seat(PlayerColor.GREEN), 17);
        // With GREEN on base 17, the next free base after index 10 (position 11) is 25, and the
        // previous free base before index 20 (position 21) is 9.
        Assert.Equal(25, Board.GetNextUnoccupiedBaseIndex(10, Level.BASERUNNER));
        Assert.Equal(9, Board.GetPreviousUnoccupiedBaseIndex(20));
        Assert.False(Board.IsGameOver());
    }

    [Fact]
    public void Reroll_OfferedWhenADieRestsOnAnEdge()
    {
        NewGame(GameMode.VS_COMPUTER, 2, PlayerColor.RED);
        UntilMyTurn();
        DiceSwipeControl.DiceRollCompleted tilt = null;
        // tilt is declared first so the handler can remove itself: it fires once, on the next
        // completed roll, and turns die 1 to 45 degrees so that it rests on an edge.
        tilt = () =>
        {
            DiceSwipeControl.OnDiceRollCompleted -= tilt;
            DiceController.instance.diceList[0].transform.rotation = Quaternion.Euler(45f, 0f, 0f);
        };
        DiceSwipeControl.OnDiceRollCompleted += tilt;
        try
        {
            Click(RollButton);
            // The roll button becoming clickable again is the reroll offer; the finally block
            // removes the handler in case the roll never completed.
            Play(() => Clickable(RollButton), "the reroll");
        }
        finally
        {
            DiceSwipeControl.OnDiceRollCompleted -= tilt;
        }
        Assert.Equal("ReRoll", Find(Ui + "RollDiceView/RollDicePanel/RollDiceImage").GetComponent<UnityEngine.UI.Image>().overrideSprite.name);
        Assert.False(Shown(Ui + "RollDiceView/RollDicePanel/GetOutOfJail"));
        Click(RollButton);
        Play(() => Shown(Dice + "1"), "the choice of a die");
        Assert.True(Die(1) > 0 && Die(2) > 0);
        Alone(2);
        int value = Die(1) <= Die(2) ? Die(1) : Die(2);
        Click(Dice + (Die(1) <= Die(2) ? 1 : 2));
        EndTurn();
        // A six is not checked because it draws a card; a 5 goes to base 2 on position 9, and
        // lower values go to 2 + value.
        if (value < 6)
            Assert.Equal(value == 5 ? 9 : 2 + value, Me.currentTileIndex + 1);

        // a computer player's reroll is rolled, even with a jail card held (the card is for a first roll)
        Player ai = Seat(PlayerColor.GREEN);
        // The held card count is private, so it is set and read through reflection.
        FieldInfo cards = typeof(Player).GetField("numberOfGOJCards", BindingFlags.NonPublic | BindingFlags.Instance);
        tilt = () =>
        {
            DiceSwipeControl.OnDiceRollCompleted -= tilt;
            // The card is given during the computer player's roll, so it holds one when the reroll
            // is offered; still holding it afterwards shows that the reroll was rolled instead of
            // the card being used.
            cards.SetValue(ai, 1);
            DiceController.instance.diceList[0].transform.rotation = Quaternion.Euler(45f, 0f, 0f);
        };
        DiceSwipeControl.OnDiceRollCompleted += tilt;
        try
        {
            Play(() => MyRoll, "the computer player's turn");
        }
        finally
        {
            DiceSwipeControl.OnDiceRollCompleted -= tilt;
        }
        Assert.Equal(1, cards.GetValue(ai));
    }
}
