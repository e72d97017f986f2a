using MA.Model.Network;
using MA.UI;

namespace MA.Model
{
    /// <summary>
    /// One row of the result log, and the texts of results and account problems, read from
    /// ResourceText under the name of the code.
    /// </summary>
    public class EventLog
    {
        public string filename;
        public string filenameNoPath;
        public long size;
        public string statusDescriptionString;
        public ErrorLevel errorLevel;

        public static string GetResultCodeString(ResultCode resultCode, ErrorLevel errorLevel)
        {
            return ResourceText.ResourceManager.GetString(resultCode.ToString());
        }

        public static string GetResultCodeString(ResultCode resultCode, int numOfFailures)
        {
            string text = ResourceText.ResourceManager.GetString(resultCode.ToString());
            if (numOfFailures > 0)
                text += " (" + numOfFailures + " " + ResourceText.ResourceManager.GetString("Failures") + ")";
            return text;
        }

        public static string GetUserAccountProblemDescription(UserAuthError authError)
        {
            return ResourceText.ResourceManager.GetString(authError.ToString());
        }
    }
}
