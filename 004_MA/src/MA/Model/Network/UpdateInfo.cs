using System.IO.Compression;
using MA.Log;
using MA.Exceptions;
using MA.Model.Network;
using MA.Model.Network.DatastructureCs;
using MA.Common;

namespace MA.Model.Network
{
}
