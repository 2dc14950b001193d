/*
 * Keeps the sound and language toggles in step with SoundController and the I2 localization
 * manager, and passes toggle changes on through static actions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using UnityEngine.Events;
using System;

public class SettingsView : MonoBehaviour
{
    public List<Toggle> languageButtons;
    public static Action<bool> OnBGButtonClicked;
    public static Action<bool> OnFXButtonClicked;
    public static Action OnSetSoundUI;
    public Toggle bgMusicButton;
    public Toggle fxSoundButton;

    private void Awake()
    {
        SoundController.OnSetBGUI += SetBGUI;
        SoundController.OnSetFXUI += SetFXUI;
    }

    private void OnDestroy()
    {
        SoundController.OnSetBGUI -= SetBGUI;
        SoundController.OnSetFXUI -= SetFXUI;
    }

    private void Start()
    {
        // The current language's index in GetAllLanguages(true) picks the toggle, so
        // languageButtons must follow that order; isOn is set before the listeners exist, so no
        // language change fires here.
        var currentLanguage = LocalizationManager.GetAllLanguages(true).IndexOf(LocalizationManager.CurrentLanguage);
        languageButtons[currentLanguage].isOn = true;

        for (int i = 0; i < languageButtons.Count; i++)
        {
            // Each toggle's GameObject name is the language name it passes on.
            var language = languageButtons[i].gameObject.name;
            languageButtons[i].onValueChanged.AddListener((isOn) =>
            {
                // Only the toggle turned on changes the language; the one turned off stays quiet.
                if (isOn)
                    OnLanguageChange(language);
            });
        }

        // Raised after Awake has subscribed, so SoundController can push its current values into
        // the toggles.
        OnSetSoundUI();
    }

    private void SetBGUI(string value)
    {
        // Only the exact string false turns the toggle off; any other value, null included, turns
        // it on.
        bgMusicButton.isOn = value == "false" ? false : true;

    }

    private void SetFXUI(string value)
    {
        fxSoundButton.isOn = value == "false" ? false : true;
    }

    public void OnSoundToggle(bool value)
    {
        OnFXButtonClicked(value);
    }

    public void OnMusicToggle(bool value)
    {
        OnBGButtonClicked(value);
    }

    public void OnSensitivityValueChange(float value)
    {
    }

    public void OnLanguageChange(string language)
    {
        // An unknown language name leaves the language unchanged, but the click sound still plays.
        if (LocalizationManager.HasLanguage(language, true))
        {
            LocalizationManager.CurrentLanguage = language;
        }
        Utils.PlaySound("ButtonClick");
    }

    public void HideSetting()
    {
        // Only the first child is hidden; this GameObject stays active and keeps its
        // subscriptions.
        this.gameObject.transform.GetChild(0).gameObject.SetActive(false);
        Utils.PlaySound("ButtonClick");
    }
}
