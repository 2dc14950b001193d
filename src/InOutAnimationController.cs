/*
 * Plays delayed entrance and attention effects on UI objects in response to static view events.
 * InOutAnimationsView.OnProcessAnimation supplies an AnimationDetails. StartAnimation puts scale
 * and fill effects into their start state at once, and then a CoroutineWorker waits details.delay
 * seconds and passes the same details back to PlayEffect, which picks a DOTween tween by effect.
 * GameModeView.OnPushInEffect triggers a short punch-scale, which restores the scale and raises
 * the static OnAnimationCompleted when it finishes.
 */
using UnityEngine;
using Config;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class InOutAnimationController : MonoBehaviour
{
    public delegate void AnimationCompletedMethod();
    public static event AnimationCompletedMethod OnAnimationCompleted;
    /// <summary>
    /// Only the most recently created worker is kept, so OnDestroy unsubscribes from and destroys
    /// that one alone.
    /// </summary>
    CoroutineWorker parentWorker;

    void Awake()
    {
        InOutAnimationsView.OnProcessAnimation += StartAnimation;
        GameModeView.OnPushInEffect += PushInEffect;
    }

    void OnDestroy()
    {
        InOutAnimationsView.OnProcessAnimation -= StartAnimation;
        GameModeView.OnPushInEffect -= PushInEffect;
        if (parentWorker != null)
        {
            parentWorker.OnCoroutineCompleted -= PlayEffect;
            // Removing the worker component stops its pending wait, so PlayEffect cannot run after
            // this controller is gone.
            Destroy(parentWorker);
        }
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void StartAnimation(AnimationDetails details)
    {
        switch (details.effect)
        {
            case Effect.SCALE_IN:
                // Setting the start state before the delay keeps the object from showing at its
                // final size or fill while it waits.
                details.obj.transform.localScale = details.initialScale;
                break;
            case Effect.FILL_IN:
                details.obj.transform.GetComponent<Image>().fillAmount = 0;
                break;
        }
        CoroutineWorker worker = Utils.CreateCoroutineWorker();
        worker.objData = details;
        worker.OnCoroutineCompleted += PlayEffect;
        // No error flag is passed, so after the delay the worker raises the completed event with
        // objData.
        worker.StartWaitCoroutine(details.delay);
        parentWorker = worker;
    }

    void PlayEffect(object objData)
    {
        AnimationDetails details = (AnimationDetails)objData;

        // The target may have been destroyed during the delay, and Unity's overloaded null check
        // catches that case.
        if (details.obj == null)
            return;
        switch (details.effect)
        {
            case Effect.LEFT_TO_RIGHT:
                LeftToRight(details);
                break;
            case Effect.RIGHT_TO_LEFT:
                RightToLeft(details);
                break;
            case Effect.TOP_TO_BOTTOM:
                TopToBottom(details);
                break;
            case Effect.BOTTOM_TO_TOP:
                BottomToTop(details);
                break;
            case Effect.SCALE_IN:
                ScaleIn(details);
                break;
            // The looping fade starts with FadeIn, which then alternates with FadeOut without end
            // through the OnComplete callbacks.
            case Effect.FADE_IN_OUT_LOOP:
                FadeIn(details);
                break;
            case Effect.SHOW_OBJ:
                ShowHideObj(details, true);
                break;
            case Effect.HIDE_OBJ:
                ShowHideObj(details, false);
                break;
            case Effect.FADE_IN:
                FadeIn(details);
                break;
            case Effect.FADE_OUT:
                FadeOut(details);
                break;
            case Effect.FILL_IN:
                FillIn(details);
                break;
            default:
                break;
        }
    }

    void LeftToRight(AnimationDetails details)
    {
        GameObject obj = details.obj;
        // The object's current x is the end point. It jumps back by displacement and tweens to
        // where it was. Example: x 100 with displacement 50 starts at 50 and moves to 100 over
        // duration seconds.
        float initPos = obj.transform.position.x;
        float startX = initPos - details.displacement;
        Vector3 startPosition = obj.transform.position;
        startPosition.x = startX;
        obj.transform.position = startPosition;
        obj.transform.DOMoveX(initPos, details.duration);
    }

    void RightToLeft(AnimationDetails details)
    {
        GameObject obj = details.obj;
        float initPos = obj.transform.position.x;
        float startX = initPos + details.displacement;
        Vector3 startPosition = obj.transform.position;
        startPosition.x = startX;
        obj.transform.position = startPosition;
        obj.transform.DOMoveX(initPos, details.duration);
    }

    void TopToBottom(AnimationDetails details)
    {
        GameObject obj = details.obj;
        float initPos = obj.transform.position.y;
        // The start is initPos plus displacement, so the object begins above its resting y and
        // slides down.
        float startY = initPos + details.displacement;
        Vector3 startPosition = obj.transform.position;
        startPosition.y = startY;
        obj.transform.position = startPosition;
        obj.transform.DOMoveY(initPos, details.duration);
    }

    void BottomToTop(AnimationDetails details)
    {
        GameObject obj = details.obj;
        float initPos = obj.transform.position.y;
        float startY = initPos - details.displacement;
        Vector3 startPosition = obj.transform.position;
        startPosition.y = startY;
        obj.transform.position = startPosition;
        obj.transform.DOMoveY(initPos, details.duration);
    }

    void ScaleIn(AnimationDetails details)
    {
        GameObject obj = details.obj;
        // A zero duration falls back to 0.35 seconds, and a displacement of exactly 20 becomes 1.
        // The displacement is then used as the uniform target scale, and both changes are written
        // into details.
        if (details.duration == 0)
            details.duration = .35f;

        if (details.displacement == 20)
            details.displacement = 1;
        obj.transform.DOScale(details.displacement, details.duration);
    }

    void FadeIn(AnimationDetails details)
    {
        GameObject obj = details.obj;
        // This lowers alpha: to 0.2 in the loop and then on to FadeOut, or to 0 for a plain
        // FADE_IN.
        if (details.effect == Config.Effect.FADE_IN_OUT_LOOP)
            obj.transform.GetComponent<Image>().DOFade(.2f, details.duration).OnComplete(delegate
            {
                FadeOutLoop(details);
            });
        else
            obj.transform.GetComponent<Image>().DOFade(0, details.duration);
    }

    void FadeOut(AnimationDetails details)
    {
        GameObject obj = details.obj;
        // This raises alpha to 0.8 in the loop, or to 1 for FADE_OUT. Each loop step schedules the
        // opposite step, so the loop has no end of its own.
        if (details.effect == Config.Effect.FADE_IN_OUT_LOOP)
            obj.transform.GetComponent<Image>().DOFade(.8f, details.duration).OnComplete(delegate
            {
                FadeInLoop(details);
            });
        else
            obj.transform.GetComponent<Image>().DOFade(1, details.duration);
    }

    void FadeOutLoop(object objData)
    {
        FadeOut((AnimationDetails)objData);
    }

    void FadeInLoop(object objData)
    {
        FadeIn((AnimationDetails)objData);
    }

    void ShowHideObj(AnimationDetails details, bool show)
    {
        // SHOW_OBJ and HIDE_OBJ only toggle activity after the delay, with no tween.
        details.obj.SetActive(show);
    }

    void FillIn(AnimationDetails details)
    {
        details.obj.transform.GetComponent<Image>().DOFillAmount(1, details.duration);
    }

    void PushInEffect(GameObject obj)
    {
        // Punches the scale inward by a tenth for 0.2 seconds with 10 vibrations, and resets it on
        // completion.
        obj.transform.DOPunchScale(Vector3.one * -.1f, 0.2f, 10).OnComplete(delegate
        {
            AnimationCompleted(obj);
        });
    }

    void AnimationCompleted(object obj)
    {
        (obj as GameObject).transform.localScale = Vector3.one;
        OnAnimationCompleted();
    }
}
