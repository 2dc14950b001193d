using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fetches the user's coins, full-version state and avatars again from the server each time it is
/// shown, or when its button is pressed.
/// </summary>
public class RefreshPlayerDetailsView : MonoBehaviour
{
    public static Action OnRefreshUserDetails;

    public Button refreshButton;

    void Awake()
    {
        if (refreshButton != null)
            refreshButton.onClick.AddListener(Refresh);
    }

    void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        if (Utils.instance != null && Utils.instance.isUserLogin)
            OnRefreshUserDetails();
    }
}
