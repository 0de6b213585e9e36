// Namespaces that files name in a using but take no type from.
namespace Games.Tdp.Sim.Entities.Models
{
}
