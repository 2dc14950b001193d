/*
 * Lend-money popup: a Player event opens it with a team id, the requesting player's turn id and
 * this player's balance. Lend validates the typed amount and Cancel sets it to zero. Either button
 * turns red, both buttons lock, and a coroutine worker waits 0.4 seconds before raising
 * OnCallLendMoneyRPC and hiding the panel. The FB* classes are serializable shapes for a login
 * response, with the picture URL nested at picture.data.url.
 */
using LorvoNex;
using System;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class FBLoginResponse
{
    public string access_token;
    public string id;
    public string name;
    public string first_name;
    public string last_name;
    public string email;
    public Sprite profile_pic;
    public PictureData picture;
}

[System.Serializable]
public class PictureData
{
    public PictureURLData data;
}

[System.Serializable]
public class PictureURLData
{
    public string url;
}

public class LendMoneyView : MonoBehaviour
{
    public static Action<int, int, int> OnCallLendMoneyRPC; //amt, teamid, turnid

    public GameObject lendMoneyPanel;
    public Text errorText;
    public InputField skullybucksInputField;
    public Button lendButton;
    public Button cancelButton;

    private int myTeamId;
    private int requestedPlayerTurnId;
    private int myPlayerMelsavoBucks;
    /// <summary>
    /// Amount sent with the RPC; set by a successful validation or zeroed by cancel.
    /// </summary>
    private int amount = 0;


    private void Awake()
    {
        Player.OnShowLendMoneyPopup += ShowLendMoneyPopup;
        lendButton.onClick.AddListener(OnLendMoneyClicked);
        cancelButton.onClick.AddListener(OnCancelClicked);
    }


    private void OnDestroy()
    {
        Player.OnShowLendMoneyPopup -= ShowLendMoneyPopup;
        lendButton.onClick.RemoveListener(OnLendMoneyClicked);
        cancelButton.onClick.RemoveListener(OnCancelClicked);
    }


    private void ShowLendMoneyPopup(int teamId, int turnId, int myMelsavoBucks)
    {
        ShowHideUI(true);
        myTeamId = teamId;
        requestedPlayerTurnId = turnId;
        myPlayerMelsavoBucks = myMelsavoBucks;
        ShowErrorText(false);
        // Unlocks the buttons that the previous press disabled.
        SetButtonsInteractable(true);
    }


    private void ShowErrorText(bool on)
    {
        errorText.gameObject.SetActive(on);
    }


    private void SetButtonsInteractable(bool on)
    {
        lendButton.interactable = on;
        cancelButton.interactable = on;
    }


    private void OnLendMoneyClicked()
    {
        if (ValidMelsavoBucks())
        {
            lendButton.transform.GetComponent<Image>().color = Color.red;
            SetButtonsInteractable(false);
            WaitAndCallRPC("LEND");
        }
    }


    /// <summary>
    /// Accepts only whole numbers from 1 up to the current balance. With a balance of 40, "25"
    /// passes and stores 25, while "50", "0" or "abc" fail, show the error text and leave amount
    /// unchanged.
    /// </summary>
    private bool ValidMelsavoBucks()
    {
        int parsedAmount;
        bool isInt = int.TryParse(skullybucksInputField.text, out parsedAmount);
        bool isValid = false;

        if (isInt && parsedAmount > 0 && parsedAmount <= myPlayerMelsavoBucks)
        {
            isValid = true;
            amount = parsedAmount;
        }

        ShowErrorText(!isValid);

        return isValid;
    }


    private void OnCancelClicked()
    {
        // Zeroing here makes the delayed callback send an amount of 0.
        amount = 0;
        cancelButton.transform.GetComponent<Image>().color = Color.red;
        SetButtonsInteractable(false);
        WaitAndCallRPC("CANCEL");
    }


    // emulate a key press effect
    private void WaitAndCallRPC(string action)
    {
        var coroutine = Utils.CreateCoroutineWorker();
        coroutine.OnCoroutineCompleted += ButtonSelected;
        coroutine.objData = action;
        coroutine.StartWaitCoroutine(0.4f, false);
    }


    /// <summary>
    /// Runs when the wait finishes; the action string in objData isn't read here, so only the
    /// amount tells lend from cancel.
    /// </summary>
    private void ButtonSelected(object obj)
    {
        OnCallLendMoneyRPC(amount, myTeamId, requestedPlayerTurnId);
        ShowHideUI(false);
    }


    public void ShowHideUI(bool on)
    {
        lendMoneyPanel.SetActive(on);

        // Hiding also restores white button tints so the next popup starts clean.
        if (!on) ResetUI();
    }


    private void ResetUI()
    {
        lendButton.transform.GetComponent<Image>().color = Color.white;
        cancelButton.transform.GetComponent<Image>().color = Color.white;
    }

}
