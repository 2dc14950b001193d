/*
 * Converts skullybucks to gold dollars at 1000 to 1 for the converter screen, which opens when
 * CoinsPanelView raises OnShowCurrencyConverter. The view sends its current amount text with each
 * increase or decrease click. The amount moves in steps of 1000, bounded by the profile's
 * skullybucks, and the new amount and its gold-dollar value go back through the two static events.
 */
using TMPro;
using UnityEngine;

public class CurrencyConverterController : MonoBehaviour
{
    private CurrencyConverterView view;
    public delegate void UpdateMelsavoBuck(string skullybucks);
    public delegate void UpdateUIAfterConversion(string skullybucks, string golddollars);
    public static event UpdateMelsavoBuck OnUpdateMelsavoBuck;
    public static event UpdateUIAfterConversion OnUpdateUIAfterConversion;
    private void Awake()
    {
        CoinsPanelView.OnShowCurrencyConverter += ShowCurrencyConverterScreen;
        CurrencyConverterView.OnIncreaseDecreaseClicked += Increase_Descrease;
    }
    private void OnDestroy()
    {
        CoinsPanelView.OnShowCurrencyConverter -= ShowCurrencyConverterScreen;
        CurrencyConverterView.OnIncreaseDecreaseClicked -= Increase_Descrease;
    }


    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowCurrencyConverterScreen()
    {

        Utils.ShowScreen("Currency Converter");
    }

    public void Increase_Descrease(bool increase, string skullybuckAmountText)
    {
        int skullybucks = UserProfileModel.instance.skullybucks;

        // int.Parse throws on non-numeric text, so the view's amount text must hold a plain
        // integer.
        int currentMelsavoBuckAmount = int.Parse(skullybuckAmountText);
        if (increase)
        {
            // With 5000 skullybucks, 4000 rises to 5000, while 5000 stays 5000 because 6000
            // exceeds the balance.
            if (skullybucks >= currentMelsavoBuckAmount + 1000)
            {
                currentMelsavoBuckAmount += 1000;
            }
        }
        else
        {
            // Decreasing stops at 1000, since the amount must be above 1000 to drop; e.g. 2000
            // goes to 1000, and 1000 stays.
            if (skullybucks >= currentMelsavoBuckAmount && currentMelsavoBuckAmount > 1000)
            {
                currentMelsavoBuckAmount -= 1000;
            }
        }
        OnUpdateMelsavoBuck(currentMelsavoBuckAmount.ToString());
        Convertskullbucks(currentMelsavoBuckAmount.ToString());

    }
    public void Convertskullbucks(string skullybucksAmount)
    {
        int skullybucks = int.Parse(skullybucksAmount);
        if (skullybucks > 0)
        {
            // Integer division drops the remainder, e.g. 2500 skullybucks gives 2 gold dollars.
            int golddollars = skullybucks / 1000;
            OnUpdateUIAfterConversion(skullybucks.ToString(), golddollars.ToString());
        }

    }

}
