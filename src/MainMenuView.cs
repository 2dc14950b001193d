using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main menu buttons. The Facebook press is only passed on through the static OnFBClicked event.
/// </summary>
public class MainMenuView : MonoBehaviour
{
    #region PUBLIC_VARIABLES

    public delegate void FBClicked();
    public static event FBClicked OnFBClicked;

    public Button fbShare;
    #endregion;

    #region CUSTOM_METHODS

    // Start is called before the first frame update
    void Start()
    {
        fbShare.onClick.AddListener(FacebookButtonClicked);
    }

    void OnEnable()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    void FacebookButtonClicked()
    {
        OnFBClicked();
    }

    public void SettingsButtonClicked()
    {
        // Shows the settings screen, then plays the click sound.
        Utils.ShowScreen("Settings");
        Utils.PlaySound("ButtonClick");
    }

    #endregion
}
