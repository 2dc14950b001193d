using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every method here has an empty body and does nothing when called.
/// </summary>
public class LoginModel : MonoBehaviour
{
    void Awake()
    {
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void VerifyNormalLogin(WWWForm loginForm)
    {
    }

    private void ProcessLoginAPIData(object obj)
    {
    }
}
