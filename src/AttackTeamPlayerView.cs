/*
 * Shows a confirm panel when a board tile asks for an attack, then reports the choice through the
 * static OnCallAttackTeamPlayerRPC callback. ShowConfirmAttackPanel stores the tile index and turn
 * id, and ButtonSelected later passes them on. On an autoplay turn it disables the buttons and
 * picks attack or cancel at random. Either choice tints its button red and waits 0.4 seconds
 * through a CoroutineWorker. It then fires the callback and hides the panel, and hiding resets
 * both button colors to white.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AttackTeamPlayerView : MonoBehaviour
{
    public static Action<int, int, bool> OnCallAttackTeamPlayerRPC;

    public GameObject confirmAttackPanel;
    public Button attackBtn;
    public Button cancelBtn;

    /// <summary>
    /// Both ids are set when the panel opens and read only by the delayed ButtonSelected, so a new
    /// request during the 0.4-second wait replaces the values that get sent.
    /// </summary>
    private int tileIndex;
    private int playerTurnId;

    private void Awake()
    {
        BoardTile.OnAttackTeamPlayer += ShowConfirmAttackPanel;
        BoardController.OnShowHideUI += ShowHideUI;

        attackBtn.onClick.AddListener(OnAttackBtnClick);
        cancelBtn.onClick.AddListener(OnCancelBtnClick);
    }

    private void OnDestroy()
    {
        BoardTile.OnAttackTeamPlayer -= ShowConfirmAttackPanel;
        BoardController.OnShowHideUI -= ShowHideUI;

        attackBtn.onClick.RemoveListener(OnAttackBtnClick);
        cancelBtn.onClick.RemoveListener(OnCancelBtnClick);
    }

    private void ShowConfirmAttackPanel(int tIndex, int pTurnId, bool isAutoPlay)
    {
        ShowHideUI(true);

        tileIndex = tIndex;
        playerTurnId = pTurnId;
        SetButtonsInteractable(!isAutoPlay);

        // Random.Range with int arguments excludes the upper bound, so randomIndex is 0 (attack)
        // or 1 (cancel) with even odds.
        if (isAutoPlay)
        {
            // ai turn
            int randomIndex = UnityEngine.Random.Range(0, 2);
            WaitAndPlayForAI(randomIndex);
        }
    }

    private void SetButtonsInteractable(bool on)
    {
        attackBtn.interactable = on;
        cancelBtn.interactable = on;
    }

    private void WaitAndPlayForAI(object data)
    {
        if ((int)data == 0)
        {
            OnAttackBtnClick();
        }
        else
        {
            OnCancelBtnClick();
        }
    }

    private void OnAttackBtnClick()
    {
        // Disabling both buttons before the wait keeps a second click from starting another
        // delayed callback.
        SetButtonsInteractable(false);
        attackBtn.transform.GetComponent<Image>().color = Color.red;

        CoroutineWorker coroutine = Utils.CreateCoroutineWorker();
        coroutine.OnCoroutineCompleted += ButtonSelected;
        coroutine.objData = "ATTACK";
        coroutine.StartWaitCoroutine(0.4f);
    }

    private void OnCancelBtnClick()
    {
        SetButtonsInteractable(false);
        cancelBtn.transform.GetComponent<Image>().color = Color.red;

        CoroutineWorker coroutine = Utils.CreateCoroutineWorker();
        coroutine.OnCoroutineCompleted += ButtonSelected;
        coroutine.objData = "CANCEL";
        coroutine.StartWaitCoroutine(0.4f);
    }

    private void ButtonSelected(object obj)
    {
        // The tag stored in objData picks the result: "ATTACK" gives true and "CANCEL" gives
        // false.
        bool isAttack = obj.ToString().Equals("ATTACK");
        OnCallAttackTeamPlayerRPC(tileIndex, playerTurnId, isAttack);
        ShowHideUI(false);
    }

    public void ShowHideUI(bool on)
    {
        confirmAttackPanel.SetActive(on);

        if (!on)
        {
            ResetUI();
        }
    }

    private void ResetUI()
    {
        attackBtn.transform.GetComponent<Image>().color = Color.white;
        cancelBtn.transform.GetComponent<Image>().color = Color.white;
    }
}
