using UnityEngine;



public class OpenUrl : MonoBehaviour
{
    public string url;



    // Start is called before the first frame update
    void Start()
    {
        
    }



    // Update is called once per frame
    void Update()
    {
        
    }



    /// <summary>
    /// Opens the url set in the Inspector.
    /// </summary>
    public void OnOpenURL()
    {
        Application.OpenURL(url);
    }
}
