
/*
 * Holds the string constants for login replies: one code for an account problem and four texts
 * naming its cause.
 */
namespace MA.Model.Network
{
    class ServerResponses
    {

        #region Login

        public const string AccountProblem = "2";
        public const string AccountProblemAccountNotExistant = "account_not_existant";
        public const string AccountProblemPasswordNotValid = "password_not_valid";
        public const string AccountProblemAccountExpired = "account_expired";
        public const string AccountProblemAccountFull = "account_full";
        #endregion
    }
}
