/*
 * Shows a buy-or-cancel panel when a board tile raises OnShowBuyBasePopup, with an image and
 * number looked up from baseNumSprites by tile index. The tile index and turn id are kept for the
 * later callbacks. A buy calls OnCallBuyBaseRPC with both ids, and a cancel calls
 * OnCallCancelBuyBaseRPC with the tile index only. On an autoplay turn the buttons are disabled
 * and, after 1.5 seconds, buy or cancel is chosen at random. Each choice tints its button red and
 * reports after 0.4 seconds, and hiding the panel then resets the colors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuyBaseView : MonoBehaviour
{
    public static Action<int, int> OnCallBuyBaseRPC;
    public static Action<int> OnCallCancelBuyBaseRPC;

    public GameObject buyBasePanel;

    public List<BaseNumSprite> baseNumSprites;

    public Button buyBtn;
    public Button cancelBtn;
    public GameObject baseNumber;

    private int tileIndex;
    private int playerTurnId;

    private void Awake()
    {
        BoardTile.OnShowBuyBasePopup += ShowBuyBase;
        BoardController.OnShowHideUI += ShowHideUI;

        buyBtn.onClick.AddListener(OnBuyBtnClick);
        cancelBtn.onClick.AddListener(OnCancelBtnClick);
    }

    private void OnDestroy()
    {
        BoardTile.OnShowBuyBasePopup -= ShowBuyBase;
        BoardController.OnShowHideUI -= ShowHideUI;

        buyBtn.onClick.RemoveListener(OnBuyBtnClick);
        cancelBtn.onClick.RemoveListener(OnCancelBtnClick);
    }

    private void ShowBuyBase(int tIndex, int pTurnId, bool isAutoPlay)
    {
        ShowHideUI(true);
        setImageNum(tIndex);

        tileIndex = tIndex;
        playerTurnId = pTurnId;
        SetButtonsInteractable(!isAutoPlay);

        if (isAutoPlay)
        {
            //ai turn
            WaitAndPlayForAI(null);
        }
    }

    private void SetButtonsInteractable(bool on)
    {
        buyBtn.interactable = on;
        cancelBtn.interactable = on;
    }

    /// <summary>
    /// An autoplay turn calls this twice. The first call has null data and schedules this method
    /// again after 1.5 seconds, with a random 0 or 1 stored in objData. The second call then clicks
    /// buy for 0 or cancel for 1.
    /// </summary>
    private void WaitAndPlayForAI(object data)
    {
        if (data == null)
        {
            // ai turn
            CoroutineWorker coroutine = Utils.CreateCoroutineWorker();
            coroutine.OnCoroutineCompleted += WaitAndPlayForAI;
            coroutine.objData = UnityEngine.Random.Range(0, 2);
            coroutine.StartWaitCoroutine(1.5f);
            return;
        }

        if ((int)data == 0)
        {
            OnBuyBtnClick();
        }
        else
        {
            OnCancelBtnClick();
        }
    }

    private void OnBuyBtnClick()
    {
        // Turning the buttons off before the 0.4-second wait keeps a second click from queuing
        // another callback.
        SetButtonsInteractable(false);
        buyBtn.transform.GetComponent<Image>().color = Color.red;

        CoroutineWorker coroutine = Utils.CreateCoroutineWorker();
        coroutine.OnCoroutineCompleted += ButtonSelected;
        coroutine.objData = "BUY";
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
        if (obj.ToString().Equals("BUY"))
        {
            OnCallBuyBaseRPC(tileIndex, playerTurnId);
        }
        else
        {
            OnCallCancelBuyBaseRPC(tileIndex);
        }

        ShowHideUI(false);
    }

    public void ShowHideUI(bool on)
    {
        buyBasePanel.SetActive(on);

        if (!on)
        {
            ResetUI();
        }
    }

    private void setImageNum(int index)
    {
        print(index);
        // Find returns null when no entry has a locatorNumber equal to the tile index, so each
        // tile that can raise the popup needs a matching entry.
        BaseNumSprite numberSpriteBase = baseNumSprites.Find(x => x.locatorNumber == index);
        baseNumber.transform.GetComponent<Image>().sprite = numberSpriteBase.sprite;
        baseNumber.transform.GetChild(0).GetComponent<Text>().text = numberSpriteBase.baseNumber;
    }

    private void ResetUI()
    {
        buyBtn.transform.GetComponent<Image>().color = Color.white;
        cancelBtn.transform.GetComponent<Image>().color = Color.white;
    }
}
