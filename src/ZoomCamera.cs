/*
 * Zooms the camera in response to game events through CameraController's animator playback. A zoom
 * in plays the named animation forward. A zoom out plays its "_REVERSE" clip with speed -1. A
 * finished forward animation raises an event for its target: dice, silver or gold deck, or jail
 * zone. A finished reverse raises the matching zoom-out event. The static zoomCount rises on every
 * zoom in and out, so while they alternate an odd count follows a zoom in. In test mode no
 * completion events are raised.
 */
using System;
using UnityEngine;
using LorvoNex;

public class ZoomCamera : CameraController
{
    //Static Declarations
    public static Action OnDiceZoomPlayed;
    public static Action<Config.DeckColor> OnCardZoomPlayed;
    public static Action OnDiceZoomOut;
    public static Action OnCurrentPlayerDiceZoomOut;
    public static Action<Config.DeckColor> OnCardZoomOut;
    public static Action<int> OnJailZoneZoomPlayed;
    public static Action OnJailZoneZoomOutPlayed;
    public static int zoomCount;

    //Member Declarations    
    private bool skipTurn;
    /// <summary>
    /// Set when the dice zoom finishes and read when its reverse finishes.
    /// </summary>
    private bool isMyUserTurn;

    private void Awake()
    {
        PhotonRPCController.OnSendRollDiceMsg += ZoomInCamera;
        RollDiceView.OnTestRollDice += ZoomInCamera;
        ShuffleCards.OnCardZoomIn += ZoomInCamera;
        BoardTile.OnJailZoneZoomIn += ZoomInCamera;
        BoardTile.OnJailZoneZoomOut += ZoomOutCamera;
        BoardController.OnZoomOutCamera +=  ZoomOutCamera;
        ShuffleCards.OnZoomOutCamera += ZoomOutCamera;
        OnAnimationCompleted += ZoomAnimationCompleted;
        OnReverseAnimationCompleted += ZoomReverseAnimationCompleted;
        Player.OnResetZoomedCamera += ZoomOutCameraForIdeal;
        zoomCount = 0;
    }



    private void OnDestroy()
    {
        PhotonRPCController.OnSendRollDiceMsg -= ZoomInCamera;
        RollDiceView.OnTestRollDice -= ZoomInCamera;
        ShuffleCards.OnCardZoomIn -= ZoomInCamera;
        BoardTile.OnJailZoneZoomIn -= ZoomInCamera;
        BoardTile.OnJailZoneZoomOut -= ZoomOutCamera;
        BoardController.OnZoomOutCamera -= ZoomOutCamera;
        ShuffleCards.OnZoomOutCamera -= ZoomOutCamera;
        OnAnimationCompleted -= ZoomAnimationCompleted;
        OnReverseAnimationCompleted -= ZoomReverseAnimationCompleted;
        Player.OnResetZoomedCamera -= ZoomOutCameraForIdeal;
    }



    public void TestZoomIn()
    {
        ZoomInCamera(Config.CameraAnimations.FOCUS_DICE);
    }    



    public void ZoomInCamera(Config.CameraAnimations animationId)
    {
        if (!Config.Statics.isTestMode)
            StartCameraAnimation();

        // A speed of 1 marks forward play; ZoomAnimationCompleted ignores completions while speed
        // is -1.
        speed = 1;
        GetComponent<Animator>().SetInteger("animationId", (int)animationId);
        var isAnimOn = GetComponent<Animator>().enabled;
        currentAnimation = animationId;
        zoomCount++;        

        // A disabled animator is turned on and given 0.1 seconds before playing. The animation id
        // travels as worker data; otherwise it plays at once.
        if (!isAnimOn)
        {
            SetAnimatorOnOff(true);
            var worker = Utils.CreateCoroutineWorker();
            worker.objData = currentAnimation;
            worker.OnCoroutineCompleted += PlayCameraAnimation;
            worker.StartWaitCoroutine(0.1f);

        }

        else
            PlayCameraAnimation(currentAnimation);
    }



    public void ZoomOutCameraForIdeal(bool onlyForFirstTurn, int savedZoomCount)
    {
        bool onlyFirstTurnCondition;

        if (onlyForFirstTurn)
            onlyFirstTurnCondition = BoardData.instance.isFirstTurnBattle;
        else
            onlyFirstTurnCondition = true;



        // It zooms out only if dice focus is current, the count is odd and unchanged since the
        // caller saved it. For example, saved 3 and still 3 goes to 4; if the count is now 5,
        // nothing happens.
        if (currentAnimation == Config.CameraAnimations.FOCUS_DICE            
            && onlyFirstTurnCondition
            && zoomCount % 2 != 0
            && zoomCount == savedZoomCount
            )
        {
            ZoomOutCamera();
            // Changed after the reverse clip has started, so unless another zoom changes it first,
            // its completion matches no case and raises no dice zoom-out events.
            currentAnimation = Config.CameraAnimations.IDEAL;
        }

    }



    public void ZoomOutCamera()
    {
        zoomCount++;

        speed = -1;
        // For example, FOCUS_DICE plays the clip "FOCUS_DICE_REVERSE".
        PlayCameraAnimation(currentAnimation.ToString() + "_REVERSE");
    }



    private void ZoomAnimationCompleted()
    {
        if (speed == -1)
            return;

        if (Config.Statics.isTestMode)
            return;

        ZoomPlayed();
    }



    private void ZoomPlayed()
    {
        if (Config.Statics.isTestMode)
            return;

        switch (currentAnimation)
        {
            case Config.CameraAnimations.FOCUS_DICE:
                // The turn is stored for the zoom out, but the event needs the user's own turn or
                // auto play.
                isMyUserTurn = BoardData.instance.IsMyUserOrAITurn;
                if (BoardData.instance.IsMyUserTurn || BoardData.instance.IsAutoPlay)
                    OnDiceZoomPlayed();

                break;


            case Config.CameraAnimations.FOCUS_BULLPIN1:
                OnCardZoomPlayed(Config.DeckColor.SILVER);
                break;


            case Config.CameraAnimations.FOCUS_BULLPIN2:
                OnCardZoomPlayed(Config.DeckColor.GOLD);
                break;


            case Config.CameraAnimations.FOCUS_JAIL_ZONE:
                // This is the only completion event checked for listeners before it is raised.
                if (OnJailZoneZoomPlayed != null)
                OnJailZoneZoomPlayed(BoardData.instance.CurrentPlayerTurn);
                
                break;
        }
    }



    private void ZoomReverseAnimationCompleted()
    {
        if (Config.Statics.isTestMode)
            return;

        switch (currentAnimation)
        {
            case Config.CameraAnimations.FOCUS_DICE:
                OnDiceZoomOut();

                // Only raised when the dice zoom in finished on the user's or an AI's turn.
                if(isMyUserTurn)
                    OnCurrentPlayerDiceZoomOut();

                break;


            case Config.CameraAnimations.FOCUS_BULLPIN1:                
                OnCardZoomOut(Config.DeckColor.SILVER);
                break;


            case Config.CameraAnimations.FOCUS_BULLPIN2:
                OnCardZoomOut(Config.DeckColor.GOLD);
                break;


            case Config.CameraAnimations.FOCUS_JAIL_ZONE:
                OnJailZoneZoomOutPlayed();
                break;
        }
    }



    private void SetSkipTurn(bool on)
    {
        skipTurn = on;
        ZoomOutCamera();
    }
}
