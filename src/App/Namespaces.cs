// Namespaces that files name in a using but take no type from.
namespace App.Data.Heroes
{
}

namespace App.Data.Cards
{
}
