/*
 * Shows one screen at a time and toggles popups when Utils events ask for them. Each is looked up
 * by name in ScreenModel or ScreenGamePlayModel, and the shown screen is kept in a static field.
 */
using UnityEngine;

public class ScreenController : MonoBehaviour
{

    public static GameObject currentScreen;

    void Awake()
    {
        Utils.OnShowScreen += ShowScreen;
        Utils.OnShowPopup += ShowPopup;
        Utils.OnShowGameplayPopupMethod += ShowGamePlayPopup;
    }

    void OnDestroy()
    {
        Utils.OnShowScreen -= ShowScreen;
        Utils.OnShowPopup -= ShowPopup;
        Utils.OnShowGameplayPopupMethod -= ShowGamePlayPopup;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Asking for the screen already shown does nothing. Otherwise the current screen is hidden and
    /// the new one looked up and shown; if the lookup yields null, nothing is shown and later calls
    /// skip hiding.
    /// </summary>
    void ShowScreen(string screenName)
    {
        if (currentScreen != null)
        {
            if (currentScreen.name == screenName)
                return;
        }

        ShowCurrentScreen(false);

        currentScreen = ScreenModel.instance.GetScreen(screenName);

        ShowCurrentScreen(true);
    }

    void ShowCurrentScreen(bool show)
    {
        if (currentScreen == null)
            return;

        currentScreen.SetActive(show);
    }

    /// <summary>
    /// Popups are toggled directly and not tracked, so they can stay open alongside any screen.
    /// </summary>
    void ShowPopup(string popupName, bool show)
    {
        ScreenModel.instance.GetPopup(popupName).SetActive(show);
    }
    void ShowGamePlayPopup(string popupName, bool show)
    {
        ScreenGamePlayModel.instance.GetPopup(popupName).SetActive(show);
    }
}
