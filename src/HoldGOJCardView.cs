/*
 * Shows a hold-or-use choice for a GOJ card when JailController asks for it, and hides it on
 * BoardController.OnShowHideUI. A human picks with the buttons. For autoplay the panel is made
 * non-interactable and, after 1 s, a random pick presses a button on the player's behalf. Either
 * way the chosen button turns red, and after 0.5 s OnCallHoldGOJCardRPC gets true for hold, the
 * panel is hidden and both buttons turn white again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class HoldGOJCardView : MonoBehaviour
{
    //--- Public Variables ---
    public GameObject holdCardPanel;
    public Button getOutOfJailButton;
    public Button useGOJButton;

    //--- Public Delegates ---
    public static Action<bool> OnCallHoldGOJCardRPC;

    void Awake()
    {

        JailController.OnShowHoldCardUI += ShowHoldCardUI;
        BoardController.OnShowHideUI += ShowPanel;
    }

    void OnDestroy()
    {
        JailController.OnShowHoldCardUI -= ShowHoldCardUI;
        BoardController.OnShowHideUI -= ShowPanel;
    }

    void ShowHoldCardUI(bool on, bool isAutoPlay = false)
    {
        // Autoplay turns input off so a human can't click while the AI is choosing.
        SetPanelInteractable(!isAutoPlay);
        ShowPanel(on);

        if (isAutoPlay)
        {
            WaitAndPlayAIMove();
        }
    }

    void SetPanelInteractable(bool on)
    {
        holdCardPanel.GetComponent<CanvasGroup>().interactable = on;
    }

    void ShowPanel(bool on)
    {
        holdCardPanel.SetActive(on);
    }

    void WaitAndPlayAIMove()
    {
        // 0 -> HOLD_GOJ_CARD; 1 -> USE_GOJ_CARD
        int moveType = UnityEngine.Random.Range(0, 2);

        // The int overload of Random.Range excludes its upper bound, so moveType is 0 or 1; the
        // worker carries it as objData to PlayAIMove after 1 s.
        CoroutineWorker cw = Utils.CreateCoroutineWorker();
        cw.objData = moveType;
        cw.OnCoroutineCompleted += PlayAIMove;
        cw.StartWaitCoroutine(1f);
    }

    void PlayAIMove(object data)
    {
        int moveType = (int)data;
        if (moveType == 0)
        {
            OnHoldGOJClicked();
        }
        else
        {
            OnUseGOJClicked();
        }
    }

    public void OnHoldGOJClicked()
    {
        // Input is turned off at once so a second click can't start another 0.5 s worker before
        // the first one reports.
        SetPanelInteractable(false);
        getOutOfJailButton.transform.GetComponent<Image>().color = Color.red;

        CoroutineWorker cw = Utils.CreateCoroutineWorker();
        cw.objData = "Hold";
        cw.OnCoroutineCompleted += OnButtonSelected;
        cw.StartWaitCoroutine(0.5f);
    }

    public void OnUseGOJClicked()
    {
        SetPanelInteractable(false);
        useGOJButton.transform.GetComponent<Image>().color = Color.red;

        CoroutineWorker cw = Utils.CreateCoroutineWorker();
        cw.objData = "Use";
        cw.OnCoroutineCompleted += OnButtonSelected;
        cw.StartWaitCoroutine(0.5f);
    }

    void OnButtonSelected(object obj)
    {
        // Only the exact string "Hold" counts as hold; "Use" or any other value is sent as false.
        bool isHold = obj.ToString() == "Hold" ? true : false;
        OnCallHoldGOJCardRPC(isHold);
        // Called with false, this hides the panel and also turns input back on for the next time
        // it is shown.
        ShowHoldCardUI(false);

        getOutOfJailButton.transform.GetComponent<Image>().color = Color.white;
        useGOJButton.transform.GetComponent<Image>().color = Color.white;
    }
}
