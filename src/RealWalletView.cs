/*
 * Asks a player whether to spend real bucks when an attack comes in. AttackInfo with a positive
 * amount is stored and the confirm panel is shown; any other amount goes straight to
 * OnCallRealBucksUsageRPC. A click turns off both buttons and tints the chosen one red. After 0.4
 * s the stored info is sent, and the panel is hidden, which resets the colours. The wallet text is
 * also animated toward new totals.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Config;
using Photon.Pun;
using System;
using LorvoNex;
using DG.Tweening;

public class RealWalletView : MonoBehaviour
{
    //--- Public Variables ---
    public TextMeshProUGUI realMelsavoBucksText;
    public GameObject confirmWalletUsagePanel;
    public Button useWalletButton;
    public Button cancelButton;

    //-- Public Delegates ---
    public static Action<AttackInfo> OnCallRealBucksUsageRPC;

    int realAmountRequired;
    int playerTurnId;
    int attackingPlayerTurnId;
    int tileIndex;
    bool movePreviousBase;

    /// <summary>
    /// Holds the attack between PerformRealBucksUsage and ButtonSelected; a second positive-amount
    /// request before a choice replaces it.
    /// </summary>
    AttackInfo currentAttackInfo;

    void Awake()
    {
        Player.OnPerformRealBucksUsage += PerformRealBucksUsage;
        Player.OnUpdateRealMelsavoBucksView += UpdateRealMelsavoBucksView;
        BoardController.OnShowHideUI += ShowHideUI;

        useWalletButton.onClick.AddListener(OnUseWalletClicked);
        cancelButton.onClick.AddListener(OnCancelClicked);
    }

    void OnDestroy()
    {
        Player.OnPerformRealBucksUsage -= PerformRealBucksUsage;
        Player.OnUpdateRealMelsavoBucksView -= UpdateRealMelsavoBucksView;
        BoardController.OnShowHideUI -= ShowHideUI;

        useWalletButton.onClick.RemoveListener(OnUseWalletClicked);
        cancelButton.onClick.RemoveListener(OnCancelClicked);
    }

    void PerformRealBucksUsage(AttackInfo attackInfo)
    {
        // Zero or negative amounts skip the prompt and are forwarded unchanged.
        if (attackInfo.amount > 0)
        {
            currentAttackInfo = attackInfo;
            SetButtonsInteractable(true);
            ShowHideUI(true);
            return;
        }

        OnCallRealBucksUsageRPC(attackInfo);
    }

    void ShowHideUI(bool on)
    {
        confirmWalletUsagePanel.SetActive(on);

        // Hiding the panel, including through BoardController.OnShowHideUI(false), turns both
        // buttons white; showing it leaves the colours as they are.
        if (!on)
        {
            ResetUI();
        }
    }

    void SetButtonsInteractable(bool on)
    {
        useWalletButton.interactable = on;
        cancelButton.interactable = on;
    }

    void OnUseWalletClicked()
    {
        // Turning both buttons off blocks a second choice during the 0.4 s wait.
        SetButtonsInteractable(false);
        useWalletButton.transform.GetComponent<Image>().color = Color.red;

        // Call RPC later
        WaitAndCallRPC("USE");
    }

    void OnCancelClicked()
    {
        SetButtonsInteractable(false);
        cancelButton.transform.GetComponent<Image>().color = Color.red;

        // Call RPC
        WaitAndCallRPC("CANCEL");
    }

    void WaitAndCallRPC(string action)
    {
        CoroutineWorker cw = Utils.CreateCoroutineWorker();
        cw.OnCoroutineCompleted += ButtonSelected;
        cw.objData = action;
        cw.StartWaitCoroutine(0.4f);
    }

    void ButtonSelected(object obj)
    {
        // If cancel is selected
        if (obj.ToString() != "USE")
        {
            // This changes the stored AttackInfo before it is sent.
            currentAttackInfo.amount = -1;
        }

        // CANCEL sends amount -1: no real bucks are spent and the attack is not survived.
        OnCallRealBucksUsageRPC(currentAttackInfo);
        ShowHideUI(false);
    }

    void ResetUI()
    {
        useWalletButton.transform.GetComponent<Image>().color = Color.white;
        cancelButton.transform.GetComponent<Image>().color = Color.white;
    }

    /// <summary>
    /// Tweens a local copy of currentValue to playerRealMelsavoBucks over 0.5 s, padding each step
    /// to four digits (42 shows as "0042"). On completion it writes the final value unpadded
    /// ("42").
    /// </summary>
    void UpdateRealMelsavoBucksView(int playerRealMelsavoBucks, int currentValue)
    {
        //--- Real Bucks ---
        DOTween.To(() => currentValue, x => { currentValue = x; realMelsavoBucksText.text = x.ToString("0000"); }, playerRealMelsavoBucks, 0.5f)
            .OnComplete(() =>
            {
                realMelsavoBucksText.text = playerRealMelsavoBucks.ToString();
            });
    }
}
