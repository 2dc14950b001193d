using System;
using System.Collections.Generic;
using UnityEngine;

namespace Config
{
    /// <summary>
    /// Game settings and rules shared by every script.
    /// </summary>
    public static class Statics
    {
        #region SETTINGS

        /// <summary>
        /// Web API base URL from GAME_API_URL; callers append the endpoint name ("user_login"), so
        /// it always ends with "/".
        /// </summary>
        public static string baseURL
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("GAME_API_URL");
                if (string.IsNullOrEmpty(url))
                    url = "http://127.0.0.1:5080/";
                return url.EndsWith("/") ? url : url + "/";
            }
        }

        public static bool isTestMode = false;
        public static bool IsReconnectOn = true;
        public static bool ifRestartFirstTurn = false;

        /// <summary>
        /// Set from the server's user_payment_status on every login and refresh; locked until then.
        /// </summary>
        public static bool IsFullVersion = false;

        /// <summary>
        /// Desktop players, where Facebook login is not offered.
        /// </summary>
        public static bool IsPCBuild
        {
            get
            {
                return Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer
                    || Application.platform == RuntimePlatform.LinuxPlayer;
            }
        }

        #endregion

        #region RULES

        public static int defaultMelsavoBucks = 1500;
        public static int atackFee = 300;
        public static int basePrice = 1000;
        public static Expression defaultExpression = Expression.EyeBlink;

        #endregion

        #region HELPERS

        public static PlayerColor[] GetColorsList()
        {
            return (PlayerColor[])Enum.GetValues(typeof(PlayerColor));
        }

        /// <summary>
        /// Parses a colour name such as a toggle's GameObject name ("RED", "Green").
        /// </summary>
        public static PlayerColor GetColor(string colorName)
        {
            return (PlayerColor)Enum.Parse(typeof(PlayerColor), colorName.Trim(), true);
        }

        /// <summary>
        /// Comma list, read back with Trim(',') and Split(','): ["0", "3"] gives "0,3".
        /// </summary>
        public static string ListToString(List<string> list)
        {
            return list == null ? "" : string.Join(",", list);
        }

        public static string GetSubstring(string text, int maxLength)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            return text.Length > maxLength ? text.Substring(0, maxLength) : text;
        }

        #endregion
    }
}
