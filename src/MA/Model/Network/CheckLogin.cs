/*
 * Checks account credentials or scratchcard codes against a login webservice and records the
 * outcome in public fields that callers read once CheckCompleted is set. Each subclass supplies
 * only its POST body through GetPostData and may post-process the parsed reply in AfterCheck.
 * CheckLoginBase.DoCheck does the posting, parsing and account notifications. Check runs DoCheck
 * on a new thread, while CheckAccountStateBlocking runs it on the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Threading;
using System.Net;

namespace MA.Model.Network
{
    //Used to check user auth
   internal abstract class CheckLoginBase : WebserviceRequestPoster
   {
       /// <summary>
       /// Set only in DoCheck's finally block, after AfterCheck, so a caller polling this flag sees
       /// CheckResult already adjusted by the subclass.
       /// </summary>
       public bool CheckCompleted;
       public bool CheckResult;
       /// <summary>
       /// Assigned only when the server answers Response=2; every other outcome leaves it as it
       /// was.
       /// </summary>
       public UserAuthError ProblemWithUserAccount;
       private Thread threadCheck;

       public bool ServerError; //Necessary to know if we have to log if response is bad

       protected abstract String GetPostData();

       /// <summary>
       /// Starts empty and is replaced by the parsed reply on each successful post. If the post
       /// throws, it keeps its previous contents, which AfterCheck and the failure-reason
       /// properties then read.
       /// </summary>
       protected Dictionary<WebserviceRequestPoster.ServerResponseParameter, String> response = new Dictionary<WebserviceRequestPoster.ServerResponseParameter, String>();

       public CheckLoginBase()
        {
            // Runs before a derived constructor, so RegisterorLoginScratchcard can replace this
            // URL with its own.
            WebserviceURL = BuildConfiguration.WebserviceURLLogin;
        }
       protected virtual void AfterCheck()
       {}

       /// <summary>
       /// Maps the reply's Response value: 1 sets CheckResult true and returns, 2 records and
       /// reports an account problem, 0 is a plain rejection, and anything else, including a
       /// missing key, marks ServerError and is logged. Every value except 1 ends with CheckResult
       /// false.
       /// </summary>
       protected void DoCheck()
       {
           try
           {
               string postData = GetPostData();



               String responseString = "0";
               try
               {
                   //Exceptions could be thrown (no connection, etc.) so we call the login check synchronously to catch them here
                   MA.Utility.Debug.WriteLine("Posting: " + postData);
                   // Posted synchronously on the current thread, so network failures surface here
                   // as a WebException.
                   responseString = DoPost(postData, false);
               }
               catch (WebException webEx)
               {
                   Utility.Debug.WriteLine("Error checking login: " + webEx.ToString());

                   // An aborted request is treated as a quiet failure, with no retry.
                   if (this.requestAborted)
                   {
                       CheckResult = false; //Silently abort
                       return;
                   }

                   // Retries by calling DoCheck again recursively; this repeats until
                   // OnConnectionErrorShouldRetry returns false or a post succeeds.
                   if (OnConnectionErrorShouldRetry(webEx))
                   {
                       DoCheck();
                       return;
                   }

                   CheckResult = false; //Check failed
                   return;
               }


               MA.Utility.Debug.WriteLine("Check login response: " + responseString);

               //Parse the response, it's key/value pairs separated by &, while key and value are separated by an =
               response = WebserviceRequestPoster.ParseResponse(responseString);

               if (response.ContainsKey(WebserviceRequestPoster.ServerResponseParameter.Response) && response[WebserviceRequestPoster.ServerResponseParameter.Response].Equals("1"))
               {
                   //Login is valid

                   CheckResult = true;

                   // Only an explicit TrialAccountMode of 0 marks the user as purchased; a missing
                   // key falls through to the account-problem branch.
                   if (response.ContainsKey(WebserviceRequestPoster.ServerResponseParameter.TrialAccountMode) && response[WebserviceRequestPoster.ServerResponseParameter.TrialAccountMode].Equals("0"))
                   {
                       //Not a trial account

                       Configuration.Instance.IsTrialUser = false; //Thread safe property because of BramevioApplication.Instance.OnTrialToPurchasedTransition

                       BramevioApplication.Instance.OnTrialToPurchasedTransition();
                   }
                   else if (Configuration.AccountProblem)
                   {
                       // A successful login while an account problem is flagged reports NoError to
                       // clear it.
                       BramevioApplication.Instance.OnAccountProblem(UserAuthError.UserAuthErrorNoError); //Notify of recovered situation (account not blocked anymore)
                   }
                   return;
               }
               else if (response.ContainsKey(WebserviceRequestPoster.ServerResponseParameter.Response) && response[WebserviceRequestPoster.ServerResponseParameter.Response].Equals("2"))
               {
                       //Login is valid but user auth failed (account not existant, expired, etc.)

                       ProblemWithUserAccount = UserAuthError.UserAuthErrorGeneric;

                       // Unrecognised or missing error codes keep the generic error set just
                       // above.
                       if (response.ContainsKey(WebserviceRequestPoster.ServerResponseParameter.UserAuthAccountErrorCode))
                       {
                           String errorCode = response[WebserviceRequestPoster.ServerResponseParameter.UserAuthAccountErrorCode];

                           if (errorCode.Equals("account_not_existant"))
                               ProblemWithUserAccount = UserAuthError.UserAuthErrorNotExistant;
                           else if (errorCode.Equals("password_not_valid"))
                               ProblemWithUserAccount = UserAuthError.UserAuthErrorPasswordNotValid;
                           else if (errorCode.Equals("account_expired"))
                               ProblemWithUserAccount = UserAuthError.UserAuthErrorAccountExpired;
                           else if (errorCode.Equals("account_full"))
                               ProblemWithUserAccount = UserAuthError.UserAuthErrorAccountFull;
                           //else generic user auth error
                       }                     

                       BramevioApplication.Instance.OnAccountProblem(ProblemWithUserAccount); //We have an account problem, notify our Client
               }
               else if (!response.ContainsKey(WebserviceRequestPoster.ServerResponseParameter.Response) || !response[WebserviceRequestPoster.ServerResponseParameter.Response].Equals("0"))
               {
                   //Unknown server response
                   ServerError = true;
               }

               // A reply of 0 falls through without setting ServerError, so plain rejections are
               // not logged.
               if (ServerError)
               {
                   //Log errors to file
                                   Logger.Instance.log("Error checking login. Server response: " + responseString);
               }
                   
               CheckResult = false;
               return;
           }
           finally
           {
               // Runs on every exit, including web errors and the early return for a valid login,
               // so AfterCheck must cope with a response left from a failed post.
               AfterCheck();
               CheckCompleted = true;
           }
       }

       public void Check()
       {
           // The thread uses default settings and is therefore a foreground thread. The method
           // returns at once, and results appear in the public fields later.
           this.threadCheck = new Thread(this.DoCheck);
           this.threadCheck.Start();
      }
   }

    //Used for normal login
    internal class CheckLogin : CheckLoginBase
    {
        private String username;
        private String password;

        public CheckLogin()
        {}

        protected override String GetPostData()
        {
            // GetPostRequestUserInfo, from the base poster, appends the credentials after the
            // action code cl.
            return "a=cl" + GetPostRequestUserInfo(username, password);
        }

        public void Check(String username, String password)
        {
            this.username = username;
            this.password = password;

            Check();
        }

        /// <summary>
        /// Blocks the calling thread for the whole post, including any retries. Only the account
        /// error is returned, so success must be read from CheckResult.
        /// </summary>
        public UserAuthError CheckAccountStateBlocking(String username, String password)
        {
            this.username = username;
            this.password = password;
            DoCheck();
            return ProblemWithUserAccount;

        }
    }

    internal class CheckLoginScratchcard : CheckLoginBase
    {
        public CheckLoginScratchcard()
        {}

        private String scratchcardCode;

        protected override String GetPostData()
        {
            // Sends empty credentials, so only the scratchcard code identifies the request.
            return "a=sccc&scc=" + scratchcardCode + GetPostRequestUserInfo("", "");
        }

        public void Check(String scratchcardCode)
        {
            this.scratchcardCode = scratchcardCode;

            Check();
        }

        public bool ScratchcardAlreadyUsed
        {
            get
            {
                // ToLower makes the comparison case-insensitive. It is false when no FailureReason
                // came back or before any check has run.
                return response.ContainsKey(WebserviceRequestPoster.ServerResponseParameter.FailureReason) && response[WebserviceRequestPoster.ServerResponseParameter.FailureReason].ToLower().Equals("alreadyassociated");
            }
        }
    }

    //Used for scratchcard registration (new user)
    internal class RegisterorLoginScratchcard : CheckLoginBase
    {
        public RegisterorLoginScratchcard()
        {
            // Replaces the login URL set by the base constructor, which has already run.
            WebserviceURL = BuildConfiguration.WebserviceURLCreateScratch;
        }

        private String scratchcardCode;
        private String username;
        private String password;

        private String returnedUsername = "";
        private String returnedPassword = "";

        protected override String GetPostData()
        {
            // Unlike the other requests, this one also sends the configured language parameter.
            return "a=sccl&scc=" + scratchcardCode + GetPostRequestUserInfo(username, password) + "&" + Configuration.Instance.LangParameter;
        }

        /// <summary>
        /// Example: a reply with Response=1 and ReturnedUsername but no ReturnedPassword leaves
        /// returnedPassword empty, so CheckResult turns false even though the server accepted the
        /// request.
        /// </summary>
        protected override void AfterCheck()
        {
            //Read returned username
            if (response.ContainsKey(WebserviceRequestPoster.ServerResponseParameter.ReturnedUsername))
                returnedUsername = response[WebserviceRequestPoster.ServerResponseParameter.ReturnedUsername];

            //Read returned password
            if (response.ContainsKey(WebserviceRequestPoster.ServerResponseParameter.ReturnedPassword))
                returnedPassword = response[WebserviceRequestPoster.ServerResponseParameter.ReturnedPassword];

            //Check that a valid username and password have been returned
            CheckResult = CheckResult && (returnedUsername.Length > 0 && returnedPassword.Length > 0);
        }

        public void Check(String scratchcardCode, String username, String password)
        {
            this.scratchcardCode = scratchcardCode;
            this.username = username;
            this.password = password;

            Check();
        }

        public bool UsernameAlreadyInUse
        {
            get
            {
                // Same case-insensitive test as ScratchcardAlreadyUsed, against the value
                // alreadyinuse.
                return response.ContainsKey(WebserviceRequestPoster.ServerResponseParameter.FailureReason) && response[WebserviceRequestPoster.ServerResponseParameter.FailureReason].ToLower().Equals("alreadyinuse");
            }
        }

        public String ReturnedUsername {
            get
            {
                return returnedUsername;
            }
        }

        public String ReturnedPassword {
            get
            {
                return returnedPassword;
            }
        }
    }
}
