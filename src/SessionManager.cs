/*
 * Tracks whether a login session is on and, while it is, checks with the server every five seconds
 * that the user's registered device is this device. Starting a session sets the flag and begins
 * the loop. Each passing check schedules the next one, while a failed request, a false status or
 * another deviceId raises OnSessionFailed and ends the loop. Closing the session clears the flag,
 * which stops the loop at its next step.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class SessionManager : MonoBehaviour
{
    /// <summary>
    /// This relative path gets Config.Statics.baseURL prefixed in Awake.
    /// </summary>
    private string verfiySessionURL = "user_device";

    public static bool isSessionOn;

    public static event Action<string> OnSessionFailed;



    private void Awake()
    {
        verfiySessionURL = Config.Statics.baseURL + verfiySessionURL;
        // Delegates run in subscription order, so the flag is already true when
        // VerifySessionExists runs.
        LoginController.OnSessionStarted += SessionStarted;
        LoginController.OnSessionStarted += VerifySessionExists;
        LoginController.OnSessionClosed += SessionClosed;
    }



    private void OnDestroy()
    {
        LoginController.OnSessionStarted -= SessionStarted;
        LoginController.OnSessionStarted -= VerifySessionExists;
        LoginController.OnSessionClosed -= SessionClosed;
    }



    // Start is called before the first frame update
    void Start()
    {

    }



    // Update is called once per frame
    void Update()
    {
    }



    private void SessionStarted()
    {
        isSessionOn = true;
    }



    private void SessionClosed()
    {
        isSessionOn = false;
    }



    private void VerifySessionExists()
    {

        // The flag is checked again after the wait and after the response, so a session closed
        // mid-cycle neither sends nor acts on a result.
        if (!isSessionOn)
            return;

        var worker = Utils.CreateCoroutineWorker();
        // The user id is captured now and reaches the request as worker data.
        worker.objData = UserProfileModel.instance.user_id;
        worker.OnCoroutineCompleted += ProcessVerifySessionAPI;
        worker.StartWaitCoroutine(5);
    }



    private void ProcessVerifySessionAPI(object data)
    {

        if (!isSessionOn)
            return;

        var form = new WWWForm();
        form.AddField("userid", (int)data);
        form.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);

        var worker = Utils.CreateCoroutineWorker();
        worker.OnCoroutineCompleted += ProcessSessionAPIResult;
        worker.OnCoroutineError += SessionFailed;
        worker.StartProcessingAPI(verfiySessionURL, form);
    }



    private void ProcessSessionAPIResult(object obj)
    {
        if (!isSessionOn)
            return;

        Config.APIResponse response = JsonUtility.FromJson<Config.APIResponse>((string)obj);

        // Only the first entry of data is compared with this device.
        if (response.status && response.data[0].deviceId == SystemInfo.deviceUniqueIdentifier)
        {
            VerifySessionExists();
        }
        else
        {
            // No new check is scheduled here, so polling stops until a session starts again.
            SessionFailed(null);
        }
    }


    private void SessionFailed(object obj)
    {
        OnSessionFailed("Session Expired! Login Again.");
    }
}
