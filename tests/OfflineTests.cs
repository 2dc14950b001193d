using System.Linq;
using Config;
using UnityEngine;
using Xunit;

// The jobs of a person's offline game against computer players, from the menu through the "Play" views.
public class OfflineTests : OfflineGame
{
    [Fact]
    public void Setup_ComputerPlayersFillTheRoom_OpeningRoll_MyDieMovesThePiece()
    {
        NewGame(GameMode.VS_COMPUTER, 3, PlayerColor.GREEN);
        RunUntil(() => Shown("Canvas/WaitingScreen/SearchText"), "the waiting screen");
        Assert.Equal("Waiting for players : 3/3", Text("Canvas/WaitingScreen/SearchText"));
        Play(() => Board != null && Board.players.Count(p => p.isActive) == 3, "the board");
        Assert.True(Seat(PlayerColor.RED).isAIPlayer && Seat(PlayerColor.ORANGE).isAIPlayer && !Me.isAIPlayer);
        Assert.False(Seat(PlayerColor.BLUE).isActive);
        UntilMyTurn();
        // the opening roll's highest sum plays first
        var first = Board.players.Where(p => p.isActive).OrderByDescending(p => p.diceValue).First();
        Assert.Equal("Starting Game. Turn of player : " + first.myTurnId, Text(Ui + "DebugText"));
        // the turn clock runs on the person's widget
        Assert.Equal(Vector3.one, Me.turnSkullObj.Timer.transform.localScale);
        Assert.True(Me.turnSkullObj.Clock.fillAmount > 0f);
        int value = RollFor(v => v < 5, v => Place(Me, 2));
        Play(() => Me.currentTileIndex == 1 + value && !Board.IsMyUserTurn, "the move of " + value);
    }
}
