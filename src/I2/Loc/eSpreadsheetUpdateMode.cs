#if UNITY_5_5_OR_NEWER
using UnityEngine;
using UnityEngine.Serialization;
#endif

namespace I2.Loc
{
    public enum eSpreadsheetUpdateMode { None, Replace, Merge, AddNewTerms };
}
