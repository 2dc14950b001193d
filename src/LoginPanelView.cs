using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoginPanelView : MonoBehaviour
{
    public static Action OnPanelEnabled;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnEnable()
    {
        // Invoked with no null check, so this throws unless some listener such as LoginView has
        // subscribed.
        OnPanelEnabled();
    }
}
