/*
 * Fills the victory screen: enabling it raises OnSetWinView, and WinController.OnSetWinUI answers
 * with the winner's name and the bucks won.
 */
using DG.Tweening;
using Photon.Pun;
using Photon.Realtime;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WinView : MonoBehaviour
{
    public GameObject melsavoBucksWonPanel;
    public TextMeshProUGUI melsavoBucksText;
    public TextMeshProUGUI victoryText;

    public static Action OnSetWinView;

    void Awake()
    {
        WinController.OnSetWinUI += SetWinMelsavoBucks;
    }

    void OnDestroy()
    {
        WinController.OnSetWinUI -= SetWinMelsavoBucks;
    }

    void OnEnable()
    {
        OnSetWinView();
    }

    void ShowHideMelsavoBucksPanel(bool on)
    {
        melsavoBucksWonPanel.SetActive(on);
    }

    /// <summary>
    /// For example, wonBucks 0 still writes "0" but hides the bucks panel, while 25 shows it. The
    /// title becomes "VICTORY OF " followed by the uppercased username.
    /// </summary>
    void SetWinMelsavoBucks(int wonBucks, string username)
    {
        victoryText.text = "VICTORY OF " + username.ToUpper();
        bool on = wonBucks > 0;
        melsavoBucksText.text = wonBucks.ToString();
        ShowHideMelsavoBucksPanel(on);
    }
}
