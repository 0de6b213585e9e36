// Named by a using in the app's data; it holds no types.
namespace Framework.Common.Data
{
}
