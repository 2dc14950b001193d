using System;
using Config;
using UnityEngine;
using Xunit;
using Player = LorvoNex.Player;

// The person's real skullybucks (the user's wallet) offered to survive an attack it can't pay for in the game.
public class WalletTests : OfflineGame
{
    const string Wallet = Ui + "RealWalletView/ConfirmWalletPanel/";

    [Fact]
    public void RealWallet_UseSpendsTheWalletAndSaves_CancelSpendsNothingAndEliminates()
    {
        int id = NewGame(GameMode.VS_COMPUTER, 2, PlayerColor.RED, skullybucks: 1000);
        var enemy = Seat(PlayerColor.GREEN);
        int real = UserProfileModel.instance.skullybucks, theirs = 0;
        Assert.Equal(1000, real);
        // when the computer has chosen a number die, the pieces are set so that it lands on the person (100 in the game)
        Action<GameObject> aim = die =>
        {
            int v = DiceController.ReadDiceValue(die.transform.localEulerAngles);
            if (v >= 5)
                return;
            Place(Me, 20);
            Place(enemy, 20 - v);
            Me.AddToMelsavoBucks(100 - Me.melsavoBucks);
            theirs = enemy.melsavoBucks;
        };
        AIMoveHelper.OnAIDiceButtonClicked += aim;
        try
        {
            OpeningRoll();
            UntilAttacked();
            Assert.Equal(1000, UserProfileModel.instance.skullybucks);
            Click(Wallet + "Use");
            Play(() => !Shown(Wallet + "Use") && Me.currentTileIndex != 19, "the payment");
            // the wallet pays what the game's skullybucks lack (300 - 100), the attacker gets the fee
            Assert.Equal(800, UserProfileModel.instance.skullybucks);
            Assert.Equal(0, Me.melsavoBucks);
            Assert.Equal(theirs + Statics.atackFee, enemy.melsavoBucks);
            Assert.True(Me.isActive);
            Assert.Equal(17, Me.currentTileIndex + 1);
            Play(() => Text(Ui + "RealWalletView/RealSkullybucks") == "800", "the wallet shown");
            RunUntil(() => Details(id).GetProperty("skullybucks").GetInt32() == 800, "the wallet on the server");

            UntilAttacked();
            Click(Wallet + "Cancel");
            Play(() => !Me.isActive, "the elimination");
            Assert.True(Board.IsGameOver());
            Assert.Equal(800, UserProfileModel.instance.skullybucks);
            Frames(10);
            System.Threading.Thread.Sleep(500);
            Frames(10);
            Assert.Equal(800, Details(id).GetProperty("skullybucks").GetInt32());
        }
        finally { AIMoveHelper.OnAIDiceButtonClicked -= aim; }
    }

    /// <summary>The person's turns (the piece moved from 2 by the smaller die) until the wallet is offered.</summary>
    void UntilAttacked(int turns = 20)
    {
        for (int turn = 0; turn < turns; turn++)
        {
            Play(() => Shown(Wallet + "Use") || MyRoll, "the wallet or the person's turn", 300f);
            if (Shown(Wallet + "Use"))
                return;
            Click(RollButton);
            Play(() => Shown(Dice + "1"), "the choice of a die");
            Alone(2);
            Click(Dice + (Die(1) <= Die(2) ? 1 : 2));
            EndTurn();
        }
        Assert.Fail("no attack in " + turns + " turns");
    }
}
