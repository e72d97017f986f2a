/*
 * One-member interface: implementers supply SetCredentials, which takes nothing and returns
 * nothing.
 */
using System.Windows.Forms;
using MA.Utility;

namespace MA.UI
{
    interface IWizardLoginCredentials
    {
        void SetCredentials();
    }
}
