using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Config;

/// <summary>
/// Plays its entrance effects through InOutAnimationController when it is enabled or the pointer
/// enters or leaves it, as each effect's playOn says. An effect without an object plays on this one.
/// </summary>
public class InOutAnimationsView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public delegate void ProcessAnimation(AnimationDetails details);
    public static event ProcessAnimation OnProcessAnimation;

    public List<AnimationDetails> animations;

    void OnEnable()
    {
        Play(Events.ON_ENABLE);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Play(Events.ON_POINTER_ENTER);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Play(Events.ON_POINTER_EXIT);
    }

    void Play(Events trigger)
    {
        if (OnProcessAnimation == null)
            return;

        foreach (AnimationDetails details in animations)
        {
            if (details.playOn != trigger)
                continue;
            if (details.obj == null)
                details.obj = gameObject;
            OnProcessAnimation(details);
        }
    }
}
