
namespace MA.Model
{
}
