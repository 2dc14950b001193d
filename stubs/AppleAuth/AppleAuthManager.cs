// Stand-in for Sign in with Apple (AppleAuth): the signed-in test identity comes from
// GAME_APPLE_IDENTITY ("id;name;email"); without one, the sign-in is cancelled. The answer arrives
// in the next frame, as the plugin's does.
using System;
using UnityEngine;

namespace AppleAuth
{
    public class AppleIdCredential
    {
        public string User;
        public string FullName;
        public string Email;
    }

    public class AppleAuthManager
    {
        /// <summary>Sign in with Apple exists on Apple's own players only.</summary>
        public static bool IsCurrentPlatformSupported
        {
            get { return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer; }
        }

        public void LoginWithAppleId(Action<AppleIdCredential> successCallback, Action<string> errorCallback)
        {
            string[] parts = (Environment.GetEnvironmentVariable("GAME_APPLE_IDENTITY") ?? "").Split(';');
            if (parts.Length < 1 || parts[0].Trim().Length == 0)
            {
                Engine.Post(() => errorCallback("The user canceled the authorization attempt."));
                return;
            }
            var credential = new AppleIdCredential { User = parts[0].Trim(), FullName = parts.Length > 1 ? parts[1].Trim() : "", Email = parts.Length > 2 ? parts[2].Trim() : "" };
            Engine.Post(() => successCallback(credential));
        }
    }
}
