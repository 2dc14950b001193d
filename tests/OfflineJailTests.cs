/*
 * Drives the person's piece into jail, either by landing on position 12 or by drawing a silver
 * card, and then checks each way out: three skipped turns, paying the bank, rolling doubles, and a
 * held get-out-of-jail card. The card can be used from the dice panel, at the draw, or from the
 * release options. The helpers build on OfflineGame: ToJail and DrawGetOutOfJailCard stage a
 * wanted die through RollFor, and ReleaseOption waits for the person's turn, so each one expects
 * the person's turn to come next.
 */
using Config;
using Xunit;

// Jail and its release options, and the get-out-of-jail cards, as the person meets them.
public class OfflineJailTests : OfflineGame
{
    const string Release = Ui + "ReleaseFromJailView/ReleaseOptionsPanel/";
    const string GojCount = Ui + "PlayerGOJCardView/GOJPanel/Count";

    void ToJail()
    {
        // Any die under 5 is taken, and the piece is first placed at 12 - v so that it lands on
        // position 12; for v = 3 it starts on 9. Fives and sixes are avoided because they move to
        // the next base or draw a card.
        RollFor(v => v < 5, v => Place(Me, 12 - v));
        Play(() => !Board.IsMyUserTurn, "the jail");
        Assert.True(Me.inJailZone);
    }

    void ReleaseOption(string button)
    {
        UntilMyTurn();
        Play(() => Clickable(Release + button), "the release options");
        Click(Release + button);
        Play(() => !Board.IsMyUserTurn, "the end of the turn");
    }

    void DrawGetOutOfJailCard()
    {
        RollFor(v => v == 6, v =>
        {
            Alone(2);
            // The decks are set and rebuilt inside the placement callback, before the six is
            // chosen, so the draw on landing comes from them.
            Board.SetDecks("1,1~1,1");
            BoardController.OnCreateDeck();
        });
        Play(() => Clickable(SilverDeck), "the decks");
        Click(SilverDeck);
        Play(() => Clickable(Hold), "the card");
    }

    [Fact]
    public void Jail_FromASpaceOrACard_SkipThreeTurns_PayTheBank_RollDoubles()
    {
        NewGame(GameMode.VS_COMPUTER, 2, PlayerColor.RED);
        ToJail();
        for (int left = 3; left > 0; left--)
        {
            UntilMyTurn();
            Play(() => Shown(Release + "Skip/Text"), "the release options");
            // The label counts down: with 3 turns left it reads "Skip 3 Turns", and with 1 left it
            // reads "Skip 1 Turn".
            Assert.Equal("Skip " + left + (left > 1 ? " Turns" : " Turn"), Text(Release + "Skip/Text"));
            Assert.True(Me.inJailZone);
            ReleaseOption("Skip");
        }
        Assert.False(Me.inJailZone);
        Assert.Equal(9, Me.currentTileIndex + 1);

        ToJail();
        UntilMyTurn();
        int bucks = Me.melsavoBucks;
        ReleaseOption("PayToBank");
        Assert.False(Me.inJailZone);
        Assert.Equal(bucks - 500, Me.melsavoBucks);
        Assert.Equal(9, Me.currentTileIndex + 1);

        // sent by a card this time; rolled in jail, doubles free the piece, other rolls count as skipped turns
        RollFor(v => v == 6, v =>
        {
            Alone(2);
            Board.SetDecks("0,0~0,0");
            BoardController.OnCreateDeck();
        });
        Play(() => Clickable(SilverDeck), "the decks");
        Click(SilverDeck);
        Play(() => !Board.IsMyUserTurn, "the jail");
        Assert.True(Me.inJailZone);
        // skipped counts the rolls in jail without doubles. Doubles end the loop; after the third
        // miss the piece is freed, so it is sent back and the count restarts. For example, rolls
        // of 1-2, 3-4 and 5-1 give counts of 1, 2 and 3 and free the piece. The cap of 20 turns
        // ends a run that never rolls doubles.
        for (int turn = 0, skipped = 0; ; turn++)
        {
            Assert.True(turn < 20, "no doubles");
            UntilMyTurn();
            Click(RollButton);
            Play(() => !Board.IsMyUserTurn || Shown(Dice + "1"), "the dice");
            bool doubles = Die(1) == Die(2);
            // A roll without doubles can end the turn with no die to choose, so a die is clicked
            // only while the turn is still the person's; a six on die 1 is passed over for die 2.
            if (Board.IsMyUserTurn)
                Click(Dice + (Die(1) == 6 ? 2 : 1));
            Play(() => !Board.IsMyUserTurn, "the end of the turn");
            skipped = doubles ? 0 : skipped + 1;
            Assert.Equal(!doubles && skipped < 3, Me.inJailZone);
            if (doubles)
                break;
            if (skipped == 3)
            {
                ToJail();
                skipped = 0;
            }
        }
    }

    [Fact]
    public void GetOutOfJailCard_HeldAndCounted_UsedFromTheDicePanel_UsedAtOnce_UsedInJail()
    {
        NewGame(GameMode.VS_COMPUTER, 2, PlayerColor.RED);
        DrawGetOutOfJailCard();
        Click(Hold);
        Play(() => !Board.IsMyUserTurn, "the end of the turn");
        Assert.Equal("1", Text(GojCount));

        UntilMyTurn();
        Assert.Equal("1", Text(Ui + "RollDiceView/RollDicePanel/GetOutOfJail/Count"));
        Alone(2);
        Click(Ui + "RollDiceView/RollDicePanel/GetOutOfJail/UseCard");
        Play(() => !Board.IsMyUserTurn, "the card's move");
        Assert.Equal(9, Me.currentTileIndex + 1);
        Assert.False(Shown(GojCount));

        DrawGetOutOfJailCard();
        Click(Ui + "HoldGOJCardView/HoldCardPanel/Use");
        Play(() => !Board.IsMyUserTurn, "the card's move");
        Assert.Equal(9, Me.currentTileIndex + 1);
        Assert.False(Shown(GojCount));

        // held, then jailed: the card is offered at once (skipped here), then among the release options
        DrawGetOutOfJailCard();
        Click(Hold);
        Play(() => !Board.IsMyUserTurn, "the end of the turn");
        RollFor(v => v < 5, v => Place(Me, 12 - v));
        // Once the piece is jailed with a card held, the card is offered at once; skipping the
        // offer keeps the card for the release options on the next turn.
        Play(() => Clickable(Ui + "UseGOJCardView/UseCardPanel/Skip"), "the card offer");
        Click(Ui + "UseGOJCardView/UseCardPanel/Skip");
        Play(() => !Board.IsMyUserTurn, "the end of the turn");
        Assert.True(Me.inJailZone);
        Assert.Equal("1", Text(GojCount));
        ReleaseOption("UseGOJCard");
        Assert.False(Me.inJailZone);
        Assert.False(Shown(GojCount));
    }
}
