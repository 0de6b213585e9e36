/*
 * Protobuf-serialized hero record (template id, level, experience and a long recovery time) with a
 * member-wise copy of all four fields.
 */
using ProtoBuf;

namespace App.Data
{
	[ProtoContract]
	public class AppHeroData
	{
		[ProtoMember(1)]
		public string templateId;

		[ProtoMember(2)]
		public int level;

		[ProtoMember(3)]
		public int expPoints;

		[ProtoMember(4)]
		public long recoveryTime;

		public AppHeroData MakeClone()
		{
			AppHeroData clone = new AppHeroData();
			clone.templateId = templateId;
			clone.level = level;
			clone.expPoints = expPoints;
			clone.recoveryTime = recoveryTime;
			return clone;
		}
	}
}
