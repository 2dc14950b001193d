/*
 * Carries out the PlayerPrefs writes and deletions that are requested through Utils events, so
 * other code can change stored values without calling PlayerPrefs directly.
 */
using UnityEngine;
using Config;

public class PlayerPrefsController : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        Utils.OnDeletePlayerPrefs += DeletePlayerPref;
        Utils.OnSetPlayerPref += SetPlayerPref;
    }

    void OnDestroy()
    {
        Utils.OnDeletePlayerPrefs -= DeletePlayerPref;
        Utils.OnSetPlayerPref -= SetPlayerPref;
    }

    void ResetAllPlayerPrefs(object data)
    {
        PlayerPrefs.DeleteAll();
    }

    void SetPlayerPref(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    void DeletePlayerPref(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    /// <summary>
    /// Returns the stored string, or PlayerPrefs' default when the key is absent.
    /// </summary>
    public string GetPlayerPref(string key)
    {
        return PlayerPrefs.GetString(key);
    }
}
