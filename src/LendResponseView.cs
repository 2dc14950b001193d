/*
 * Popup showing the outcome of a lend request: a Player event carrying the amount opens it, and
 * the OK button closes it.
 */
using LorvoNex;
using UnityEngine;
using UnityEngine.UI;


public class LendResponseView : MonoBehaviour
{
    public GameObject lendMoneyResponsePanel;
    public Text lendMoneyResponseText;
    public Button okButton;

    
    private void Awake()
    {
        Player.OnShowLendMoneyReceivedPopup += ShowLendMoneyResponsePopup;
        okButton.onClick.AddListener(ClosePopup);
    }


    private void OnDestroy()
    {
        Player.OnShowLendMoneyReceivedPopup -= ShowLendMoneyResponsePopup;
    }


    private void ShowLendMoneyResponsePopup(int amount)
    {
        ShowPanel(true);
        string text = "Lend request rejected by team player";
        // An amount of zero or less keeps the rejection message; for example, 30 shows "You have
        // received 30 skullybucks".
        if (amount > 0) text = "You have received " + amount + " skullybucks";
        lendMoneyResponseText.text = text;
    }


    private void ClosePopup()
    {
        ShowPanel(false);
    }


    private void ShowPanel(bool on)
    {
        lendMoneyResponsePanel.SetActive(on);
    }
}
