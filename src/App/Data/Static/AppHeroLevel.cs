/*
 * A protobuf-serialized row for one hero level, holding its card template, recovery time, and the
 * experience and gold it requires; MakeClone copies all four fields.
 */
using ProtoBuf;

namespace App.Data.Static
{
	[ProtoContract]
	public class AppHeroLevel
	{
		[ProtoMember(1)]
		public string cardTemplate;

		[ProtoMember(2)]
		public int recoveryTime;

		[ProtoMember(3)]
		public int expRequired;

		[ProtoMember(4)]
		public int goldRequired;

		public AppHeroLevel()
		{
		}

		public AppHeroLevel MakeClone()
		{
			return new AppHeroLevel() { cardTemplate = cardTemplate, recoveryTime = recoveryTime, expRequired = expRequired, goldRequired = goldRequired };
		}
	}
}
