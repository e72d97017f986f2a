/*
 * Where a version check came from; CheckNewVersion posts it as origin.
 */
using System.Windows.Forms;
using System.Security.Cryptography;
using MA.Utility;

namespace MA.Model.Network
{
    public enum CheckNewVersionOrigin
    {
        UserSelectedMenu,
        BramevioWindowOpened,
        BramevioStarted,
    }
}
