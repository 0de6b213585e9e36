/*
 * A protobuf-serialized row for one card level, holding its card template and the experience and
 * gold it requires; MakeClone copies all three fields into a new instance.
 */
using ProtoBuf;

namespace App.Data.Static
{
	[ProtoContract]
	public class AppCardLevel
	{
		[ProtoMember(1)]
		public string cardTemplate;

		[ProtoMember(2)]
		public int expRequired;

		[ProtoMember(3)]
		public int goldRequired;

		public AppCardLevel()
		{
		}

		public AppCardLevel MakeClone()
		{
			return new AppCardLevel() { cardTemplate = cardTemplate, expRequired = expRequired, goldRequired = goldRequired };
		}
	}
}
