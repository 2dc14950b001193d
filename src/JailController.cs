/*
 * Routes jail decisions between player logic, networked RPCs and the UI. It listens for player and
 * Photon RPC events, reads the current turn from BoardData, and re-raises the matching static
 * action with that turn index so other components can carry it out. Subscriptions are added in
 * Awake and removed in OnDestroy, so the listeners stay attached only while this object exists.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class JailController : MonoBehaviour
{
    public static Action<bool, bool> OnShowHoldCardUI;
    public static Action<bool, bool> OnShowUseCardUI;

    public static Action<int> OnMoveOutOfJail;
    public static Action<int> OnHoldGOJCard;
    public static Action<int> OnSkipGOJCard;
    public static Action<int> OnPayToBank;
    public static Action<int> OnSkipTurn;
    public static Action<int, bool> OnUseGOJCard;
    public static Action<int, bool> OnUseImmediateGOJCard;
    public static Action<int> OnCheckGOJExist;

    void Awake()
    {
        LorvoNex.Player.OnProcessGetOutOfJailCard += ProcessGetOutOfJailCard;
        LorvoNex.Player.OnProcessUseGOJ += ProcessUseGOJCard;
        PhotonRPCController.OnHoldGOJCardRPCReceived += HoldGOJCard;
        PhotonRPCController.OnReleaseJailOptionReceived += ProcessReleaseFromJailOption;
        PhotonRPCController.OnUseGOJCardRPCReceived += UseGOJCard;
        ZoomCamera.OnJailZoneZoomOutPlayed += CheckGOJExists;
    }
    void OnDestroy()
    {
        LorvoNex.Player.OnProcessGetOutOfJailCard -= ProcessGetOutOfJailCard;
        LorvoNex.Player.OnProcessUseGOJ -= ProcessUseGOJCard;
        PhotonRPCController.OnHoldGOJCardRPCReceived -= HoldGOJCard;
        PhotonRPCController.OnReleaseJailOptionReceived -= ProcessReleaseFromJailOption;
        PhotonRPCController.OnUseGOJCardRPCReceived -= UseGOJCard;
        ZoomCamera.OnJailZoneZoomOutPlayed -= CheckGOJExists;
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Passes on whether this is the local player together with BoardData's auto-play flag, so the
    /// UI listener can decide how to present the hold-card choice.
    /// </summary>
    void ProcessGetOutOfJailCard(bool isMyPlayer)
    {
        OnShowHoldCardUI(isMyPlayer, BoardData.instance.IsAutoPlay);
    }

    void ProcessUseGOJCard(bool isMyPlayer)
    {
        OnShowUseCardUI(isMyPlayer, BoardData.instance.IsAutoPlay);
    }

    /// <summary>
    /// Holding keeps the card for the current turn's player. Declining spends it at once, passing
    /// true as the second argument of OnUseImmediateGOJCard.
    /// </summary>
    void HoldGOJCard(bool isHold)
    {
        if (isHold)
        {
            OnHoldGOJCard(BoardData.instance.CurrentPlayerTurn);
            return;
        }

        int currentPlayerTurn = BoardData.instance.CurrentPlayerTurn;
        OnUseImmediateGOJCard(currentPlayerTurn, true);
    }

    /// <summary>
    /// Using the card passes true as the second argument, unlike the USE_GOJ_CARD release option
    /// below, which passes false. Not using it fires the skip action.
    /// </summary>
    void UseGOJCard(bool isUsed)
    {
        int currentPlayerTurn = BoardData.instance.CurrentPlayerTurn;
        if (isUsed)
            OnUseGOJCard(currentPlayerTurn, true);
        else
            OnSkipGOJCard(currentPlayerTurn);
    }

    void ProcessReleaseFromJailOption(string option)
    {
        int currentPlayerTurn = BoardData.instance.CurrentPlayerTurn;
        // The option string must match a ReleaseFromJailOptions member name exactly, or Enum.Parse
        // throws; any member without a case below raises nothing.
        Config.ReleaseFromJailOptions releaseFromJailOption = (Config.ReleaseFromJailOptions)System.Enum.Parse(typeof(Config.ReleaseFromJailOptions), option);

        switch (releaseFromJailOption)
        {
            case Config.ReleaseFromJailOptions.PAY_TO_BANK:
                OnPayToBank(currentPlayerTurn);
                break;

            case Config.ReleaseFromJailOptions.SKIP_TURN:
                OnSkipTurn(currentPlayerTurn);
                break;

            case Config.ReleaseFromJailOptions.USE_GOJ_CARD:
                OnUseGOJCard(currentPlayerTurn, false);
                break;
        }
    }

    void CheckGOJExists()
    {
        int currentPlayerTurn = BoardData.instance.CurrentPlayerTurn;
        OnCheckGOJExist(currentPlayerTurn);
    }
}
