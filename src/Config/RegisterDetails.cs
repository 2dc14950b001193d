namespace Config
{
    /// <summary>
    /// What the registration form holds.
    /// </summary>
    public class RegisterDetails
    {
        public string firstLastName;
        public string email;
        public string username;
        public string password;
        public string confirmPassword;
        /// <summary>
        /// Name of the active gender toggle, a number.
        /// </summary>
        public string gender;
    }
}
