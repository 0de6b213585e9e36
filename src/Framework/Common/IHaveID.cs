/*
 * Lets an implementer expose a read-only id of type T.
 */
namespace Framework.Common
{
	public interface IHaveID<T>
	{
		T id { get; }
	}
}
