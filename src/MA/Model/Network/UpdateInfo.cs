using System.IO.Compression;
using MA.Model.Network;

namespace MA.Model.Network
{
}
