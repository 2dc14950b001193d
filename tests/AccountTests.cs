/*
 * Drives the account screens of the running game through the harness: each test starts the "Main"
 * scene, clicks and types by object path, runs simulated frames until a screen or message appears,
 * then checks the UI, PlayerPrefs and the local API server's records. Settings such as
 * GAME_PLATFORM and the identity variables are set with Set before Start, so the game reads them
 * as it starts. Server state is made or read directly with NewAccount, Api and User, apart from
 * the game's own requests. Start keeps the prefs folder, which is what the auto-login, logout and
 * restore cases rely on.
 */
using Facebook.Unity;
using UnityEngine;
using Xunit;

// The account: registering, logging in and out, through the login and register screens as a person uses them.
public class AccountTests : GameTest
{
    /// <summary>
    /// Takes a fresh game from the first Settings screen through Continue to Login and on to
    /// Registration; Start resets the engine, so only prefs survive from before, and the assert
    /// stops the test if the navigation lands elsewhere.
    /// </summary>
    void OpenRegistration()
    {
        Start();
        Click("Canvas/Settings/Buttons/Continue");
        Click("Canvas/Login/Panel/Register");
        Assert.Equal("Registration", Screen);
    }

    /// <summary>
    /// The display name is always "Reg Ister" and the email is the username plus a fixed domain,
    /// which is why the first test can log in with that email; Type invokes onEndEdit, so each
    /// field's end-of-edit handlers run as if the user left it.
    /// </summary>
    void FillRegistration(string username, string password, string confirm)
    {
        Type("Canvas/Registration/name", "Reg Ister");
        Type("Canvas/Registration/email", username + "@example.com");
        Type("Canvas/Registration/username", username);
        Type("Canvas/Registration/password", password);
        Type("Canvas/Registration/confirmPassword", confirm);
        Click("Canvas/Registration/Submit");
    }

    [Fact]
    public void Register_NewAccount_ThenLogsInWithIt()
    {
        OpenRegistration();
        // The toggle named "1" is chosen before the form is filled; the last assertion expects the
        // server to hold gender 1.
        Click("Canvas/Registration/gender/1");
        FillRegistration("newbie", "pw123", "pw123");
        // RunUntil ticks frames with short real sleeps so the HTTP reply can arrive, and fails
        // only after more than 20 s of game time and 10 s of real time.
        RunUntil(() => Screen == "RegisterSuccess", "registration");
        Click("Canvas/RegisterSuccess/Login");
        // The explicit password is needed because this account's password is pw123, not LogIn's
        // default.
        LogIn("newbie@example.com", "pw123");
        Click("Canvas/MainMenu/ProfilePic");
        Assert.Equal("Reg Ister", Text("Canvas/MainMenu/ProfileDetails/Details/Username"));
        // the form's fields reached the server: name, email (it logs in), username, password and the gender toggle's name
        var user = User(Api("user_login", "username", "newbie", "password", "pw123", "platform_id", 1, "deviceId", "device-A"));
        Assert.Equal(1, user.GetProperty("gender").GetInt32());
    }

    [Fact]
    public void Register_PasswordsDiffer_ErrorShownNothingSent()
    {
        OpenRegistration();
        FillRegistration("newbie", "pw123", "pw124");
        // Two seconds of game time give any request a chance to go out; the failed user_login
        // afterwards shows no account named newbie exists on the server.
        Run(2f);
        Assert.Equal("Password and Confirm password do not match", Text("Canvas/Registration/errorMsg"));
        Assert.Equal("Registration", Screen);
        Assert.False(Api("user_login", "username", "newbie", "password", "pw123", "platform_id", 1).GetProperty("status").GetBoolean());
    }

    [Fact]
    public void Register_TakenUsername_ShowsServersMessage_ServerDown_ShowsTheFailure()
    {
        // The account is made straight on the server, so the game's registration meets a username
        // already taken and must show the server's own message.
        NewAccount("taken");
        OpenRegistration();
        FillRegistration("taken", "pw123", "pw123");
        RunUntil(() => Shown("Canvas/Registration/errorMsg"), "the error");
        Assert.Equal("Username already exists", Text("Canvas/Registration/errorMsg"));

        // With the API server disposed, the second submission gets no reply; the game's timeout
        // text must appear while the screen stays on Registration.
        StopServer();
        FillRegistration("newbie", "pw123", "pw123");
        RunUntil(() => Text("Canvas/Registration/errorMsg") == "Error Occurred! Server Timeout.", "the failure");
        Assert.Equal("Registration", Screen);
    }

