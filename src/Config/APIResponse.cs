using System;
using System.Collections.Generic;

namespace Config
{
    /// <summary>
    /// Reply of the web API, read with JsonUtility: {"status":true,"message":"","url":"","data":[{...}]}.
    /// </summary>
    [Serializable]
    public class APIResponse
    {
        public bool status;
        public string message;
        public string url;
        public List<UserData> data = new List<UserData>();

        public APIResponse() { }

        /// <summary>
        /// A successful local answer carries one default user entry, since data[0] is read after a
        /// login.
        /// </summary>
        public APIResponse(bool status) : this(status, "")
        {
            if (status)
                data.Add(new UserData());
        }

        public APIResponse(bool status, string message)
        {
            this.status = status;
            this.message = message;
        }
    }

    /// <summary>
    /// One user entry of APIResponse.data; the field names are the JSON keys.
    /// </summary>
    [Serializable]
    public class UserData
    {
        public int user_id;
        public string user_name;
        public int userplatform;
        public string deviceId;
        public int skullybucks;
        public int goldolars;
        public int gender;
        /// <summary>
        /// The string "true" means the full version is paid for.
        /// </summary>
        public string user_payment_status;
        /// <summary>
        /// Comma list of avatar ids, e.g. "0,3,".
        /// </summary>
        public string purchasedAvatars;
        /// <summary>
        /// -1 is the default avatar.
        /// </summary>
        public int currentAvatar = -1;
    }
}
