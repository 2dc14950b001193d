using UnityEngine;

/// <summary>
/// Validates the registration form and posts it to the server. Success and failure are reported
/// through static events.
/// </summary>
public class RegisterController : MonoBehaviour
{
    #region Events

    public delegate void RegisterSuccess(Config.APIResponse response);
    public static event RegisterSuccess OnRegisterSuccess;

    public delegate void RegisterFailed(Config.APIResponse response);
    public static event RegisterFailed OnRegisterFailed;

    public delegate void RegisterValid(Config.RegisterDetails registerDetails);
    public static event RegisterValid OnRegisterValid;

    #endregion
    #region Unity Methods

    private void Awake()
    {
        LoginView.OnShowRegisterScreen += ShowRegisterScreen;
        RegisterView.OnSubmitRegisterDetails += ProcessValidation;
        // It listens to its own events, so valid details and successful registrations go through
        // the same events that outside listeners receive.
        OnRegisterSuccess += RegisterationSuccessful;
        OnRegisterValid += ProcessNormalRegisteration;

        // The base URL is prefixed once here; before Awake the field holds only the endpoint name.
        registerURL = Config.Statics.baseURL + registerURL;
    }

    private void OnDestroy()
    {
        LoginView.OnShowRegisterScreen -= ShowRegisterScreen;
        RegisterView.OnSubmitRegisterDetails -= ProcessValidation;
        OnRegisterSuccess -= RegisterationSuccessful;
        OnRegisterValid -= ProcessNormalRegisteration;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    #endregion
    #region Gameplay   

    private string registerURL = "user_register";

    /// <summary>
    /// Show the register screen if requested
    /// </summary>
    private void ShowRegisterScreen()
    {
        Utils.ShowScreen("Registration");
    }

    /// <summary>
    /// Validate apssword and confirm password
    /// </summary>
    /// <param name="registerDetails">Contains all the form fields</param>
    private void ProcessValidation(Config.RegisterDetails registerDetails)
    {
        // This is the only check before sending. It is an exact, case-sensitive comparison, and
        // two empty fields count as a match.
        if (registerDetails.password == registerDetails.confirmPassword)
        {
            OnRegisterValid(registerDetails);
        }
        else
        {
            // A mismatch is reported without contacting the server.
            OnRegisterFailed(new Config.APIResponse(false, "Password and Confirm password do not match"));
        }
    }
    
    /// <summary>
    /// Create post data and send register user post request
    /// </summary>
    /// <param name="registerDetails">Contains all the fields for registering the user</param>
    private void ProcessNormalRegisteration(Config.RegisterDetails registerDetails)
    {
        WWWForm form = new WWWForm();
        form.AddField("name", registerDetails.firstLastName);
        form.AddField("useremail", registerDetails.email);
        form.AddField("username", registerDetails.username);
        form.AddField("password", registerDetails.password);
        // Gender must be an integer string; anything else throws before any request is sent.
        form.AddField("gender", System.Int32.Parse(registerDetails.gender));

        CoroutineWorker cr = Utils.CreateCoroutineWorker();
        cr.OnCoroutineCompleted += ProcessRegisterAPIData;
        cr.OnCoroutineError += ErrorOnRegister;
        cr.StartProcessingAPI(registerURL, form, true);
    }

    /// <summary>
    /// After got register success resposne fire events
    /// </summary>
    /// <param name="obj"></param>
    private void ProcessRegisterAPIData(object obj)
    {
        // The body is expected as a JSON string, and its status decides which event fires.
        Config.APIResponse response = JsonUtility.FromJson<Config.APIResponse>((string)obj);

        if (response.status == true)
        {
            OnRegisterSuccess(response);
        }
        else
        {
            OnRegisterFailed(response);
        }
    }

    /// <summary>
    /// Trigger register success screen
    /// </summary>
    /// <param name="response">Contains API Response data</param>
    private void RegisterationSuccessful(Config.APIResponse response)
    {
        Utils.ShowScreen("RegisterSuccess");
    }

    private void ErrorOnRegister(string msg)
    {
        // Transport errors are wrapped in a failed APIResponse, so listeners handle a single
        // shape.
        OnRegisterFailed(new Config.APIResponse(false, msg));
    }
    #endregion
}
