using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Leaves the object active only in the desktop players (macOS, Linux, Windows); on every other
/// platform it hides itself as soon as it is enabled.
/// </summary>
public class CheckUIOnOff : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        
    }



    // Update is called once per frame
    void Update()
    {
        
    }



    private void OnEnable()
    {
        var isActive = false;

        if (Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.LinuxPlayer ||
            Application.platform == RuntimePlatform.WindowsPlayer)
        {
            isActive = true;
        }

        gameObject.SetActive(isActive);
    }
}
