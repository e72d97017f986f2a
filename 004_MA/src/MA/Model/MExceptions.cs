using MA.Model.TCPMessaging;

namespace MA.Model
{
}
