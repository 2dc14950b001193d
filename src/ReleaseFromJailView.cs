/*
 * Jail release panel. It is shown with a GOJ card count, whether paying the bank is allowed, an
 * autoplay flag and the turns left to skip. BoardController.OnShowHideUI only shows or hides it. A
 * human presses OnButtonClicked; autoplay picks a move after 1.5 s. The chosen button turns red,
 * and after 0.5 s the panel and dice UI are hidden, the option name goes out through
 * OnCallReleaseJailOptionRPC, and the colours are reset. An AI dice roll skips this path and
 * raises OnAutoPlayDice instead.
 */
using UnityEngine;
using UnityEngine.UI;
using LorvoNex;
using TMPro;
using System;
using Config;

public class ReleaseFromJailView : MonoBehaviour
{
    //--- Public Variables ---
    public GameObject releaseOptionsPanel;
    public Button useGOJCardButton;
    public Button payToBankButton;
    public Button skipButton;
    public TextMeshProUGUI skipTurnText;
    public TextMeshProUGUI numberOfGOJCardText;
    public TextMeshProUGUI playerNameText;

    //--- Public Delegates ---
    public static Action<string> OnCallReleaseJailOptionRPC;
    public static Action<object> OnAutoPlayDice;
    public static Action<bool> OnShowHideDiceUI;

    void Awake()
    {
        Player.OnShowReleaseFromJailUI += ShowReleaseFromJailUI;
        Player.OnSetPlayerName += SetPlayerName;
        // ShowReleaseFromJailUI has a bool overload and a four-argument overload; each
        // subscription binds to the one that matches its event's signature.
        BoardController.OnShowHideUI += ShowReleaseFromJailUI;
        RollDiceView.OnShowReleaseFromJailUI += ShowReleaseFromJailUI;
    }

    void OnDestroy()
    {
        Player.OnShowReleaseFromJailUI -= ShowReleaseFromJailUI;
        Player.OnSetPlayerName -= SetPlayerName;
        BoardController.OnShowHideUI -= ShowReleaseFromJailUI;
        RollDiceView.OnShowReleaseFromJailUI -= ShowReleaseFromJailUI;
    }

    void SetPlayerName(string username)
    {
        playerNameText.text = "Player " + username + " Turn";
    }

    void ShowReleaseFromJailUI(int gojCardCount, bool payToBank, bool isAutoPlay, int skipTurnsLeft)
    {
        // The GOJ button appears only when the count is above zero; the count text is set either
        // way.
        bool showUseGOJCard = gojCardCount > 0 ? true : false;
        numberOfGOJCardText.text = gojCardCount.ToString();
        useGOJCardButton.gameObject.SetActive(showUseGOJCard);
        payToBankButton.gameObject.SetActive(payToBank);

        SetPanelInteractable(!isAutoPlay);
        ShowReleaseFromJailUI(true);

        // One turn left reads "Skip 1 Turn", three read "Skip 3 Turns", and zero reads "Skip 0
        // Turn".
        string turnTxt = skipTurnsLeft > 1 ? "Turns" : "Turn";
        skipTurnText.text = "Skip " + skipTurnsLeft + " " + turnTxt;

        if (isAutoPlay)
        {
            WaitAndPlayAIMove(showUseGOJCard, payToBank, skipTurnsLeft);
        }
    }

    void SetPanelInteractable(bool on)
    {
        releaseOptionsPanel.GetComponent<CanvasGroup>().interactable = on;
    }

