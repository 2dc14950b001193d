using System;
using UnityEngine;

public class PlayWithFriendsView : MonoBehaviour
{
    #region CALLBACKS_VARIABLES

    public static Action OnCreateFriendsRoom;
    #endregion

    #region MONOBEHAVIOUR_CALLBACKS

    void OnEnable()
    {
        // Each time this screen is enabled, a new friends room is requested.
        OnCreateFriendsRoom();
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    #endregion
}
