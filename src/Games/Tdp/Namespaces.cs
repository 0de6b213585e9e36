// Namespaces that files name in a using but take no type from.
namespace Games.Tdp.Sim.Entities.Models
{
}

namespace Games.Tdp.Sim.Models
{
}

namespace Games.Tdp.Data.Static.Attributes
{
}
