/*
 * Each time the object is enabled, a CoroutineWorker waits hideTime seconds and then destroys the
 * GameObject when isRemove is set, otherwise passes the objData value false to SetActive.
 */
using UnityEngine;

public class AutoHideParticle : MonoBehaviour
{
    public float hideTime = 1f;
    public bool isRemove;

    private void OnEnable()
    {
        CoroutineWorker coroutine = Utils.CreateCoroutineWorker();
        coroutine.OnCoroutineCompleted += AutoHide;
        coroutine.objData = false;
        coroutine.StartWaitCoroutine(hideTime);
    }

    private void AutoHide(object data)
    {
        if (isRemove)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive((bool)data);
        }
    }
}
