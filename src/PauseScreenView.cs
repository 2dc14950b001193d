/*
 * Pause popup whose resume and close buttons both run the same handler. That handler sets
 * Time.timeScale back to 1 and hides the "PauseScreen" popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PauseScreenView : MonoBehaviour
{
    #region PROTECTED_VARIABLES

    [SerializeField]
    private Button resumeButton;
    [SerializeField]
    private Button closeButton;
    #endregion

    #region MONOBEHAVIOUR_CALLBACKS

    void Awake()
    {
        resumeButton.onClick.AddListener(OnResumeButtonClicked);
        closeButton.onClick.AddListener(OnResumeButtonClicked);
    }

    #endregion

    #region UI_CALLBACKS

    private void OnResumeButtonClicked()
    {
        // Time is restored before the popup is hidden, so the game runs again as soon as the
        // screen goes away.
        Time.timeScale = 1;
        HidePauseScreen();
    }

    #endregion

    void HidePauseScreen()
    {
        Utils.ShowGamePlayPopup("PauseScreen", false);
    }
}
