/*
 * Reacts to a completed full-version purchase. It marks the local profile as no longer free and
 * posts the change to the server. On success it shows a confirmation whose OK returns to the main
 * menu, and it raises OnResetMainMenu.
 */
using UnityEngine;
using System;

public class FullVersionController : MonoBehaviour
{
    #region Unity Methods

    public static Action OnResetMainMenu;

    private void Awake()
    {
        StoreManager.OnFullVersionPurchased += UpdateFullVersion;
        // Awake runs once per instance, so the relative path from the field initializer gets the
        // base URL prefixed exactly once, before any request uses it.
        updateFullVersionURL = Config.Statics.baseURL + updateFullVersionURL;
    }

    private void OnDestroy()
    {
        StoreManager.OnFullVersionPurchased -= UpdateFullVersion;
    }

    #endregion

    #region Gameplay

    private string updateFullVersionURL = "UpdateFullVersion";

    private void UpdateFullVersion()
    {
        Debug.Log("UpdateFullVersion");
        // The local flag changes before the request is sent, and APIError only shows a message, so
        // a failed request leaves the flag changed.
        UserProfileModel.instance.UpdateFreeVersion("true");
        WWWForm form = UserProfileModel.instance.CreateUserFullVersionForm();
        CoroutineWorker cr = Utils.CreateCoroutineWorker();
        cr.OnCoroutineCompleted += FullVersionSuccess;
        cr.OnCoroutineError += APIError;
        cr.StartProcessingAPI(updateFullVersionURL, form, true);
    }

    private void FullVersionSuccess(object data)
    {
        MessageBox mb = Utils.CreateMessageBox(true, "Full Version purchased successfully!", false);
        mb.OnOkClicked += CloseScreen;
        OnResetMainMenu?.Invoke();
    }

    private void CloseScreen()
    {
        Utils.ShowScreen("MainMenu");
    }

    private void APIError(string message)
    {
        Utils.CreateMessageBox(true, "Full Version Purchase Error", false);
    }
    #endregion
}
