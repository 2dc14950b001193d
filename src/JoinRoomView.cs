using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The join button of the room screens. With a room code field (joining a friends room) the typed
/// code is passed on first; an empty code is refused.
/// </summary>
public class JoinRoomView : MonoBehaviour
{
    public static Action OnJoinClicked;
    public static Action<string, bool> OnSetFriendsRoomName;

    public Button joinButton;
    public InputField roomCodeInput;

    void Awake()
    {
        joinButton.onClick.AddListener(OnJoinButtonClicked);
    }

    void OnDestroy()
    {
        joinButton.onClick.RemoveListener(OnJoinButtonClicked);
    }

    public void OnJoinButtonClicked()
    {
        Utils.PlaySound("ButtonClick");

        if (roomCodeInput != null)
        {
            string roomCode = roomCodeInput.text.Trim();
            if (roomCode.Length == 0)
            {
                Utils.CreateMessageBox(true, "Please enter the room code.", true);
                return;
            }
            OnSetFriendsRoomName(roomCode, false);
        }

        OnJoinClicked();
    }
}
