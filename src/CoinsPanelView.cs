using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The user's Skullybucks and gold dollars in the menus, with buttons to the shop and the currency
/// converter. The numbers are asked for each time the panel is shown.
/// </summary>
public class CoinsPanelView : MonoBehaviour
{
    public static Action OnEnableCoinsPanel;
    public static Action OnShowMelsavoBucksShop;
    public static Action OnShowCurrencyConverter;

    public Text skullybucksText;
    public Text goldDollarsText;
    public Button shopButton;
    public Button currencyConverterButton;

    void Awake()
    {
        UserProfileController.OnUpdateCoinsPanel += UpdateCoins;
        if (shopButton != null)
            shopButton.onClick.AddListener(ShopClicked);
        if (currencyConverterButton != null)
            currencyConverterButton.onClick.AddListener(CurrencyConverterClicked);
    }

    void OnDestroy()
    {
        UserProfileController.OnUpdateCoinsPanel -= UpdateCoins;
    }

    void OnEnable()
    {
        if (OnEnableCoinsPanel != null)
            OnEnableCoinsPanel();
    }

    void UpdateCoins(int skullybucks, int golddollars)
    {
        skullybucksText.text = skullybucks.ToString();
        goldDollarsText.text = golddollars.ToString();
    }

    public void ShopClicked()
    {
        Utils.PlaySound("ButtonClick");
        OnShowMelsavoBucksShop();
    }

    public void CurrencyConverterClicked()
    {
        Utils.PlaySound("ButtonClick");
        OnShowCurrencyConverter();
    }
}
