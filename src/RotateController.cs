/*
 * Turns the object's enable and disable into OnRotateStart and OnRotateStop events for any
 * attached listeners.
 */
using UnityEngine;
using DG.Tweening;

public class RotateController : MonoBehaviour {

    public delegate void RotateStart();
    public delegate void RotateStop();
    public event RotateStart OnRotateStart;
    public event RotateStop OnRotateStop;

    void OnEnable()
    {
        // The event is checked because it may have no subscribers yet.
        if (OnRotateStart != null)
            OnRotateStart();
    }

    void OnDisable()
    {
        if (OnRotateStop != null)
            OnRotateStop();
    }
}
