/*
 * Displays the converter's amount and its converted totals, and forwards clicks to the controller
 * through static events. Increase and decrease send the current amount text for the controller to
 * adjust. The controller writes the results back through OnUpdateMelsavoBuck and
 * OnUpdateUIAfterConversion. ConvertClicked passes the displayed skullybuck and gold-dollar totals
 * on as strings through OnConvertButtonClicked, then returns to the main menu.
 */
using TMPro;
using UnityEngine;

public class CurrencyConverterView : MonoBehaviour
{
    public TextMeshProUGUI increaseDecreaseAmtText;
    public TextMeshProUGUI totalMelsavoConvertedText;
    public TextMeshProUGUI totalGolddollarsConvetedText;
    public delegate void ConvertButtonClicked(string skullybucks, string golddollars);
    public static event ConvertButtonClicked OnConvertButtonClicked;
    public delegate void IncreaseDecreaseClicked(bool increase, string skullybucks);
    public static event IncreaseDecreaseClicked OnIncreaseDecreaseClicked;
    private void Awake()
    {
        CurrencyConverterController.OnUpdateMelsavoBuck += UpdateMelsavoBucksText;
        CurrencyConverterController.OnUpdateUIAfterConversion += UpdateUIAfterConversion;
    }
    private void OnDestroy()
    {
        CurrencyConverterController.OnUpdateMelsavoBuck -= UpdateMelsavoBucksText;
        CurrencyConverterController.OnUpdateUIAfterConversion -= UpdateUIAfterConversion;
    }

    public void IncreaseDecreaseBtnClicked(bool increase)
    {
        // The displayed text is the only copy of the amount, so it goes to the controller and
        // comes back on every click.
        OnIncreaseDecreaseClicked(increase, increaseDecreaseAmtText.text);
    }

    void Start()
    {

    }

    private void UpdateMelsavoBucksText(string text)
    {
        increaseDecreaseAmtText.text = text;
    }
    public void ConvertClicked()
    {
        Debug.Log("dddd=" + totalMelsavoConvertedText.text);
        Debug.Log("cccc=" + totalGolddollarsConvetedText.text);
        // The totals are sent exactly as displayed, so they reflect the last conversion the
        // controller reported.
        OnConvertButtonClicked(totalMelsavoConvertedText.text, totalGolddollarsConvetedText.text);
        Utils.ShowScreen("MainMenu");

    }

    private void UpdateUIAfterConversion(string skullybucks, string golddollars)
    {

        totalMelsavoConvertedText.text = skullybucks;
        totalGolddollarsConvetedText.text = golddollars;
    }

}
