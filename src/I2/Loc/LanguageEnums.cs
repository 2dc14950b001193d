/*
 * TranslationFlag is byte-backed, and the eLanguageDataFlags values are distinct bits that can be
 * combined.
 */
namespace I2.Loc
{
    public enum TranslationFlag : byte { Normal = 1, AutoTranslated = 2 };

    public enum eLanguageDataFlags { DISABLED = 1, KEEP_LOADED = 2, NOT_LOADED = 4 };

    public enum ePluralType { Zero, One, Two, Few, Many, Plural };
}
