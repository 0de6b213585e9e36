// Namespaces the files import without taking a type from them.
namespace ClientFramework.Pool
{
}

namespace ClientFramework.Utils
{
}
