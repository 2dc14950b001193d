using UnityEngine;
using AppleAuth;
using AppleAuth.Enums;
using AppleAuth.Interfaces;
using AppleAuth.Native;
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

    IAppleAuthManager appleAuthManager;

    void Awake()
    {
        LoginView.OnAppleLogin += HandleAppleLogin;
        if (AppleAuthManager.IsCurrentPlatformSupported)
            appleAuthManager = new AppleAuthManager(new PayloadDeserializer());
    }

    void OnDestroy()
    {
        LoginView.OnAppleLogin -= HandleAppleLogin;
    }

    void Update()
    {
        // The manager delivers its callbacks from Update.
        if (appleAuthManager != null)
            appleAuthManager.Update();
    }

    void HandleAppleLogin()
    {
        if (appleAuthManager == null)
        {
            OnLoginFailed("Apple Login not supported on this device.");
            return;
        }

        Utils.ShowLoading(true);
        AppleAuthLoginArgs loginArgs = new AppleAuthLoginArgs(LoginOptions.IncludeEmail | LoginOptions.IncludeFullName);
        appleAuthManager.LoginWithAppleId(loginArgs, LoginSuccess, LoginError);
    }

    void LoginSuccess(ICredential credential)
    {
        IAppleIDCredential appleIdCredential = credential as IAppleIDCredential;
        if (appleIdCredential == null)
        {
            LoginError(null);
            return;
        }

        string name = "";
        if (appleIdCredential.FullName != null)
            name = (appleIdCredential.FullName.GivenName + " " + appleIdCredential.FullName.FamilyName).Trim();

        WWWForm form = new WWWForm();
        form.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);
        form.AddField("platform_id", ((int)Platform.APPLE));
        form.AddField("email", appleIdCredential.Email ?? "");
        form.AddField("name", name);
        form.AddField("username", name);
        form.AddField("appleId", appleIdCredential.User);

        OnProcessLogin(form);
    }

    void LoginError(IAppleError error)
    {
        Utils.ShowLoading(false);
        OnLoginFailed("Apple Login Failed.");
    }
}
