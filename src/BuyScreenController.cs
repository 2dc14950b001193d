/*
 * Opens the "Buy" screen when CoinsPanelView raises OnShowMelsavoBucksShop, and opens the
 * "CharacterSelection" screen on request, both through Utils.ShowScreen.
 */
using UnityEngine;

public class BuyScreenController : MonoBehaviour
{
    public delegate void ShowBuy();
    public static event ShowBuy OnShowBuy;
    private void Awake()
    {
        CoinsPanelView.OnShowMelsavoBucksShop += ShowBuyScreen;
    }
    private void OnDestroy()
    {
        CoinsPanelView.OnShowMelsavoBucksShop -= ShowBuyScreen;
    }
    public void ShowBuyScreen()
    {

        Utils.ShowScreen("Buy");
    }
    public void showCharacterSelection()
    {
        Utils.ShowScreen("CharacterSelection");
    }
}
