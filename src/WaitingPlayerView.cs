using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One seat of a waiting-room panel: the Photon player sitting there and the name shown.
/// </summary>
public class WaitingPlayerView : MonoBehaviour
{
    public Photon.Realtime.Player photonPlayer;
    public Text playerName;

    public void SetPlayer(Photon.Realtime.Player player, bool isMyPlayer)
    {
        photonPlayer = player;
        playerName.text = isMyPlayer ? "YOU" : player.CustomProperties["name"].ToString();
    }

    public void ResetPlayer()
    {
        photonPlayer = null;
        playerName.text = "Waiting...";
    }
}
