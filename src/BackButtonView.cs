using System;
using UnityEngine;
using UnityEngine.UI;
using Config;

/// <summary>
/// A back or close button; buttonType decides what it does, screenName names the screen to go back
/// to or the popup to close.
/// </summary>
public class BackButtonView : MonoBehaviour
{
    public static Action OnLogOut;
    public static Action OnLeaveRoom;

    public ButtonType buttonType;
    public string screenName;

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnBackButtonClicked);
    }

    void OnDestroy()
    {
        GetComponent<Button>().onClick.RemoveListener(OnBackButtonClicked);
    }

    public void OnBackButtonClicked()
    {
        Utils.PlaySound("ButtonClick");
        switch (buttonType)
        {
            case ButtonType.LOGOUT:
                OnLogOut();
                break;
            case ButtonType.LEAVE_ROOM:
                OnLeaveRoom();
                break;
            case ButtonType.CLOSE_POPUP:
                Utils.ShowPopup(screenName, false);
                break;
            case ButtonType.GAME_PLAY_CLOSE_POPUP:
                Utils.ShowGamePlayPopup(screenName, false);
                break;
            default:
                Utils.ShowScreen(screenName);
                break;
        }
    }
}
