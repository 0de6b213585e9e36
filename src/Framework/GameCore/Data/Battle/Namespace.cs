// Named by a using in GameVis; it holds no types.
namespace Framework.GameCore.Data.Battle
{
}
