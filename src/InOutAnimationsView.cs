using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays its entrance effects through InOutAnimationController each time it is enabled. An effect
/// without an object plays on this one.
/// </summary>
public class InOutAnimationsView : MonoBehaviour
{
    public delegate void ProcessAnimation(AnimationDetails details);
    public static event ProcessAnimation OnProcessAnimation;

    public List<AnimationDetails> animations;

    void OnEnable()
    {
        if (OnProcessAnimation == null)
            return;

        foreach (AnimationDetails details in animations)
        {
            if (details.obj == null)
                details.obj = gameObject;
            OnProcessAnimation(details);
        }
    }
}
