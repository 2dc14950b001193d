/*
 * Deck choice panel shown on Player.OnShowCardSelectionUI. For an AI player the buttons are turned
 * off and a random deck is chosen 1.4 s later; for a human the buttons are on and pluck-card audio
 * plays after 0.2 s. ShuffleDeck, whether called by the AI or a button, stops audio, turns the
 * buttons off and tints the chosen deck red. After 0.4 s it raises OnCallShuffleDeckRPC with the
 * deck string, turns both decks white and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Config;
using System;

public class SelectCardView : MonoBehaviour
{
    //--- Public Variables ---
    public GameObject selectDicePanel;
    public Button silverDeck;
    public Button goldDeck;

    //--- Public Delegates ---
    public static Action<string> OnCallShuffleDeckRPC;

    void Awake()
    {
        LorvoNex.Player.OnShowCardSelectionUI += ShowCardSelectionUI;
        BoardController.OnShowHideUI += ShowPanel;
    }

    void OnDestroy()
    {
        LorvoNex.Player.OnShowCardSelectionUI -= ShowCardSelectionUI;
        BoardController.OnShowHideUI -= ShowPanel;
    }

    void ShowCardSelectionUI(bool isAIPlayer)
    {
        if (isAIPlayer)
        {
            CoroutineWorker cw = Utils.CreateCoroutineWorker();
            cw.OnCoroutineCompleted += AutoSelectCardDeck;
            cw.StartWaitCoroutine(1.4f);
        }
        else
        {
            // Invoke finds the method by its name string, so renaming CallAudio would stop the
            // audio without a compile error.
            Invoke("CallAudio", 0.2f);
        }

        SetButtonsInteractable(!isAIPlayer);
        ShowPanel(true);
    }

    void CallAudio()
    {
        SkullAnimationController.instance.PlayPluckCardAudio(null);
    }

    void SetButtonsInteractable(bool on)
    {
        silverDeck.interactable = on;
        goldDeck.interactable = on;
    }

    void ShowPanel(bool on)
    {
        selectDicePanel.SetActive(on);
    }

    void AutoSelectCardDeck(object data)
    {
        // The int draw gives 0 or 1, so SILVER and GOLD each have an equal chance.
        string deckStr = UnityEngine.Random.Range(0, 2) == 0 ? DeckColor.SILVER.ToString() : DeckColor.GOLD.ToString();
        ShuffleDeck(deckStr);
    }

    #region UI_METHODS
    public void ShuffleDeck(string deckColor)
    {
        SkullAnimationController.instance.StopAudio();

        SetButtonsInteractable(false);

        CoroutineWorker cw = Utils.CreateCoroutineWorker();
        cw.OnCoroutineCompleted += WaitForUIhighlight;
        cw.objData = deckColor;
        cw.StartWaitCoroutine(0.4f);

        // Any string other than SILVER's name tints the gold deck.
        if (deckColor == DeckColor.SILVER.ToString())
        {
            silverDeck.transform.GetComponent<Image>().color = Color.red;
        }
        else
        {
            goldDeck.transform.GetComponent<Image>().color = Color.red;
        }
    }

    void WaitForUIhighlight(object obj)
    {
        OnCallShuffleDeckRPC(obj.ToString());

        silverDeck.transform.GetComponent<Image>().color = Color.white;
        goldDeck.transform.GetComponent<Image>().color = Color.white;

        ShowPanel(false);
    }
    #endregion
}
