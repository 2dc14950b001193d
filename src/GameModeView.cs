/*
 * Drives one game-mode button. A click stores this instance in the shared currentGameMode and
 * raises OnPushInEffect with its GameObject. When InOutAnimationController reports that an
 * animation has completed, every instance receives the callback, but only the stored one acts on
 * it. That instance shows the "LockInfoBox" popup if it has a lock icon and the game is not the
 * full version; otherwise it raises OnSetGameMode and opens nextScreen. The lock look is refreshed
 * on enable and on FullVersionController.OnResetMainMenu.
 */
using UnityEngine;
using UnityEngine.UI;
using Config;
using UnityEngine.EventSystems;
using Photon.Pun;

public class GameModeView : MonoBehaviour
{
    #region PUBLIC_VARIABLES

    //--- Public Variables ---
    public GameMode gameMode;
    public string nextScreen;
    public string backScreen;

    public GameObject lockIcon;
    public Image modeIcon;

    /// <summary>
    /// Static, so all instances share it; OnButtonClicked uses it to pick the one button that was
    /// last pressed.
    /// </summary>
    public static GameModeView currentGameMode;

    public delegate void PushInEffectMethod(GameObject obj);
    public static event PushInEffectMethod OnPushInEffect;

    public delegate void SetGameModeMethod(GameMode mode);
    public static event SetGameModeMethod OnSetGameMode;

    #endregion

    #region PROPERTIES

    bool IsLocked
    {
        get
        {
            // Same value for every instance: locked whenever Statics.IsFullVersion is false.
            return !Statics.IsFullVersion;
        }
    }

    private bool LockExists
    {
        get
        {
            return lockIcon != null;
        }
    }

    #endregion

    #region MONOBEHAVIOUR_METHODS

    void Awake()
    {
        this.GetComponent<Button>().onClick.AddListener(delegate { PushInEffect(); });
        InOutAnimationController.OnAnimationCompleted += OnButtonClicked;

        FullVersionController.OnResetMainMenu += CheckIfModeLocked;
    }

    void OnDestroy()
    {
        this.GetComponent<Button>().onClick.RemoveListener(PushInEffect);
        InOutAnimationController.OnAnimationCompleted -= OnButtonClicked;

        FullVersionController.OnResetMainMenu -= CheckIfModeLocked;
    }

    void OnEnable()
    {
        CheckIfModeLocked();
    }

    void Update()
    {

    }

    #endregion

    #region UI_METHODS

    public void OnButtonClicked()
    {
        // Every instance subscribed in Awake hears the animation-completed event, so all but the
        // last pressed button stop here.
        if (this != currentGameMode)
            return;

        // A mode with no lockIcon assigned is never treated as locked, even when the game is not
        // the full version.
        if (LockExists && IsLocked)
        {
            Utils.ShowPopup("LockInfoBox", true);
            return;
        }

        OnSetGameMode(gameMode);
        Utils.ShowScreen(nextScreen);
    }

    private void PushInEffect()
    {
        currentGameMode = this;
        OnPushInEffect(this.gameObject);
    }

    #endregion

    #region OTHER_METHODS

    void CheckIfModeLocked()
    {
        if (!LockExists)
            return;

        // The icon is fully opaque when unlocked and dimmed to 177/255 (about 0.69 alpha) when
        // locked.
        float iconAlpha = 255f / 255f;
        if (IsLocked)
        {
            iconAlpha = 177f / 255f;
        }
        lockIcon.SetActive(IsLocked);
        modeIcon.color = new Color(1f, 1f, 1f, iconAlpha);
    }

    #endregion
}
