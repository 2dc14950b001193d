/*
 * Drives the borrow button: BoardController's event shows or hides it, BorrowMoneyController's
 * event sets whether it can be pressed, and a click asks the controller on the same GameObject to
 * send a request.
 */
using UnityEngine.UI;
using UnityEngine;
using System;

public class BorrowMoneyView : MonoBehaviour
{
    public Button borrowButton;
    public static Action OnSendBorrowRequest;
    public BorrowMoneyController BorrowController;

    private void Awake()
    {
        BorrowController = GetComponent<BorrowMoneyController>();
        BoardController.OnSetBorrowMoneyView += ShowHideUI;
        BorrowMoneyController.OnEnableBorrowMoneyUI += EnableUI;
        borrowButton.onClick.AddListener(OnBorrowButtonClicked);
    }

    private void OnDestroy()
    {
        BoardController.OnSetBorrowMoneyView -= ShowHideUI;
        BorrowMoneyController.OnEnableBorrowMoneyUI -= EnableUI;
        borrowButton.onClick.RemoveListener(OnBorrowButtonClicked);
    }

    void EnableUI(bool on)
    {
        borrowButton.interactable = on;
    }

    void ShowHideUI(bool on)
    {
        borrowButton.gameObject.SetActive(on);
    }

    void OnBorrowButtonClicked()
    {
        // Disabling first blocks repeat clicks until the controller's event enables the button
        // again.
        EnableUI(false);
        BorrowController.SendBorrowRequest();
    }
}
