using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Config;

/// <summary>
/// Persistent helper that every script reaches through static calls: screens and popups, the
/// loading overlay, message boxes, status messages, coroutine workers, sounds, particles,
/// PlayerPrefs and the user's money. Most calls only raise an event for the controller that owns
/// the work (ScreenController, SoundController, ParticleController, PlayerPrefsController,
/// UserProfileController, PhotonRPCController).
/// </summary>
public class Utils : MonoBehaviour
{
    #region Events

    public static Action<string> OnShowScreen;
    public static Action<string, bool> OnShowPopup;
    public static Action<string, bool> OnShowGameplayPopupMethod;
    public static Action OnExitPlayScene;
    public static Action<string> OnPlayParticleFx;
    public static Action<string> OnPlaySound;
    public static Action OnSaveUserData;
    public static Action<int, bool> OnUpdateMelsavoBucks;
    public static Action<int, bool> OnUpdateGoldDollars;
    public static Action<string> OnDeletePlayerPrefs;
    public static Action<string, string> OnSetPlayerPref;
    /// <summary>
    /// A status line for every player in the room (sent as an RPC by PhotonRPCController).
    /// </summary>
    public static Action<string> OnSendMsgToAllPlayer;

    #endregion

    public static Utils instance;

    public GameObject loadingPanel;
    public GameObject messageBoxPrefab;
    public GameObject statusMessagePrefab;
    /// <summary>
    /// Where message boxes and status messages are placed (the UI canvas).
    /// </summary>
    public Transform popupParent;
    public Sprite defaultProfilePic;
    public float statusMessageTime = 2f;

    /// <summary>
    /// A login was stored by an earlier successful login ("isLogin" is written then, and every key
    /// is deleted on logout).
    /// </summary>
    public bool isUserLogin { get { return PlayerPrefs.HasKey("isLogin"); } }

    /// <summary>
    /// The Facebook picture for a Facebook login, otherwise the default picture.
    /// </summary>
    public Sprite profilePic
    {
        get
        {
            bool fbLogin = PlayerPrefs.GetInt("platform") == (int)Platform.FB;
            if (fbLogin && FacebookModel.instance != null && FacebookModel.instance.profilePic != null)
                return FacebookModel.instance.profilePic;
            return defaultProfilePic;
        }
    }

    #region Unity Methods

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    void OnApplicationPause(bool paused)
    {
        // The balance is saved when the app goes to the background.
        if (paused && isUserLogin && OnSaveUserData != null)
            OnSaveUserData();
    }

    #endregion

    #region Screens

    public static void ShowScreen(string screenName)
    {
        OnShowScreen(screenName);
    }

    public static void ShowPopup(string popupName, bool show)
    {
        OnShowPopup(popupName, show);
    }

    public static void ShowGamePlayPopup(string popupName, bool show)
    {
        OnShowGameplayPopupMethod(popupName, show);
    }

    public static void ShowLoading(bool show)
    {
        if (instance != null && instance.loadingPanel != null)
            instance.loadingPanel.SetActive(show);
    }

    public static MessageBox CreateMessageBox(bool okOnly, string text, bool autoHide = false)
    {
        Debug.Log("Message: " + text.Replace("\n", " "));
        GameObject obj = Instantiate(instance.messageBoxPrefab, instance.popupParent);
        obj.SetActive(true);
        MessageBox messageBox = obj.GetComponent<MessageBox>();
        messageBox.Initialize(okOnly, text, autoHide);
        return messageBox;
    }

    /// <summary>
    /// A short line shown for statusMessageTime seconds.
    /// </summary>
    public static void CreateStatusMessage(string msg)
    {
        Debug.Log("Status: " + msg);
        if (instance == null || instance.statusMessagePrefab == null)
            return;

        GameObject obj = Instantiate(instance.statusMessagePrefab, instance.popupParent);
        obj.SetActive(true);
        obj.GetComponentInChildren<Text>().text = msg;
        instance.StartCoroutine(instance.DestroyAfter(obj, instance.statusMessageTime));
    }

    IEnumerator DestroyAfter(GameObject obj, float time)
    {
        yield return new WaitForSeconds(time);
        if (obj != null)
            Destroy(obj);
    }

    /// <summary>
    /// Sends a status line to every player; without a room hub it is shown here only.
    /// </summary>
    public static void SendMsgToAllPlayer(string msg)
    {
        if (OnSendMsgToAllPlayer != null)
            OnSendMsgToAllPlayer(msg);
        else
            CreateStatusMessage(msg);
    }

    public static void ExitPlayScene()
    {
        OnExitPlayScene();
    }

    #endregion

    #region Workers, Sound and Effects

    /// <summary>
    /// A new worker on its own GameObject; it destroys itself when it has finished.
    /// </summary>
    public static CoroutineWorker CreateCoroutineWorker()
    {
        return new GameObject("CoroutineWorker").AddComponent<CoroutineWorker>();
    }

    public static void PlaySound(string soundName)
    {
        if (OnPlaySound != null)
            OnPlaySound(soundName);
    }

    public static void PlayParticleFx(string particleName)
    {
        if (OnPlayParticleFx != null)
            OnPlayParticleFx(particleName);
    }

    #endregion

    #region PlayerPrefs

    public static void SetPlayerPrefs(string key, string value)
    {
        OnSetPlayerPref(key, value);
    }

    /// <summary>
    /// Whole numbers are kept as ints, since they are read back with GetInt.
    /// </summary>
    public static void SetPlayerPrefs(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    public static void DeletePlayerPrefs(string key)
    {
        OnDeletePlayerPrefs(key);
    }

    #endregion

    #region User Money

    /// <summary>
    /// Adds to the user's real Skullybucks, or spends them when add is false; the balance changes
    /// before this returns and is saved to the server.
    /// </summary>
    public static void UpdateMelsavoBucks(int amount, bool add = true)
    {
        OnUpdateMelsavoBucks(amount, add);
    }

    public static void UpdateGoldDollars(int amount, bool add = true)
    {
        OnUpdateGoldDollars(amount, add);
    }

    #endregion

    /// <summary>
    /// The value of key as text, "" when it is missing.
    /// </summary>
    public static string ParseString(IDictionary<string, object> dict, string key)
    {
        object value;
        if (dict != null && dict.TryGetValue(key, out value) && value != null)
            return value.ToString();
        return "";
    }
}
