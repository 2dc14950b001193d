/*
 * Runs one short-lived coroutine job per instance and reports the result through two events, and
 * then the instance removes itself. Callers create a worker, subscribe to OnCoroutineCompleted or
 * OnCoroutineError, set objData if it is needed, and then call one Start method. Both events run
 * DestroyInstance, which Awake subscribes first. Handlers added later still run in the same
 * invocation, because Unity defers Destroy to the end of the frame. ProcessAPI runs a web request
 * alongside a 30 second timer on the same object, and whichever reports first destroys the worker
 * and stops the other.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Config;

public class CoroutineWorker : MonoBehaviour
{
    public delegate void CoroutineCompleted(object obj);
    public delegate void CoroutineError(string msg);

    public event CoroutineError OnCoroutineError;
    public event CoroutineCompleted OnCoroutineCompleted;
    public object objData;
    // Use this for initialization
    private void Awake()
    {
        // These subscriptions also keep both events non-null, which is why the coroutines invoke
        // them without a null check.
        OnCoroutineCompleted += DestroyInstance;
        OnCoroutineError += DestroyInstance;
        // The parameterless Destroy overload below is the one bound here, so leaving the play
        // scene removes the worker.
        Utils.OnExitPlayScene += Destroy;
    }

    void OnDestroy()
    {
        OnCoroutineCompleted -= DestroyInstance;
        OnCoroutineError -= DestroyInstance;
        Utils.OnExitPlayScene -= Destroy;
    }

    void Destroy()
    {
        DestroyInstance(this.gameObject);
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void DestroyInstance(object obj)
    {
        // Stopping coroutines takes effect at once, so a pending timer or request cannot raise a
        // second event before the deferred object destruction happens.
        StopAllCoroutines();
        Destroy(this.gameObject);
    }

    public void StartWaitCoroutine(float time, bool isError = false)
    {
        try
        {
            StartCoroutine(WaitForSeconds(time, isError));
        }catch(System.Exception)
        {

        }
    }

    public void StartWaitForFrameCoroutine()
    {
        StartCoroutine("WaitForFrame");
    }

    public void StartProcessingAPI(string url, WWWForm form, bool showLoading = true)
    {
        StartCoroutine(ProcessAPI(url, form, showLoading));
    }

    public void StartWaitForEndOfFrameCoroutine()
    {
        StartCoroutine("WaitForEndOfFrame");
    }

    IEnumerator WaitForSeconds(float time, bool isError)
    {
        yield return new WaitForSeconds(time);
        if (isError)
        {
            Utils.ShowLoading(false);
            OnCoroutineError("Error Occurred! Server Timeout.");
        }
        else
            OnCoroutineCompleted(objData);
    }

    IEnumerator WaitForFrame()
    {
        yield return null;
        OnCoroutineCompleted(objData);
    }

    IEnumerator WaitForEndOfFrame()
    {
        yield return new WaitForEndOfFrame();
        OnCoroutineCompleted(objData);
    }

    IEnumerator ProcessAPI(string url, WWWForm form, bool showLoading = true)
    {
        if (showLoading)
            Utils.ShowLoading(true);

        // The request starts one second after the loading indicator is shown.
        yield return new WaitForSeconds(1.0f);

        // Starts the timeout alongside the request on this same worker. If the timeout fires
        // first, it raises the error event and destroys the worker, which also ends this
        // coroutine.
        StartWaitCoroutine(30f, true);

        WWW www;

        if (form == null)
            www = new WWW(url);
        else
            www = new WWW(url, form);
        yield return www;

        if (showLoading)
            Utils.ShowLoading(false);

        // A response whose body is only whitespace counts as a failure, the same as a transport
        // error.
        if (www.error != null || www.text.Trim().Length == 0)
        {
            OnCoroutineError("Error Occurred! Server Timeout.");
        }
        else
        {
            OnCoroutineCompleted(www.text);
        }
        www.Dispose();
    }
}
