/*
 * Copies the public Score into the local Photon player's score whenever Score changes.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Pun.UtilityScripts;

public class ScoreHelper : MonoBehaviour
{
    public int Score;
    private int _currentScore;

    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // Caching the last sent value avoids a network update every frame; a Score of 0 at start
        // is never sent.
        if (PhotonNetwork.LocalPlayer != null && Score != _currentScore)
        {
            _currentScore = Score;
            PhotonNetwork.LocalPlayer.SetScore(Score);
        }
    }
}