    void WaitAndPlayAIMove(bool useGOJCard, bool payToBank, int skipTurnsLeft)
    {
        /* 0 -> USE_GOJ_CARD, 1 -> SKIP_TURN, 2 -> PAY_TO_BANK, 3 -> ROLL_DICE */
        int len = Enum.GetValues(typeof(ReleaseFromJailOptions)).Length;
        // The lower bound is 0 when a GOJ card can be used and 1 otherwise, so USE_GOJ_CARD can't
        // be drawn without a card.
        int moveType = 0;

        if(!useGOJCard)
        {
            moveType = 1;
        }

        // Random.Range with ints excludes len. If the enum has the four values listed above, the
        // draw is 0–3 with a card and 1–3 without.
        moveType = UnityEngine.Random.Range(moveType, len);

        // If AI player has less than 10 SBs to pay
        bool payMoreThanAffordable = !payToBank && moveType == 2;

        // Below 3 turns
        // Cons: A player loses out on 3 turn to regain control of the game
        // Pros: It avoids the scenario that the player's buddies exit the game pre-emptively
        bool pickMinTurn = skipTurnsLeft < 3;

        // This will reduce the bias of the AI to retain previous moves
        if (payMoreThanAffordable || pickMinTurn)
        {
            // With fewer than 3 turns left this forces SKIP_TURN whatever was drawn; for example,
            // 2 turns left gives 1. With 3 or more, only a draw of 2 while payToBank is false is
            // overridden.
            moveType = 1;
        }

        CoroutineWorker cw = Utils.CreateCoroutineWorker();
        cw.objData = moveType;
        cw.OnCoroutineCompleted += PlayAIMove;
        cw.StartWaitCoroutine(1.5f);
    }

    void PlayAIMove(object data)
    {
        // objData holds a boxed int, so it is read back through its string form.
        int moveType = int.Parse(data.ToString());

        // This default is kept only if moveType matches no case.
        ReleaseFromJailOptions option = ReleaseFromJailOptions.USE_GOJ_CARD;

        switch (moveType)
        {
            case 0:
                {
                    option = ReleaseFromJailOptions.USE_GOJ_CARD;
                    break;
                }
            case 1:
                {
                    option = ReleaseFromJailOptions.SKIP_TURN;
                    break;
                }
            case 2:
                {
                    option = ReleaseFromJailOptions.PAY_TO_BANK;
                    break;
                }
            case 3:
                {
                    // A dice roll returns here, so there is no tint, no delay and no release RPC;
                    // OnAutoPlayDice handles the move.
                    OnAutoPlayDice(null);
                    return;
                }
        }

        // The enum name is passed, so it must match the string cases in OnButtonClicked.
        OnButtonClicked(option.ToString());
    }

    void ShowReleaseFromJailUI(bool on)
    {
        releaseOptionsPanel.SetActive(on);
    }

    public void OnButtonClicked(string releaseOption)
    {
        // Input is turned off before the 0.5 s wait so a second option can't be chosen.
        SetPanelInteractable(false);

        // An unmatched string tints nothing but still goes through the delay and the RPC.
        switch (releaseOption)
        {
            case "PAY_TO_BANK":
                {
                    payToBankButton.transform.GetComponent<Image>().color = Color.red;
                    break;
                }
            case "USE_GOJ_CARD":
                {
                    useGOJCardButton.transform.GetComponent<Image>().color = Color.red;
                    break;
                }
            case "SKIP_TURN":
                {
                    skipButton.transform.GetComponent<Image>().color = Color.red;
                    break;
                }
        }

        CoroutineWorker cw = Utils.CreateCoroutineWorker();
        cw.objData = releaseOption;
        cw.OnCoroutineCompleted += OnButtonSelected;
        cw.StartWaitCoroutine(0.5f);
    }

    void OnButtonSelected(object obj)
    {
        string releaseOption = obj.ToString();
        // The panel and dice UI are hidden before the RPC is raised, and the colours are reset
        // after it.
        ShowReleaseFromJailUI(false);
        OnShowHideDiceUI(false);

        OnCallReleaseJailOptionRPC(releaseOption);
        ResetUI();
    }

    void ResetUI()
    {
        useGOJCardButton.transform.GetComponent<Image>().color = Color.white;
        payToBankButton.transform.GetComponent<Image>().color = Color.white;
        skipButton.transform.GetComponent<Image>().color = Color.white;
    }
}
