using System;
using UnityEngine;

/// <summary>
/// Once the cameras have left the dice, every client puts both dice back on their board spots.
/// </summary>
public class SyncDice : MonoBehaviour
{
    public static Action OnResetDicePosition;

    void Awake()
    {
        ZoomCamera.OnDiceZoomOut += ResetDicePosition;
    }

    void OnDestroy()
    {
        ZoomCamera.OnDiceZoomOut -= ResetDicePosition;
    }

    void ResetDicePosition()
    {
        OnResetDicePosition?.Invoke();
    }
}
