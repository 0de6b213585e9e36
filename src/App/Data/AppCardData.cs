/*
 * Protobuf-serialized card record with a template id, a level and experience points, plus a
 * member-wise copy and a readable string for logging.
 */
using ProtoBuf;

namespace App.Data
{
	[ProtoContract]
	public class AppCardData
	{
		[ProtoMember(1)]
		public string templateId;
		
		[ProtoMember(2)]
		public int level;

		[ProtoMember(3)]
		public int expPoints;

		/// <summary>
		/// Copies the three serialized fields one by one, so any new serialized field has to be
		/// added here as well.
		/// </summary>
		public AppCardData MakeClone()
		{
			AppCardData clone = new AppCardData();
			clone.templateId = templateId;
			clone.level = level;
			clone.expPoints = expPoints;
			return clone;
		}

		public override string ToString()
		{
			return string.Format("[AppCardData templateId={0} level={1} expPoints={2}]", templateId, level, expPoints);
		}
	}
}
