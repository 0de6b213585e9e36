using System.IO;
using ProtoBuf.Meta;

namespace Framework.Common
{
	/// <summary>
	/// Serialization through the default protobuf-net model, where the ProtobufBindings register
	/// their subtypes.
	/// </summary>
	public static class ProtobufUtils
	{
		public static byte[] SerializeObject(object obj)
		{
			using (var stream = new MemoryStream())
			{
				RuntimeTypeModel.Default.Serialize(stream, obj);
				return stream.ToArray();
			}
		}

		public static T DeserializeObject<T>(byte[] data)
		{
			using (var stream = new MemoryStream(data))
			{
				return (T)RuntimeTypeModel.Default.Deserialize(stream, null, typeof(T));
			}
		}
	}
}
