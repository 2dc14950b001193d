using System;
using UnityEngine;
using Config;

/// <summary>
/// One entrance effect on one UI object, played by InOutAnimationController. displacement is the
/// slide distance (20 by default), or the end scale of SCALE_IN (20 stands for 1).
/// </summary>
[Serializable]
public class AnimationDetails
{
    public Effect effect;
    public Events playOn = Events.ON_ENABLE;
    public GameObject obj;
    public Vector3 initialScale = Vector3.zero;
    public float delay = 0f;
    public float displacement = 20f;
    public float duration = 0.35f;
}
