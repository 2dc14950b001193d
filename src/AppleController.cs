using UnityEngine;
using AppleAuth;
using Config;

/// <summary>
/// Sign in with Apple, then the same server login as Facebook: the Apple user id goes to
/// user_login as "appleId". Apple gives the email and name only on the first sign-in.
/// </summary>
public class AppleController : MonoBehaviour
{
    public delegate void ProcessAppleLoginMethod(WWWForm loginForm);
    public static event ProcessAppleLoginMethod OnProcessLogin;

    public delegate void LoginFailed(string msg);
    public static event LoginFailed OnLoginFailed;

    AppleAuthManager appleAuthManager;

    void Awake()
    {
        LoginView.OnAppleLogin += HandleAppleLogin;
        if (AppleAuthManager.IsCurrentPlatformSupported)
            appleAuthManager = new AppleAuthManager();
    }

    void OnDestroy()
    {
        LoginView.OnAppleLogin -= HandleAppleLogin;
    }

    void HandleAppleLogin()
    {
        if (appleAuthManager == null)
        {
            OnLoginFailed("Apple Login not supported on this device.");
            return;
        }

        Utils.ShowLoading(true);
        appleAuthManager.LoginWithAppleId(LoginSuccess, LoginError);
    }

    void LoginSuccess(AppleIdCredential appleIdCredential)
    {
        string name = appleIdCredential.FullName ?? "";

        WWWForm form = new WWWForm();
        form.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);
        form.AddField("platform_id", ((int)Platform.APPLE));
        form.AddField("email", appleIdCredential.Email ?? "");
        form.AddField("name", name);
        form.AddField("username", name);
        form.AddField("appleId", appleIdCredential.User);

        OnProcessLogin(form);
    }

    void LoginError(string error)
    {
        Utils.ShowLoading(false);
        OnLoginFailed("Apple Login Failed.");
    }
}
