/*
 * A dialog with OK and Cancel buttons. Initialize hides Cancel for OK-only boxes and hides OK for
 * auto-hiding ones, and sets the localization term. Pressing either button, exiting the play
 * scene, or the 0.6-second auto-hide timer destroys the box. Callers add their own handlers to
 * OnOkClicked or OnCancelClicked, and these run after DestroyInstance.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using I2.Loc;

public class MessageBox : MonoBehaviour
{
    public Button ok;
    public Button cancel;
    public Text message;
    public Localize msgLocalize;
    public Action OnOkClicked;
    public Action OnCancelClicked;

    private bool isOKOnly;
    private bool isAutoHide;



    private void Awake()
    {
        // DestroyInstance is added first, so it runs before a caller's handler. Unity defers
        // Destroy until the end of the frame, so the caller's handler still runs.
        OnOkClicked += DestroyInstance;
        OnCancelClicked += DestroyInstance;
        Utils.OnExitPlayScene += DestroyInstance;
    }



    private void OnDestroy()
    {
        OnOkClicked -= DestroyInstance;
        OnCancelClicked -= DestroyInstance;
        Utils.OnExitPlayScene -= DestroyInstance;
    }



    public void Initialize(bool okOnly, string text, bool autohide)
    {
        if (okOnly)
            cancel.gameObject.SetActive(false);

        if (autohide)
            ok.gameObject.SetActive(false);

        msgLocalize.SetTerm(text);

        // When localizing leaves the label blank, the raw text is shown instead.
        if (message.text.Trim().Length == 0)
            message.text = text;

        isOKOnly = okOnly;
        isAutoHide = autohide;

        if (isAutoHide)
            WaitAndHide();
    }


    void Start()
    {

    }
    


    void Update()
    {

    }



    private void DestroyInstance()
    {
        // The Unity null check lets this run more than once, for example on OK and then on scene
        // exit.
        if (gameObject == null)
            return;

        Destroy(gameObject);
    }



    public void OkButtonClicked()
    {
        OnOkClicked();
    }



    public void CancelButtonClicked()
    {
        OnCancelClicked();
    }



    public void WaitAndHide()
    {
        var worker = Utils.CreateCoroutineWorker();
        worker.OnCoroutineCompleted += HideMessageBox;
        worker.StartWaitCoroutine(0.6f);
    }



    private void HideMessageBox(object data)
    {
        DestroyInstance();
    }
}
