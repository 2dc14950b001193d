/*
 * Pause button that stops game time by setting Time.timeScale to 0 and opens the "PauseScreen"
 * gameplay popup. It is hidden at Start unless PauseButtonController reports an offline game mode.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PauseButtonView : MonoBehaviour
{
    #region PROTECTED_VARIABLES

    [SerializeField]
    private Button pauseButton;
    private PauseButtonController pauseButtonController;

    #endregion

    #region MONOBEHAVIOUR_CALLBACKS

    void Awake()
    {
        // The controller must be on the same GameObject; it is fetched in Awake so that Start can
        // query it.
        pauseButtonController = GetComponent<PauseButtonController>();
        pauseButton.onClick.AddListener(OnButtonClicked);
    }

    void Start()
    {
        if(!pauseButtonController.IsOfflineGameMode())
        {
            pauseButton.gameObject.SetActive(false);
        }
    }

    #endregion

    #region UI_CALLBACKS

    public void OnButtonClicked()
    {
        Time.timeScale = 0;
        Utils.ShowGamePlayPopup("PauseScreen", true);
    }
    #endregion
}
