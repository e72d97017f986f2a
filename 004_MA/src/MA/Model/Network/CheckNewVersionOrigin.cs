using System.Windows.Forms;
using MA.Model.Network.DatastructureCs;
using System.Security.Cryptography;
using MA.Log;
using MA.Controller.CrossPlatform;
using MA.Common;
using MA.Utility;

namespace MA.Model.Network
{
    /// <summary>
    /// Tells which trigger started an update check. Values follow declaration order.
    /// </summary>
    public enum CheckNewVersionOrigin
    {
        UserSelectedMenu,
        BramevioWindowOpened,
        BramevioStarted,
    }
}
