/*
 * Hands out the win reward when WinView asks for it: three-player games pay 50, four-player games
 * 200 and any other count 0, sent to both listeners along with the player's username.
 */
using UnityEngine;

public class WinController : MonoBehaviour
{
    public static System.Action<int> OnSetWinMelsavoBucks;
    public static System.Action<int, string> OnSetWinUI;

    void Awake()
    {
        WinView.OnSetWinView += SetWinView;
    }

    void OnDestroy()
    {
        WinView.OnSetWinView -= SetWinView;
    }

    void SetWinView()
    {
        //WIN CONDITION
        int winAmount = 0;
        switch (GameModel.instance.NumberOfPlayers)
        {
            case 3: winAmount = 50; break;
            case 4: winAmount = 200; break;
        }

        OnSetWinMelsavoBucks(winAmount);
        OnSetWinUI(winAmount, UserProfileModel.instance.username);
    }
}