    [Fact]
    public void PasswordLogin_MainMenuShowsServersWallet()
    {
        // NewAccount saves a wallet of 2500 skullybucks and 3 gold through saveUserData and names
        // the account "player Name", which is what the menu and profile must show.
        NewAccount("player", 2500, 3);
        LogIn("player");
        Assert.Equal("2500", Text("Canvas/MainMenu/Coins/Skullybucks"));
        Assert.Equal("3", Text("Canvas/MainMenu/Coins/GoldDollars"));
        Click("Canvas/MainMenu/ProfilePic");
        Assert.Equal("player Name", Text("Canvas/MainMenu/ProfileDetails/Details/Username"));
    }

    [Fact]
    public void PasswordLogin_WrongPassword_ShowsServersMessage()
    {
        NewAccount("player");
        // The form is filled by hand instead of with LogIn, because LogIn would wait for a main
        // menu that never comes.
        Start();
        Click("Canvas/Settings/Buttons/Continue");
        Type("Canvas/Login/Panel/username", "player");
        Type("Canvas/Login/Panel/password", "wrong");
        Click("Canvas/Login/Panel/Login");
        // The condition needs non-empty text as well as visibility, so an error label that is
        // already shown but blank does not end the wait.
        RunUntil(() => Shown("Canvas/Login/Panel/errorMsg") && Text("Canvas/Login/Panel/errorMsg") != "", "the error");
        Assert.Equal("Invalid Username/Password", Text("Canvas/Login/Panel/errorMsg"));
        Assert.Equal("Login", Screen);
        // A refused login must not leave the isLogin pref set.
        Assert.False(PlayerPrefs.HasKey("isLogin"));
    }

    [Fact]
    public void GuestLogin_ByDeviceId()
    {
        Start();
        Click("Canvas/Settings/Buttons/Continue");
        Click("Canvas/Login/Panel/Guest");
        RunUntil(() => Screen == "MainMenu", "the main menu");
        // The id the game saved is compared below with the server's answer for device-A, the
        // device id the harness gives the game through GAME_DEVICE_ID.
        int id = PlayerPrefs.GetInt("userid");
        // A guest login is expected to store platform 3.
        Assert.Equal(3, PlayerPrefs.GetInt("platform"));
        // the same device logs in to the same guest account
        Assert.Equal(id, User(Api("user_login", "platform_id", 3, "deviceId", "device-A")).GetProperty("user_id").GetInt32());
    }

    [Fact]
    public void FacebookLogin_WithIdentity_ProfileFromGraph()
    {
        Set("GAME_PLATFORM", "Android");
        // The identity's second field is the name the profile must later show; both variables are
        // set before Start so the game reads them.
        Set("GAME_FB_IDENTITY", "fb77;Fay Book;fay@example.com");
        Start();
        Click("Canvas/Settings/Buttons/Continue");
        Click("Canvas/Login/Panel/LoginWithFacebook/Facebook");
        RunUntil(() => Screen == "MainMenu", "the main menu");
        Assert.Equal(2, PlayerPrefs.GetInt("platform"));
        // Assert.Same requires the very sprite object held by FacebookModel.instance, not an equal
        // copy.
        Assert.Same(FacebookModel.instance.profilePic, Find("Canvas/MainMenu/ProfilePic").GetComponent<UnityEngine.UI.Image>().sprite);
        Click("Canvas/MainMenu/ProfilePic");
        Assert.Equal("Fay Book", Text("Canvas/MainMenu/ProfileDetails/Details/Username"));
    }

    [Fact]
    public void FacebookLogin_NoIdentity_Cancelled()
    {
        // Without GAME_FB_IDENTITY the login must fail with a message; after Ok the game is back
        // on Login with the loading overlay hidden.
        Set("GAME_PLATFORM", "Android");
        Start();
        Click("Canvas/Settings/Buttons/Continue");
        Click("Canvas/Login/Panel/LoginWithFacebook/Facebook");
        RunUntil(() => Message != null, "a message");
        Assert.Equal("Facebook Login Failed.", Message);
        Ok();
        Assert.Equal("Login", Screen);
        Assert.False(Shown("Canvas/Loading"));
    }

