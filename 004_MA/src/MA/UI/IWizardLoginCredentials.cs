using MA.Log;
using System.Windows.Forms;
using MA.Common;
using MA.Utility;
using MA.Controller;

namespace MA.UI
{
    interface IWizardLoginCredentials
    {
        /// <summary>
        /// Takes no arguments and returns nothing, so each implementer chooses where the
        /// credentials come from.
        /// </summary>
        void SetCredentials();
    }
}
