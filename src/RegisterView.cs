/*
 * Gathers the registration form into a Config.RegisterDetails and publishes it through the static
 * OnSubmitRegisterDetails event. RegisterController.OnRegisterFailed returns an APIResponse whose
 * message is shown in errorMsg. The form is cleared every time the view is enabled. The failure
 * handler is attached in Awake and detached in OnDestroy.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RegisterView : MonoBehaviour
{

    public delegate void SubmitRegisterDetails(Config.RegisterDetails registerDetails);
    public static event SubmitRegisterDetails OnSubmitRegisterDetails;

    public InputField firstLastName;
    public InputField email;
    public InputField username;
    public InputField password;
    public InputField confirmPassword;

    public ToggleGroup gender;

    public Text errorMsg;

    void Awake()
    {
        RegisterController.OnRegisterFailed += RegisterFailed;
    }

    void OnDestroy()
    {
        RegisterController.OnRegisterFailed -= RegisterFailed;
    }


    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnEnable()
    {
        Reset();
    }

    public void RegisterAsGuest()
    {

    }

    public void RegisterFromFacebook()
    {

    }

    public void RegisterMelsavoAccount()
    {
        Config.RegisterDetails registerDetails = new Config.RegisterDetails();
        registerDetails.firstLastName = this.firstLastName.text;
        registerDetails.email = this.email.text;
        registerDetails.username = this.username.text;
        registerDetails.password = this.password.text;
        registerDetails.confirmPassword = this.confirmPassword.text;
        // Gender is the name of the first active toggle's GameObject, so the toggle objects' names
        // are the values sent. First() throws InvalidOperationException if no toggle in the group
        // is on.
        registerDetails.gender = this.gender.ActiveToggles().First().gameObject.name;

        OnSubmitRegisterDetails(registerDetails);
        Utils.PlaySound("ButtonClick");
    }

    private void RegisterFailed(Config.APIResponse response)
    {
        this.errorMsg.text = response.message;
        this.errorMsg.gameObject.SetActive(true);
    }

    /// <summary>
    /// Clears only the text fields and the error; the gender toggles keep their state.
    /// </summary>
    private void Reset()
    {
        this.firstLastName.text = "";
        this.confirmPassword.text = "";
        this.email.text = "";
		this.username.text = "";
        this.password.text = "";

        this.errorMsg.text = "";
        this.errorMsg.gameObject.SetActive(false);
    }
}
