/*
 * Shows the use-card panel when JailController asks, and passes on the player's choice. A human
 * picks with the buttons. For a computer the buttons are disabled, and one second later PlayAIMove
 * chooses use. SelectOption then disables both buttons, tints the chosen one red and waits half a
 * second. After that, OnOptionSelected raises OnCallUseGOJCardRPC, hides the panel and turns both
 * buttons white again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel asking a jailed player holding a get-out-of-jail card whether to use it now. Computer
/// players always use it, after one second.
/// </summary>
public class UseGOJCardView : MonoBehaviour
{
    public GameObject useCardPanel;
    public Button useButton;
    public Button skipButton;

    public static Action<bool> OnCallUseGOJCardRPC;

    void Awake()
    {
        JailController.OnShowUseCardUI += ShowUseCardUI;
        BoardController.OnShowHideUI += ShowPanel;
        useButton.onClick.AddListener(OnUseClicked);
        skipButton.onClick.AddListener(OnSkipClicked);
    }

    void OnDestroy()
    {
        JailController.OnShowUseCardUI -= ShowUseCardUI;
        BoardController.OnShowHideUI -= ShowPanel;
        useButton.onClick.RemoveListener(OnUseClicked);
        skipButton.onClick.RemoveListener(OnSkipClicked);
    }

    void ShowUseCardUI(bool on, bool isAutoPlay)
    {
        SetButtonsInteractable(!isAutoPlay);
        ShowPanel(on);

        // Hiding the panel starts no timer. With autoplay the choice is sent about 1.5 s after the
        // panel appears: 1 s here plus 0.5 s in SelectOption.
        if (on && isAutoPlay)
        {
            CoroutineWorker cw = Utils.CreateCoroutineWorker();
            cw.OnCoroutineCompleted += PlayAIMove;
            cw.StartWaitCoroutine(1f);
        }
    }

    void PlayAIMove(object data)
    {
        OnUseClicked();
    }

    void ShowPanel(bool on)
    {
        useCardPanel.SetActive(on);
    }

    void SetButtonsInteractable(bool on)
    {
        useButton.interactable = on;
        skipButton.interactable = on;
    }

    void OnUseClicked()
    {
        SelectOption(useButton, true);
    }

    void OnSkipClicked()
    {
        SelectOption(skipButton, false);
    }

    /// <summary>
    /// The chosen button shows red for 0.5 s before the choice is sent.
    /// </summary>
    void SelectOption(Button button, bool isUsed)
    {
        SetButtonsInteractable(false);
        button.GetComponent<Image>().color = Color.red;

        CoroutineWorker cw = Utils.CreateCoroutineWorker();
        // The choice rides on the worker's objData and comes back as OnOptionSelected's data
        // argument.
        cw.objData = isUsed;
        cw.OnCoroutineCompleted += OnOptionSelected;
        cw.StartWaitCoroutine(0.5f);
    }

    void OnOptionSelected(object data)
    {
        OnCallUseGOJCardRPC((bool)data);
        ShowPanel(false);
        useButton.GetComponent<Image>().color = Color.white;
        skipButton.GetComponent<Image>().color = Color.white;
    }
}
