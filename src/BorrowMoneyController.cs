using System;
using UnityEngine;
using LorvoNex;

/// <summary>
/// Team play: asks the team-mate for Skullybucks. The borrow button is usable while the team-mate
/// has money, and again once the answer has come back.
/// </summary>
public class BorrowMoneyController : MonoBehaviour
{
    public static Action<bool> OnEnableBorrowMoneyUI;
    /// <summary>
    /// teamId, requesting turn id; sent to the room by PhotonRPCController.
    /// </summary>
    public static Action<int, int> OnCallBorrowMoneyRPC;

    void Awake()
    {
        Player.OnSetBorrowMoneyView += SetBorrowMoneyView;
        Player.OnShowLendMoneyReceivedPopup += LendResponseReceived;
    }

    void OnDestroy()
    {
        Player.OnSetBorrowMoneyView -= SetBorrowMoneyView;
        Player.OnShowLendMoneyReceivedPopup -= LendResponseReceived;
    }

    /// <summary>
    /// Raised for every other player when their Skullybucks change.
    /// </summary>
    void SetBorrowMoneyView(bool hasMoney, int teamId)
    {
        if (!BoardData.instance.isTeamPlay || teamId != BoardData.instance.MyTeamId())
            return;

        OnEnableBorrowMoneyUI(hasMoney);
    }

    void LendResponseReceived(int amount)
    {
        OnEnableBorrowMoneyUI(true);
    }

    public void SendBorrowRequest()
    {
        BoardData board = BoardData.instance;
        OnCallBorrowMoneyRPC(board.MyTeamId(), (int)board.MyPlayerColor);
    }
}