    [Fact]
    public void AppleLogin_OnIPhone()
    {
        Set("GAME_PLATFORM", "IPhonePlayer");
        Set("GAME_APPLE_IDENTITY", "apple9;Ann Apple;ann@example.com");
        Start();
        Click("Canvas/Settings/Buttons/Continue");
        Click("Canvas/Login/Panel/Apple");
        RunUntil(() => Screen == "MainMenu", "the main menu");
        // An Apple login on IPhonePlayer is expected to store platform 4.
        Assert.Equal(4, PlayerPrefs.GetInt("platform"));
        Click("Canvas/MainMenu/ProfilePic");
        Assert.Equal("Ann Apple", Text("Canvas/MainMenu/ProfileDetails/Details/Username"));
    }

    [Fact]
    public void AutoLogin_OnTheNextStart()
    {
        NewAccount("player", 1200);
        LogIn("player");
        // This second Start keeps the saved prefs, so the game must reach the main menu with no
        // input; the coin check shows the wallet was fetched, not just the screen switched.
        Start();
        RunUntil(() => Screen == "MainMenu" && Text("Canvas/MainMenu/Coins/Skullybucks") == "1200", "the main menu by itself");
    }

    [Fact]
    public void SessionCheck_OtherDeviceLogsThisOneOut()
    {
        NewAccount("player");
        LogIn("player");
        // Eight quiet seconds of game time show the session check passes while this device holds
        // the latest login.
        Run(8f);
        Assert.Null(Message);
        // The same account logs in from device-B directly on the server, with NewAccount's default
        // password; the game's periodic check must notice within the 8 s timeout.
        Api("user_login", "username", "player", "password", "secret1", "platform_id", 1, "deviceId", "device-B");
        RunUntil(() => Message != null, "the session check", 8f);
        Assert.Equal("Session Expired! Login Again.", Message);
        Ok();
        Assert.Equal("Login", Screen);
        Assert.False(PlayerPrefs.HasKey("isLogin"));
    }

    [Fact]
    public void LogOut_PrefsClearedBackToLogin()
    {
        NewAccount("player");
        LogIn("player");
        // Logout takes effect within the click's single frame: screen and prefs are checked right
        // after it.
        Click("Canvas/MainMenu/Logout");
        Assert.Equal("Login", Screen);
        Assert.False(PlayerPrefs.HasKey("userid"));
        // With userid cleared, a restart stays on Settings for two seconds instead of logging in
        // by itself.
        Start();
        Run(2f);
        Assert.Equal("Settings", Screen);
    }

    [Fact]
    public void LegacyFacebookLoginManager_LogInRestoreLogOut()
    {
        // These paths belong to the separate FacebookLogin canvas, not the Login panel used above.
        const string Legacy = "Canvas/FacebookLogin/";
        Set("GAME_FB_IDENTITY", "fb5;Leg Acy;leg@example.com");
        // The first start runs with GAME_NETWORK set to NotReachable; the profile name must still
        // come from the identity.
        Set("GAME_NETWORK", "NotReachable");
        Start();
        // the Go button shows while a name is typed and hides when the name field ends empty
        Type(Legacy + "LoginScreen/userName", "Bob");
        Assert.True(Shown(Legacy + "LoginScreen/Go"));
        Type(Legacy + "LoginScreen/userName", "");
        Assert.False(Shown(Legacy + "LoginScreen/Go"));
        Click(Legacy + "LoginScreen/Facebook");
        RunUntil(() => !Shown(Legacy + "LoginScreen") && Text(Legacy + "SettingScreen/UserName") == "Leg Acy", "the Graph profile");
        Assert.Equal("ProfilePic", Find(Legacy + "SettingScreen/FbProfilePic").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Equal("Facebook", PlayerPrefs.GetString("LoggedType"));

        // Clearing GAME_NETWORK and restarting must restore the profile from the saved login, with
        // the loading screen gone.
        Set("GAME_NETWORK", null);
        Start();
        RunUntil(() => Text(Legacy + "SettingScreen/UserName") == "Leg Acy" && !Shown(Legacy + "LoadingScreen"), "the restored profile");

        // Logout must end the Facebook login, drop the LoggedType pref and show the login screen
        // again.
        Click(Legacy + "SettingScreen/Logout");
        Assert.False(FB.IsLoggedIn);
        Assert.True(Shown(Legacy + "LoginScreen"));
        Assert.False(PlayerPrefs.HasKey("LoggedType"));
    }
}
