/*
 * Handles the in-game exit button. It asks for confirmation in a message box placed over the root
 * canvas. On OK in offline mode it raises OnDeclareWinner with false and a reason. Otherwise it
 * clears the saved room name and raises OnPlayerExitGame with the user id, the player's color as a
 * number and EXIT_GAME. The home button leaves the play scene without asking.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;
using System;
using Photon.Pun;
using Photon.Realtime;
using AppleAuth;
using Config;


public class LoadHomeScene : MonoBehaviour
{
    public static Action<int, int, PlayerDisconnectionScenarios> OnPlayerExitGame;
    public static Action<bool, string> OnDeclareWinner;


    public void OnButtonClicked()
    {
        
        var messageBox = Utils.CreateMessageBox(false, "Do you want to exit current game?", false);
        // Parenting to the root and moving it last draws the box above every other child.
        messageBox.transform.SetParent(transform.root);
        messageBox.transform.SetAsLastSibling();
        // Zero offsets make the box fill its anchors' rect.
        messageBox.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        messageBox.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        messageBox.transform.localScale = Vector3.one;
        // The box also destroys itself on OK, and ExitGame runs alongside that.
        messageBox.OnOkClicked += ExitGame;
        Utils.PlaySound("ButtonClick");
        
    }

    

    private void ExitGame()
    {
        if (PhotonNetwork.OfflineMode)
        {
            OnDeclareWinner(false, "Player Left Room In Between");
            return;
        }

        Utils.DeletePlayerPrefs("room_name");
        OnPlayerExitGame(UserProfileModel.instance.user_id, (int)BoardData.instance.MyPlayerColor, PlayerDisconnectionScenarios.EXIT_GAME);
    }



    public void OnHomeButtonClicked()
    {
        Utils.ExitPlayScene();
    }
}
