/*
 * Keeps one instance as a singleton that holds the screen and popup objects and finds them by
 * GameObject name.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using System.Collections.Generic;
using Config;
using UnityEngine.EventSystems;
using Photon.Pun;

public class ScreenGamePlayModel : MonoBehaviour
{
    public List<GameObject> screens;
    public List<GameObject> popups;

    public static ScreenGamePlayModel instance;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
            instance = this;
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public GameObject GetScreen(string screen)
    {
        // Matches the exact GameObject name and returns the first hit, or null when nothing
        // matches.
        return screens.Find(x => x.name == screen);
    }

    public GameObject GetPopup(string popup)
    {
        return popups.Find(x => x.name == popup);
    }
}
