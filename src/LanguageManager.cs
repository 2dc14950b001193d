/*
 * Looks up localized text in the I2 Localization sources by a term's first-language text and
 * returns the column for the player's saved language. It keeps one instance as a singleton and
 * caches each term it finds.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;

public class LanguageManager : MonoBehaviour
{
    public static LanguageManager instance;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
            instance = this;
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Maps a term's first-language text to its TermData. Only hits are stored, so an unknown term
    /// rescans every source on each call and returns an empty result.
    /// </summary>
    private Dictionary<string, TermData> termsAlreadyFound = new Dictionary<string, TermData>();
    public string GetTerm(string term)
    {
        // The language index is resolved once, on first use. A later language change takes effect
        // only after another call to SetCurrentLanguageIndex.
        if (currentLanguageIndex == -1)
        {
            SetCurrentLanguageIndex();
        }

        if (termsAlreadyFound.ContainsKey(term))
            return termsAlreadyFound[term].Languages[currentLanguageIndex];

        for (int i = 0; i < LocalizationManager.Sources.Count; i++)
        {
            foreach (TermData data in LocalizationManager.Sources[i].mTerms)
            {
                if (data.Languages[0] == term)
                {
                    if (!termsAlreadyFound.ContainsKey(term))
                        termsAlreadyFound.Add(term, data);
                    return data.Languages[currentLanguageIndex];
                }
            }
        }
        return "";
    }

    /// <summary>
    /// Position in this array is used directly as the column into TermData.Languages, so the order
    /// here must match the sources' language order.
    /// </summary>
    private string[] languageSeries = new string[] { "English (United Kingdom)", "Chinese (Simplified)", "Chinese (Traditional)" };

    private int currentLanguageIndex = -1;
    public void SetCurrentLanguageIndex()
    {
        string langname = PlayerPrefs.GetString("I2 Language");

        for (int i = 0; i < languageSeries.Length; i++)
        {
            if (languageSeries[i] == langname)
            {
                currentLanguageIndex = i;
                return;
            }
        }
        // A missing or unlisted saved language falls back to the first column.
        currentLanguageIndex = 0;
    }

}
